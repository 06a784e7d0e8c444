/*
 * Opens the ExportTowaryD dialog with AllarenBoxes.NullString as its argument. It is available
 * only when the license has Magazyn and the Magazyn module is in use.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.Settings;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Export
{
    [AllarenAppCommandExport]
    internal class TowaryExportCommand : ExportCommandBase
    {
        public override string Caption => Names.Articles;
        protected override bool Available => ApplicationInfo.License.HasMagazyn() && AllarenSettings.CzyUzywanyModul(eModules.Magazyn);

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.ExportTowaryD, AllarenBoxes.NullString);
        }
    }
}
