using Zalledor.UI;
using Zalledor.UI.Dialogs.Interfaces.LegacyMode;

namespace UrlopPlugin.Settings
{
    /// <summary>
    /// Opened by the settings link of GeneralSettings.
    /// </summary>
    [LegacyModeExport(GeneralSettings.UrlopSettingsLinkGuid)]
    internal class SettingsDialog : ILegacyModeDialog
    {
        public bool Execute(LegacyModeParams prms)
        {
            Plugin.ShowSettingsWindow();
            return true;
        }
    }
}
