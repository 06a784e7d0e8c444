using Zalledor.UI.Controllers;

namespace UrlopPlugin.Settings
{
    public class SettingsController : AllarenController<PluginSettings>
    {
        /// <summary>
        /// Stores the edited settings as the global ones.
        /// </summary>
        protected override void OnApply(PluginSettings model)
        {
            PluginSettings.Settings = model;
        }
    }
}
