/*
 * Opens the ImportTowaryD dialog. Available requires the Magazyn license, the Magazyn module and
 * the ZajawkaImportArtykulow permission together. AvailableCore is overridden separately and
 * checks HasExportyZProgramuPodstowawe.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.Settings;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
    [AllarenAppCommandExport]
    internal class TowaryImportCommand : ImportCommandBase
    {
        public override string Caption => ResourcesClasses.Names.Articles;

        protected override bool Available => ApplicationInfo.License.HasMagazyn() && AllarenSettings.CzyUzywanyModul(eModules.Magazyn) && UserInfo.HasPermission(eUPRAWNIENIA.ZajawkaImportArtykulow);
        protected override bool AvailableCore => ApplicationInfo.License.HasExportyZProgramuPodstowawe();

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.ImportTowaryD);
        }
    }
}
