/*
 * Import-menu entry that opens the "ImportDaneZleceniaD" dialog. It is shown when the base
 * export-license checks pass, the license reports HasZlecenia and the user holds
 * OgolneImportDanychZlecenia.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class DaneZlecenImportCommand : ImportCommandBase
   {
      public override string Caption => Names.DaneZlecenImportCommand_Caption_Dane_zlecen;

      protected override bool Available => ApplicationInfo.License.HasZlecenia() && UserInfo.HasPermission(eUPRAWNIENIA.OgolneImportDanychZlecenia);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportDaneZleceniaD");
      }
   }
}
