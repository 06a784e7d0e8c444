/*
 * Opens the ImportObiektowD dialog. Availability depends only on the license's HasObiekty, with no
 * module or permission check.
 */
using Zalledor.App.Attributes;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
    [AllarenAppCommandExport]
    internal class UrzadzeniaObiektyImportCommand : ImportCommandBase
    {
        public override string Caption => Resources.Names.UrzadzeniaObiektyImportCommand_Caption_Urzadzenia_Obiekty;
        protected override bool Available => ApplicationInfo.License.HasObiekty();

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.ImportObiektowD);
        }
    }
}
