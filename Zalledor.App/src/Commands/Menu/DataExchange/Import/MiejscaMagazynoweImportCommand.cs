/*
 * Import-menu entry that opens the "ImportMiejscaMagazynowe" dialog. It is shown when the base
 * export-license checks pass, the license reports HasMWS, the Magazyn module is in use and the
 * user holds ImportMiejscMagazynowych.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class MiejscaMagazynoweImportCommand : ImportCommandBase
   {
      public override string Caption => Names.MiejscaMagazynoweImportCommand_Caption_Miejsca_magazynowe;
      protected override bool Available => ApplicationInfo.License.HasMWS() && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.Magazyn) && UserInfo.HasPermission(eUPRAWNIENIA.ImportMiejscMagazynowych);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportMiejscaMagazynowe");
      }
   }
}
