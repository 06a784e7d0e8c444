/*
 * Import-menu entry that opens the "ImportStanyKontrahD" dialog. It is shown when the base
 * export-license checks pass and the license reports HasRapMagazynoweSzczegolowe; there is no
 * module or permission test.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class StanyUKontrahentowImportCommand : ImportCommandBase
   {
      public override string Caption => Names.StanyUKontrahentowImportCommand_Caption_Stany_u_kontrahentow;
      protected override bool Available => ApplicationInfo.License.HasRapMagazynoweSzczegolowe();

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportStanyKontrahD");
      }
   }
}
