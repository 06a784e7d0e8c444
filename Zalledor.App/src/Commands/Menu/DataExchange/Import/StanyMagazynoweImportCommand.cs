/*
 * Import-menu entry that opens the "ImportStanyMagazynowe" dialog. It is shown when the base
 * export-license checks pass, the license has magazyn, the Magazyn module is in use and the user
 * holds OgolnyImportDanychMag.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class StanyMagazynoweImportCommand : ImportCommandBase
   {
      public override string Caption => Names.StanyMagazynoweImportCommand_Caption_Stany_magazynowe;

      protected override bool Available => ApplicationInfo.License.HasMagazyn()
                                           && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.Magazyn)
                                           && UserInfo.HasPermission(eUPRAWNIENIA.OgolnyImportDanychMag);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportStanyMagazynowe");
      }
   }
}
