/*
 * Opens the flowchart editor form modally, either for viewing or, with a saver, for editing. Null
 * controllers, definitions or edit data leave the form's defaults in place, while the title is
 * always assigned. In both methods, controllers are set before data.
 */
using Zalledor.UI.Forms;
using System.Windows.Forms;

namespace Zalledor.Controls.Flowchart
{
    public static class FlowchartManager
    {
        public static void ShowViewForm(IFlowchartData data, ElementsControllersCollection controllers = null, string windowTitle = null)
        {
            var form = new FlowchartEditForm();

            if (controllers != null)
                form.FlowchartContainer.Controllers = controllers;

            form.FlowchartContainer.Data = data;
            form.Text = windowTitle;
            form.SafeShowDialog();
        }
        /// <summary>
        /// The element menu is built from definitions only when they are given, and data is
        /// assigned only when given, so passing null leaves the container's Data untouched.
        /// </summary>
        public static void ShowEditForm(IFlowchartSaver saver, IFlowchartData data = null, ElementsControllersCollection controllers = null, FlowchartEditorMenuDefinition definitions = null, string windowTitle = null)
        {
            var form = new FlowchartEditForm();
            form.FlowchartSaver = saver;

            if (controllers != null)
                form.FlowchartContainer.Controllers = controllers;

            if (definitions != null)
                form.FlowchartEditControl.InitalizeElementMenu(definitions);

            if (data != null)
                form.FlowchartContainer.Data = data;

            form.Text = windowTitle;
            form.SafeShowDialog();
        }
    }
}
