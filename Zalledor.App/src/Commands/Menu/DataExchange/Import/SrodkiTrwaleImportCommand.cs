/*
 * Import-menu entry that opens the "ImportSrodkiTrwaleD" dialog. It is shown when the base
 * export-license checks pass, the license reports HasSrodkiTrwale, the SrodkiTrwale module is in
 * use and the user holds SerwisSrT.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class SrodkiTrwaleImportCommand : ImportCommandBase
   {
      public override string Caption => Names.SrodkiTrwaleImportCommand_Caption_Srodki_Trwale;
      protected override bool Available => ApplicationInfo.License.HasSrodkiTrwale() && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.SrodkiTrwale) && UserInfo.HasPermission(eUPRAWNIENIA.SerwisSrT);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportSrodkiTrwaleD");
      }
   }
}
