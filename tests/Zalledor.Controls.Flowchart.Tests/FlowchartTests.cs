/*
 * Tests the flowchart library's data model and its edit control. The data-model tests cover which
 * element and connector members survive XML serialization, how connectors depend on their
 * elements, the validation queries on FlowchartData, undo and redo, and a switch element's output
 * layout. Add and Link build a FlowchartData directly, and RoundTrip serializes with XmlSerializer
 * and reads the result back to show what is kept. The control tests build a FlowchartEditControl,
 * load data into it and find toolbar buttons by walking the control tree.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;
using Zalledor.Controls.Flowchart;
using Zalledor.Controls.Flowchart.Elements;

namespace Zalledor.Controls.Flowchart.Tests
{
    public class FlowchartTests
    {
        private static ElementData Add(FlowchartData data, string id, Type type)
        {
            // Every element gets the same rectangle, so position plays no part in these tests.
            var e = new ElementData(type) { ID = ElementID.Create(id), Rectangle = new Rectangle(10, 20, 60, 40) };
            data.AddElement(e);
            return e;
        }
        private static void Link(FlowchartData data, string from, string to, string handle = null)
        {
            // ToHandleID is always "" here, while FromHandleID picks an IF's output ("true" or
            // "false") when one is given.
            data.AddConnector(new ElementConnectorData { From = ElementID.Create(from), To = ElementID.Create(to), FromHandleID = handle, ToHandleID = "" });
        }
        /// <summary>
        /// Lists every descendant depth-first, so tool strips nested in panels are also found.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        private static T RoundTrip<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            var writer = new StringWriter();
            serializer.Serialize(writer, value);
            // Round trip through a string in memory, with no file involved.
            return (T)serializer.Deserialize(new StringReader(writer.ToString()));
        }

        [Fact]
        public void ElementGoesToXmlAndBackWithItsRectangleOnly()
        {
            var element = new ElementData(typeof(StateElement)) { ID = ElementID.Create("a"), Rectangle = new Rectangle(10, 20, 60, 40), Value = "x" };

            var back = RoundTrip(element);

            Assert.Equal(new Rectangle(10, 20, 60, 40), back.Rectangle);
            // ID and Value are not written to XML; only the rectangle comes back.
            Assert.Null(back.ID);
            Assert.Null(back.Value);
        }

        [Fact]
        public void ConnectorGoesToXmlAndBackWithHandlesAndMiddlePoints()
        {
            // The collection initializer adds both points to the MiddlePoints list that the
            // connector already holds.
            var connector = new ElementConnectorData { From = ElementID.Create("a"), To = ElementID.Create("b"), FromHandleID = "true", ToHandleID = "", MiddlePoints = { new Point(10, 20), new Point(30, 40) } };

            var back = RoundTrip(connector);

            Assert.Equal("true", back.FromHandleID);
            Assert.Equal("", back.ToHandleID);
            // The middle points come back in order, written as "x,y" pairs joined by ";".
            Assert.Equal("10,20;30,40", back.GetMiddlePointsString());
            // The ends are not serialized, so they are copied back before comparing.
            Assert.Null(back.From);
            back.From = connector.From;
            back.To = connector.To;
            // Once the ends are restored, Equals holds between the copy and the original.
            Assert.Equal(connector, back);
        }

        [Fact]
        public void ConnectorsNeedBothEndsAndGoWithTheirElement()
        {
            var data = new FlowchartData();
            Add(data, "a", typeof(StartElement));
            Add(data, "b", typeof(StopElement));

            // A connector to the unknown element "c" is refused with false and not added.
            Assert.False(data.AddConnector(new ElementConnectorData { From = ElementID.Create("a"), To = ElementID.Create("c") }));
            Link(data, "a", "b");
            // The clone is taken before the removal, so it keeps both elements and the connector
            // that the original loses.
            var copy = data.Clone();
            data.RemoveElement(ElementID.Create("b"));

            Assert.Empty(data.Connectors);
            Assert.Single(copy.Connectors);
            Assert.Equal(2, copy.Elements.Count());
        }

        [Fact]
        public void SaverRulesNeedOneStartAndNoLoopWithoutPause()
        {
            var data = new FlowchartData();
            // An empty diagram has no start element.
            Assert.Null(data.GetStartElement());
            Add(data, "start", typeof(StartElement));
            Add(data, "task", typeof(TaskElement));
            Add(data, "script", typeof(ScriptElement));
            Link(data, "start", "task");
            Link(data, "task", "script");
            // task and script now form a loop with no pause in it.
            Link(data, "script", "task");

            Assert.Equal("start", data.GetStartElement().ID.ToString());
            Assert.True(data.ContainsRecurrence());
            Assert.True(data.ExistsConnection(ElementID.Create("start"), ElementID.Create("script")));
            // ExistsConnection follows connector direction: start reaches script through task, but
            // nothing leads back to start.
            Assert.False(data.ExistsConnection(ElementID.Create("script"), ElementID.Create("start")));
            Assert.False(data.ContainsStateElements());

            Add(data, "start2", typeof(StartElement));
            // A second start element makes GetStartElement return null, so exactly one start is
            // required.
            Assert.Null(data.GetStartElement());
        }

        [Fact]
        public void LoopThroughAStateIsAllowedAndTheStateIsTheFirstPause()
        {
            var data = new FlowchartData();
            Add(data, "start", typeof(StartElement));
            Add(data, "task", typeof(TaskElement));
            Add(data, "state", typeof(StateElement));
            Add(data, "if", typeof(IFElement));
            Add(data, "stop", typeof(StopElement));
            Link(data, "start", "task");
            Link(data, "task", "state");
            Link(data, "state", "if");
            Link(data, "if", "task", "true");
            // The IF's two outputs are told apart by the handle IDs "true" and "false".
            Link(data, "if", "stop", "false");

            // This loop passes through a state, so it does not count as recurrence.
            Assert.False(data.ContainsRecurrence());
            Assert.Equal("state", data.GetFirstExecutionBreakableElement().ID.ToString());
            Assert.True(data.ContainsUserDecisionElements());
        }

        [Fact]
        public void UndoAndRedoWalkTheEditHistory()
        {
            var control = new FlowchartEditControl();
            var data = new FlowchartData();
            Add(data, "start", typeof(StartElement));
            // Data is loaded before the buttons are looked up, so there is no history yet.
            control.FlowchartContainer.Data = data;
            var buttons = AllControls(control).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripItem>()).ToList();
            // The buttons are matched by their resource texts, so a renamed resource breaks the
            // lookup.
            var undo = buttons.Single(b => b.Text == Zalledor.ResourcesClasses.Names.Undo);
            var redo = buttons.Single(b => b.Text == Zalledor.ResourcesClasses.Names.Redo);
            Assert.False(undo.Enabled);

            control.FlowchartContainer.AddElement(new ElementData(typeof(StopElement)) { ID = ElementID.Create("stop") });
            // An element added through the container marks the diagram changed.
            Assert.True(control.DataChanged);
            Assert.Equal(2, control.FlowchartContainer.Elements.Count());

            undo.PerformClick();
            Assert.Single(control.FlowchartContainer.Elements);
            // Undo makes the removed addition available to redo.
            Assert.True(redo.Enabled);

            redo.PerformClick();
            Assert.Equal(2, control.FlowchartContainer.Elements.Count());
            // Once history is back at its newest entry, redo is disabled again.
            Assert.False(redo.Enabled);
        }

        [Fact]
        public void SelectingAnElementAfterLoadingDoesNotMarkTheDiagramChanged()
        {
            var control = new FlowchartEditControl();
            var data = new FlowchartData();
            Add(data, "start", typeof(StartElement));
            control.FlowchartContainer.Data = data;

            // Selection alone must not count as a change.
            control.FlowchartContainer.Select(control.FlowchartContainer.Elements.Single());

            Assert.False(control.DataChanged);
        }

        [Fact]
        public void WiringTheFirstSwitchOutputSpreadsTheOutputsApart()
        {
            var element = new SwitchStateElement();
            // Single requires that the new switch has exactly one output before wiring.
            element.GetConnectors().Single(c => !c.IsInConnector).Connector = new ElementConnector();

            var outs = element.GetConnectors().Where(c => !c.IsInConnector).ToList();

            Assert.Equal(2, outs.Count);
            // After wiring, a second output exists and the two sit at different inner locations.
            Assert.NotEqual(outs[0].InnerLocation, outs[1].InnerLocation);
        }
    }
}
