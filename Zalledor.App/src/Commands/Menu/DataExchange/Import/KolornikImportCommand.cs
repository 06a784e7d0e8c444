/*
 * Import-menu entry that opens the "KolornikImportD" dialog. Available is always true, so only the
 * base export-license checks decide whether it is shown.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class KolornikImportCommand : ImportCommandBase
   {
      public override string Caption => Names.KolornikImportCommand_Caption_Kolornik;
      protected override bool Available => true;

      public override void Execute()
      {
         DialogManager.ShowDialog("KolornikImportD");
      }
   }
}
