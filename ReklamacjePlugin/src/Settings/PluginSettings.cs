using Zalledor.Data.Settings;
using Zalledor.Settings;

namespace ReklamacjePlugin.Settings
{
    /// <summary>
    /// Global settings of the plug-in, stored under its name.
    /// </summary>
    public class PluginSettings
    {
        private static readonly SettingModelCache<PluginSettings> _settings
            = new SettingModelCache<PluginSettings>("ReklamacjePlugin", SettingOwnerType.Global);

        /// <summary>
        /// The stored settings, or the defaults while none are stored.
        /// </summary>
        public static PluginSettings Settings
        {
            get => _settings.Model ?? new PluginSettings();
            set => _settings.Model = value;
        }

        /// <summary>
        /// The dictionary the solutions of complaint items are picked from.
        /// </summary>
        public int? IdSlownikRozwiazan { get; set; }
    }
}
