/*
 * Import-menu entry that opens the "ImportCennikMultiD" dialog. Its visibility rule is the same as
 * the Names.PricesList entry: the magazyn license, the Magazyn module and the
 * IMPORTCENNIKAFINALNEG permission, on top of the base export-license checks.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class PelnyCennikImportCommand : ImportCommandBase
   {
      public override string Caption => Names.PelnyCennikImportCommand_Caption_Pelny_cennik;

      protected override bool Available => ApplicationInfo.License.HasMagazyn()
                                           && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.Magazyn)
                                           && UserInfo.HasPermission(eUPRAWNIENIA.IMPORTCENNIKAFINALNEG);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportCennikMultiD");
      }
   }
}
