/*
 * Import-menu entry that opens the "ImportKatalogPrzynaleznosciD" dialog. On top of the base
 * export-license checks it needs four conditions: the magazyn license, HasTreeCatalog, the Magazyn
 * module in use and the LacznoscZKataloBorem permission.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class PrzynaleznosciDoKataloguImportCommand : ImportCommandBase
   {
      public override string Caption => Names.PrzynaleznosciDoKataloguImportCommand_Caption_Przynaleznosci_do_katalogu;

      protected override bool Available => ApplicationInfo.License.HasMagazyn()
                                           && ApplicationInfo.License.HasTreeCatalog()
                                           && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.Magazyn)
                                           && UserInfo.HasPermission(eUPRAWNIENIA.LacznoscZKataloBorem);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportKatalogPrzynaleznosciD");
      }
   }
}
