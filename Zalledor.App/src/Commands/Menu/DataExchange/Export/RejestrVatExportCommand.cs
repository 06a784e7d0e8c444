/*
 * Opens the THExportDoKHExt dialog with no argument. It is available only when the license has
 * Dokumenty and the Dokumenty module is in use.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.Settings;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Export
{
    [AllarenAppCommandExport]
    internal class RejestrVatExportCommand : ExportCommandBase
    {
        public override string Caption => Names.VatRegister;
        protected override bool Available => ApplicationInfo.License.HasDokumenty() && AllarenSettings.CzyUzywanyModul(eModules.Dokumenty);

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.THExportDoKHExt);
        }
    }
}
