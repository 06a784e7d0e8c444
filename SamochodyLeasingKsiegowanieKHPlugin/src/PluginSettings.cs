/*
 * Holds one global settings model cached under the plugin's key; the macro, helper and controller
 * all read or replace it through PluginSetting.
 */
using Zalledor.Data.Settings;
using Zalledor.Settings;
using SamochodyLeasingKsiegowanieKHPlugin.VM;

namespace SamochodyLeasingKsiegowanieKHPlugin
{
    public static class PluginSettings
    {
        /// <summary>
        /// Global owner type means one shared model, not a model per user.
        /// </summary>
        private static readonly SettingModelCache<SettingsVM> _settings
            = new SettingModelCache<SettingsVM>("SamochodyLeasingKsiegowanieKHPlugin", SettingOwnerType.Global);

        public static SettingsVM PluginSetting
        {
            get => _settings.Model;
            set => _settings.Model = value;
        }
    }
}
