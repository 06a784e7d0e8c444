/*
 * Import-menu entry that opens the "InFiltrImportMainD" dialog. Available is fixed at true, so the
 * base export-license checks alone decide whether it appears.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class ProgramyZewnetrzneImportCommand : ImportCommandBase
   {
      public override string Caption => Names.ProgramyZewnetrzneImportCommand_Caption_Programy_zewnetrzne;
      protected override bool Available => true;

      public override void Execute()
      {
         DialogManager.ShowDialog("InFiltrImportMainD");
      }
   }
}
