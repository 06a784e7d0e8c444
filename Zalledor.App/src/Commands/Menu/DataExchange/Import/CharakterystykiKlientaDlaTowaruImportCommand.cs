/*
 * Import-menu entry that opens the "ImportCharakterystykiKlientaDlaTowaruD" dialog. It is shown
 * when the base export-license checks pass and the license reports HasRapMagazynoweSzczegolowe; no
 * module or user permission is checked.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class CharakterystykiKlientaDlaTowaruImportCommand : ImportCommandBase
   {
      public override string Caption => Names.CharakterystykiKlientaDlaTowaruImportCommand_Caption_Charakterystyki_klienta_dla_towaru;
      protected override bool Available => ApplicationInfo.License.HasRapMagazynoweSzczegolowe();

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportCharakterystykiKlientaDlaTowaruD");
      }
   }
}
