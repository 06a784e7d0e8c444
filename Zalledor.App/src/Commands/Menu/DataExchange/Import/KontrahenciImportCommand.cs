/*
 * Import-menu entry captioned Names.Contractors that opens the "ImportKontrahenciD" dialog. It is
 * shown when the license has klienci, the Kontrahenci module is in use and the user holds
 * SerwisImportKontaktow.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class KontrahenciImportCommand : ImportCommandBase
   {
      public override string Caption => Names.Contractors;

      protected override bool Available => ApplicationInfo.License.HasKlienci()
                                           && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.Kontrahenci)
                                           && UserInfo.HasPermission(eUPRAWNIENIA.SerwisImportKontaktow);

      /// <summary>
      /// Replaces the base AvailableCore, so HasExportyZProgramu is not required here; only
      /// HasExportyZProgramuPodstowawe is.
      /// </summary>
      protected override bool AvailableCore => ApplicationInfo.License.HasExportyZProgramuPodstowawe();

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportKontrahenciD");
      }
   }
}
