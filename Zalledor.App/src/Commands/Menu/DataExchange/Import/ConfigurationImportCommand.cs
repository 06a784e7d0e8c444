/*
 * Import-menu entry placed first in its group by Order 0. It lets the user pick a zip file, builds
 * a configuration import context from it under a progress display, and then shows that context in
 * a ConfigurationImportExportViewModel dialog.
 */
using System.IO;
using Zalledor.App.Attributes;
using Zalledor.App.Registration;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using Zalledor.UI.Configuration.ViewModels;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class ConfigurationImportCommand : ImportCommandBase
   {
      public override string Caption => "Konfiguracja";

      /// <summary>
      /// Service mode alone is enough to show the entry, even without the
      /// ZapiszPlikKonfiguracjiDysk permission; the base export-license checks still apply.
      /// </summary>
      protected override bool Available => SecurityExtensions.HasPermission(ePracownikUprawnienie.ZapiszPlikKonfiguracjiDysk) || AllarenAppContext.ServiceMode;
      public override float Order => 0;

      public override void Execute()
      {
         string fileName = null;

         if (!AllarenUIFileManager.SelectFile(ref fileName, "*.zip|*.zip"))
            return;

         Data.Configuration.ConfigurationContext context = null;

         // The dialog opens only if the progress run reports success and the lambda left a
         // context; a null context skips it.
         if (AllarenUIManager.ShowProgress(this, "Loading", () =>
                                                          {
                                                             using var fileStream = File.OpenRead(fileName);
                                                             context = Data.Configuration.AllarenConfigurationManager.CreateImportContext(fileStream);
                                                          }) && context is not null)
         {
            using var viewModel = new ConfigurationImportExportViewModel(false, context);
            AllarenUIManager.ShowViewDialog(viewModel);
         }
      }
   }
}
