/*
 * Opens the ExportKontrahenciD dialog with AllarenBoxes.NullString as its argument. It is
 * available only when the license has Klienci and the Kontrahenci module is in use.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.Settings;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Export
{
    [AllarenAppCommandExport]
    internal class KontrahenciExportCommand : ExportCommandBase
    {
        public override string Caption => Names.Contractors;
        protected override bool Available => ApplicationInfo.License.HasKlienci() && AllarenSettings.CzyUzywanyModul(eModules.Kontrahenci);

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.ExportKontrahenciD, AllarenBoxes.NullString);
        }
    }
}
