/*
 * Opens the ImportTowarPowiazanyD dialog. Availability depends only on the license's
 * HasTowaryPowiazane, with no module or permission check.
 */
using Zalledor.App.Attributes;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
    [AllarenAppCommandExport]
    internal class TowaryPowiazaneImportCommand : ImportCommandBase
    {
        public override string Caption => Resources.Names.TowaryPowiazaneImportCommand_Caption_Towary_powiazane;
        protected override bool Available => ApplicationInfo.License.HasTowaryPowiazane();

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.ImportTowarPowiazanyD);
        }
    }
}
