/*
 * Opens the ImportWartosciDowD dialog. It is available only when the license has CRM and the CRM
 * module is in use, with no permission check.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.Settings;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
    [AllarenAppCommandExport]
    internal class WartosciDowolneImportCommand : ImportCommandBase
    {
        public override string Caption => Resources.Names.WartosciDowolneImportCommand_Caption_Wartosci_dowolne;
        protected override bool Available => ApplicationInfo.License.HasCRM() && AllarenSettings.CzyUzywanyModul(eModules.CRM);

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.ImportWartosciDowD);
        }
    }
}
