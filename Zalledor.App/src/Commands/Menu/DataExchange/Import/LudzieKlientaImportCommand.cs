/*
 * Import-menu entry captioned Names.ClientsPeople that opens the "ImportLudzieKlientaD" dialog. It
 * is shown when the base export-license checks pass, the license reports HasLudzieKlienta and the
 * Kontrahenci module is in use; no permission is checked.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class LudzieKlientaImportCommand : ImportCommandBase
   {
      public override string Caption => Names.ClientsPeople;

      protected override bool Available => ApplicationInfo.License.HasLudzieKlienta()
                                           && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.Kontrahenci);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportLudzieKlientaD");
      }
   }
}
