/*
 * Import-menu entry that opens the "ImportJednostkiAlternatywneD" dialog. It is shown when the
 * base export-license checks pass and the license reports HasRapMagazynoweSzczegolowe, with no
 * module or permission check.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class JednostkiAlternatywneImportCommand : ImportCommandBase
   {
      public override string Caption => Names.JednostkiAlternatywneImportCommand_Caption_Jednostki_alternatywne;
      protected override bool Available => ApplicationInfo.License.HasRapMagazynoweSzczegolowe();

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportJednostkiAlternatywneD");
      }
   }
}
