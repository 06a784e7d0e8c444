/*
 * The plugin entry point. Loading and unloading do nothing, and the settings command opens an
 * editable window over the stored settings.
 */
using Zalledor.Plugins.Interfaces;
using Zalledor.Settings;
using Zalledor.Data.Settings;
using GoogleMapsPlugin.UI.ViewModels;
using Zalledor.UI;

namespace GoogleMapsPlugin
{
    public class Plugin : IPlugin, IPluginSettings
    {
        public void Load()
        {
        }
        public void Unload()
        {
        }

        public void ShowSettings()
        {
            var model = PluginSettings.MainSettings;
            var window = AllarenUIManager.CreateDynamicWindow(model);
            // The dialog result is not used here; saving happens in SettingsVMController.OnApply.
            if (window.ShowDialog() == true)
            {
            }
        }
    }
}
