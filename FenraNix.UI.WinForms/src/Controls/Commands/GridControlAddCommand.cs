/*
 * Offers adding an item to the list control's data source. It is available only when the control
 * allows collection edits and the base class finds a way to add. Execute returns the base add
 * result: an action, a menu or null.
 */
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Commands
{
    class GridControlAddCommand : CollectionCommandBase
    {
        public override UIColor Color => UIColors.Green;

        public override IUICommandStatus GetStatus(IListBaseControl parameter)
        {
            if (!parameter.AllowEditCollection || !CanAdd(GetRealDataSorce(parameter)))
                return UICommandStatus.Unavailable;

            return UICommandStatus.Available;
        }
        public override IUICommandResult Execute(IListBaseControl parameter)
        {
            return Add(parameter, parameter.DataSource);
        }
    }
}
