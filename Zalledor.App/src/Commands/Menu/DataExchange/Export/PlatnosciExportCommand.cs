/*
 * Opens the PHExportDoKHExt dialog with no argument. It is available only when the license has
 * Platnosci and the Platnosci module is in use.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.Settings;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Export
{
    [AllarenAppCommandExport]
    internal class PlatnosciExportCommand : ExportCommandBase
    {
        public override string Caption => Names.Payments;
        protected override bool Available => ApplicationInfo.License.HasPlatnosci() && AllarenSettings.CzyUzywanyModul(eModules.Platnosci);

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.PHExportDoKHExt);
        }
    }
}
