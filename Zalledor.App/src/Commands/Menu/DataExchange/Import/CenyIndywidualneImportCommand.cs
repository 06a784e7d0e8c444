/*
 * Import-menu entry that opens the "ImportUpustyD" dialog. It is shown only when the base
 * export-license checks pass, the license has magazyn, the Magazyn module is in use and the user
 * holds ImportCennikaIndywidualnego.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class CenyIndywidualneImportCommand : ImportCommandBase
   {
      public override string Caption => Names.CenyIndywidualneImportCommand_Caption_Ceny_indywidualne;

      protected override bool Available => ApplicationInfo.License.HasMagazyn()
                                           && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.Magazyn)
                                           && UserInfo.HasPermission(eUPRAWNIENIA.ImportCennikaIndywidualnego);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportUpustyD");
      }
   }
}
