/*
 * Removes the control's focused item from its unwrapped data source. When the control allows
 * collection edits, the source allows removal and an item is focused, the status is the base
 * remove prompt; otherwise it is unavailable. Execute calls IList.Remove and returns null, doing
 * nothing when the source is not an IList or nothing is focused.
 */
using System.Collections;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Commands
{
    class GridControlRemoveCommand : CollectionCommandBase
    {
        public override UIColor Color => UIColors.Danger;

        public override IUICommandStatus GetStatus(IListBaseControl parameter)
        {
            if (parameter.AllowEditCollection && CollectionDescriptorHelper.AllowRemove(GetRealDataSorce(parameter.DataSource)) && parameter.FocusedItem != null)
                return CreateRemovePromptStatus();

            return UICommandStatus.Unavailable;
        }
        public override IUICommandResult Execute(IListBaseControl parameter)
        {
            if (!(GetRealDataSorce(parameter.DataSource) is IList list) || !(parameter.FocusedItem is object item))
                return null;
            list.Remove(item);
            return null;
        }
    }
}
