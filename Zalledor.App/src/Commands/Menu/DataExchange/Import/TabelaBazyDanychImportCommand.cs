/*
 * Import-menu entry that opens the "ImportTableD" dialog. Available is always true, so only the
 * base export-license checks govern its visibility.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class TabelaBazyDanychImportCommand : ImportCommandBase
   {
      public override string Caption => Names.TabelaBazyDanychImportCommand_Caption_Tabela_bazy_danych;
      protected override bool Available => true;

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportTableD");
      }
   }
}
