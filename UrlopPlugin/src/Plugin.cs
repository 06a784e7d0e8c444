/*
 * Plug-in entry whose Load and Unload do nothing; ShowSettings opens a modal dynamic window over
 * the stored global settings.
 */
using Zalledor.Plugins.Interfaces;
using Zalledor.UI;

namespace UrlopPlugin
{
    public class Plugin : IPlugin, IPluginSettings
    {
        public void Load()
        {
        }

        public void ShowSettings()
        {
            ShowSettingsWindow();
        }

        public void Unload()
        {
        }

        /// <summary>
        /// Also called by SettingsDialog, so both settings entries open the same window.
        /// </summary>
        internal static void ShowSettingsWindow()
        {
            using (var w = AllarenUIManager.CreateDynamicWindow(PluginSettings.Settings))
                w.ShowDialog();
        }
    }
}
