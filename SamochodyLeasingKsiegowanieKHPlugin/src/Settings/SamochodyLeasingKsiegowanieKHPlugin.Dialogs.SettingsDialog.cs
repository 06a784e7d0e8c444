/*
 * Dialog registered under the settings link's identifier; it opens the plugin settings window and
 * always reports success.
 */
using Zalledor.UI.Dialogs.Interfaces.LegacyMode;

namespace SamochodyLeasingKsiegowanieKHPlugin.Settings
{
    [LegacyModeExport(KHLeasingSamOsGeneralSettings.LinkGuid)]
    internal class SettingsDialog : ILegacyModeDialog
    {
        public bool Execute(LegacyModeParams prms)
        {
            Helpers.PluginHelper.ShowSettings();
            return true;
        }
    }
}
