/*
 * Moves the control's focused item one place toward the end of its data source. It is unavailable
 * unless the control allows collection edits and the base move check passes; for example, a last
 * item can't move down. Execute returns null because the move happens immediately.
 */
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Commands
{
    class GridControlMoveDownCommand : CollectionCommandBase
    {
        public override IUICommandStatus GetStatus(IListBaseControl parameter)
        {
            if (!parameter.AllowEditCollection || !CanMoveDown(GetRealDataSorce(parameter), parameter.FocusedItem))
                return UICommandStatus.Unavailable;

            return UICommandStatus.Available;
        }
        public override IUICommandResult Execute(IListBaseControl parameter)
        {
            MoveDown(parameter, parameter.DataSource, parameter.FocusedItem);
            return null;
        }
    }
}
