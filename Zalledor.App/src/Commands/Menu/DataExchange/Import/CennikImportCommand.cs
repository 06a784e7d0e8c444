/*
 * Import-menu entry captioned Names.PricesList that opens the "ImportCennikD" dialog. It is shown
 * only when the base export-license checks pass, the license has magazyn, the Magazyn module is in
 * use and the user holds IMPORTCENNIKAFINALNEG.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class CennikImportCommand : ImportCommandBase
   {
      public override string Caption => Names.PricesList;

      protected override bool Available => ApplicationInfo.License.HasMagazyn()
                                           && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.Magazyn)
                                           && UserInfo.HasPermission(eUPRAWNIENIA.IMPORTCENNIKAFINALNEG);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportCennikD");
      }
   }
}
