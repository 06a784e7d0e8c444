/*
 * Adds beneath the focused node, into its child collection, or at the top level when nothing is
 * focused; shown in green.
 */
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;

namespace FenraNix.UI.WinForms.Controls.Commands
{
    internal class TreeListControlAddChildCommand : TreeListControlAddCommandBase
    {
        public override UIColor Color => UIColors.Green;


        protected override object GetDataSource(ITreeListControl control)
        {
            var focusedItem = control.FocusedItem;
            return focusedItem != null ? control.GetChildCollection(focusedItem) : GetRealDataSorce(control);
        }
    }
}
