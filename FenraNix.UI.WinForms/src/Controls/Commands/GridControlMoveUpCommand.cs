/*
 * Moves the control's focused item one place toward the start of its data source. It is
 * unavailable unless the control allows collection edits and the base move check passes; for
 * example, a first item can't move up. Execute returns null because the move happens immediately.
 */
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Commands
{
    class GridControlMoveUpCommand : CollectionCommandBase
    {
        public override IUICommandStatus GetStatus(IListBaseControl parameter)
        {
            if (!parameter.AllowEditCollection || !CanMoveUp(GetRealDataSorce(parameter.DataSource), parameter.FocusedItem))
                return UICommandStatus.Unavailable;

            return UICommandStatus.Available;
        }
        public override IUICommandResult Execute(IListBaseControl parameter)
        {
            MoveUp(parameter, parameter.DataSource, parameter.FocusedItem);
            return null;
        }
    }
}
