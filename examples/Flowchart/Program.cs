/*
 * Builds a six-element ticket workflow in code, a palette of element types and a controller for
 * state elements. It then opens the flowchart editor on the WinForms platform with a saver that
 * checks diagrams and prints them on save.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using FenraNix.UI.WinForms;
using Zalledor.Controls.Flowchart;
using Zalledor.Controls.Flowchart.Elements;

namespace FlowchartExample
{
    /// <summary>
    /// Refuses a diagram without exactly one start element or with a loop that never pauses;
    /// saving prints the diagram's elements and links.
    /// </summary>
    internal class ConsoleSaver : IFlowchartSaver
    {
        /// <summary>
        /// Returns null when the diagram passes, otherwise the message of the first failing rule. A
        /// diagram with no start element and a loop therefore reports only the start message.
        /// </summary>
        public FlowchartSaverValidationInfo Check(IFlowchartData data)
        {
            if (data.GetStartElement() == null)
                return new FlowchartSaverValidationInfo("The diagram needs exactly one start element.");
            if (data.ContainsRecurrence())
                return new FlowchartSaverValidationInfo("The diagram loops without a state or a decision.");
            return null;
        }

        /// <summary>
        /// Prints each element as ID, type name and rectangle, then each connector with its handle
        /// and middle points. It returns data.Clone() cast back to IFlowchartData.
        /// </summary>
        public IFlowchartData Save(IFlowchartData data)
        {
            foreach (var e in data.Elements)
                Console.WriteLine($"{e.ID} {e.Type.Name} {e.Rectangle}");
            foreach (var c in data.Connectors)
                Console.WriteLine($"{c.From} -> {c.To} [{c.FromHandleID}] {c.GetMiddlePointsString()}");
            return (IFlowchartData)data.Clone();
        }
    }

    /// <summary>
    /// States show their value (the state's name) as their title.
    /// </summary>
    internal class StateController : ElementController
    {
        /// <summary>
        /// Yields null when Value is not a string; the state built in Main gets the title "New
        /// ticket".
        /// </summary>
        public override string GetTitle(IElementData data) => data.Value as string;
    }

    internal static class Program
    {
        /// <summary>
        /// Adds the element to data and returns it so Link can use its ID. For example, start is
        /// placed at 260,10 and sized 60 by 60.
        /// </summary>
        private static ElementData Element(FlowchartData data, string id, Type type, int x, int y, int w, int h, object value = null)
        {
            var e = new ElementData(type) { ID = ElementID.Create(id), Rectangle = new Rectangle(x, y, w, h), Value = value };
            data.AddElement(e);
            return e;
        }
        /// <summary>
        /// Connects by element IDs, so both ends must already be created; fromHandle names the
        /// outgoing handle and stays null for single-exit elements.
        /// </summary>
        private static void Link(FlowchartData data, ElementData from, ElementData to, string fromHandle = null)
        {
            data.AddConnector(new ElementConnectorData { From = from.ID, To = to.ID, FromHandleID = fromHandle });
        }

        [STAThread]
        private static void Main()
        {
            var data = new FlowchartData();
            var start = Element(data, "start", typeof(StartElement), 260, 10, 60, 60);
            var state = Element(data, "new", typeof(StateElement), 230, 100, 120, 50, "New ticket");
            var decision = Element(data, "ask", typeof(IFElement), 230, 180, 120, 80);
            var task = Element(data, "task", typeof(TaskElement), 430, 280, 40, 40, new Zalledor.Data.Internal.CRM.Events.Flowchart.Models.TaskModel { Title = "Handle the ticket" });
            var stop = Element(data, "stop", typeof(StopElement), 260, 340, 60, 60);
            var done = Element(data, "done", typeof(StopElement), 420, 360, 60, 60);
            Link(data, start, state);
            Link(data, state, decision);
            // The decision branches by handle: "true" leads to the task and then done, and "false"
            // leads straight to stop.
            Link(data, decision, task, "true");
            Link(data, decision, stop, "false");
            Link(data, task, done);

            var menu = new FlowchartEditorMenuDefinition();
            menu.AddItem("Start", typeof(StartElement));
            menu.AddItem("Stop", typeof(StopElement));
            menu.AddItem("State", typeof(StateElement));
            menu.AddItem("If", typeof(IFElement));
            menu.AddItem("Switch", typeof(SwitchStateElement));
            menu.AddItem("Point", typeof(ConnectPoint));
            // Items added to the returned group sit under "Actions" rather than at the top level
            // of the palette.
            var actions = menu.AddGroup("Actions");
            actions.AddItem("Task", typeof(TaskElement));
            actions.AddItem("Split ticket", typeof(SplitTicketElement));
            actions.AddItem("Close attachment", typeof(AttachmentClose));
            actions.AddItem("Script", typeof(ScriptElement));

            var controllers = new ElementsControllersCollection();
            // Only state elements get a custom controller here.
            controllers.Set(typeof(StateElement), new StateController());

            WinFormsPlatform.Initialize();
            // Opens the editor and returns an already completed task.
            WinFormsPlatform.Run(() =>
            {
                FlowchartManager.ShowEditForm(new ConsoleSaver(), data, controllers, menu, "Ticket workflow");
                return Task.CompletedTask;
            });
        }
    }
}
