/*
 * Adds a sibling of the focused node into its owner collection, or into the control's data source
 * when nothing is focused.
 */
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;

namespace FenraNix.UI.WinForms.Controls.Commands
{
    internal class TreeListControlAddCommand : TreeListControlAddCommandBase
    {
        protected override object GetDataSource(ITreeListControl control)
        {
            var focusedItem = control.FocusedItem;
            return focusedItem != null ? control.GetOwnerCollection(focusedItem) : GetRealDataSorce(control.DataSource);
        }
    }
}
