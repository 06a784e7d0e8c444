/*
 * Export command that loads a configuration export context behind a progress display. It then
 * shows ConfigurationImportExportViewModel, constructed with true and that context, as a dialog.
 */
using Zalledor.App.Attributes;
using Zalledor.Data.Configuration;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using Zalledor.UI.Configuration.ViewModels;

namespace Zalledor.App.Commands.Menu.DataExchange.Export
{
    [AllarenAppCommandExport]
    internal class ConfigurationExportCommand : ExportCommandBase
    {
        public override string Caption => Zalledor.App.Core.Resources.Models.ConfigurationExportCommand_Caption_Konfiguracja;

        /// <summary>
        /// Service mode makes the command available even without the KonfiguracjaEksport
        /// permission.
        /// </summary>
        protected override bool Available => SecurityExtensions.HasPermission(ePracownikUprawnienie.KonfiguracjaEksport) || AllarenAppContext.ServiceMode;
        public override float Order => 0;

        public override void Execute()
        {
            ConfigurationContext context = null;
            // The view opens only when ShowProgress returns true and the context is not null. The
            // view model is disposed when the dialog returns.
            if (AllarenUIManager.ShowProgress(this, "Loading", () => context = AllarenConfigurationManager.CreateExportContext()) && context != null)
            {
                using (var vm = new ConfigurationImportExportViewModel(true, context))
                    AllarenUIManager.ShowViewDialog(vm);
            }
        }
    }
}
