/*
 * Exported command base that shows the data from GetData read-only in the main window's full view.
 * It wraps the data in a ListView object whose List property is marked read-only, binds that as
 * the source of a platform dynamic view control, and places the control in a panel with 10-pixel
 * padding.
 */
using System.Windows.Forms;
using Zalledor.App.Attributes;
using Zalledor.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls.Views;

namespace Zalledor.App.Commands.Standard
{
    [AllarenAppCommandExport]
    abstract class ShowDataGridInFullViewCommandBase : AllarenAppCommandWithAutoRefresh
    {
        public sealed override void Execute()
        {
            var list = GetData();
            // Null data shows nothing and creates no controls.
            if (list == null)
                return;

            var panel = new Panel() { Dock = DockStyle.Fill, Padding = new Padding(10) };
            var view = AllarenUIManager.Platform.ControlFactory.CreateDynamicViewControl();
            var viewControl = (Control)view;
            viewControl.Dock = DockStyle.Fill;
            panel.Controls.Add(viewControl);
            view.Source = new ListView { List = list };

            MainWindow?.ShowApplicationButtonContent(panel);
        }
        protected abstract object GetData();

        /// <summary>
        /// Wrapper that lets the dynamic view read the annotations on its List property.
        /// </summary>
        private class ListView
        {
            [UIList(Editable = false, ReadOnly = true)]
            public object List { get; set; }
        }
    }
}
