/*
 * Import-menu entry that opens the "ImportDanychListowPrzewozowychD" dialog. It is shown when the
 * base export-license checks pass, the license reports HasZleceniaTransportowe and the Dispo
 * module is in use; no user permission is required.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class DaneListowPrzewozowychImportCommand : ImportCommandBase
   {
      public override string Caption => Names.DaneListowPrzewozowychImportCommand_Caption_Dane_listow_przewozowych;

      protected override bool Available => ApplicationInfo.License.HasZleceniaTransportowe() && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.Dispo);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportDanychListowPrzewozowychD");
      }
   }
}
