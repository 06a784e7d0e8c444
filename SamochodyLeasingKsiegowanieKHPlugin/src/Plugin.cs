/*
 * Plugin entry point; Load and Unload do nothing, and ShowSettings hands off to the helper that
 * opens the settings window.
 */
using Zalledor.Plugins.Interfaces;
using SamochodyLeasingKsiegowanieKHPlugin.Helpers;

namespace SamochodyLeasingKsiegowanieKHPlugin
{
    public class Plugin : IPlugin, IPluginSettings
    {
        public void Load()
        {
        }

        public void ShowSettings()
        {
            PluginHelper.ShowSettings();
        }

        public void Unload()
        {
        }
    }
}
