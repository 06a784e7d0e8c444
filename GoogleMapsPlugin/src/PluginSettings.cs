/*
 * Reads and writes the plugin's persisted settings through the host SettingsManager. There are
 * three of them: program-wide options stored as JSON text, the user's last start address as a
 * plain string, and a per-user record of the map-hint version. The getters read storage on each
 * access, so every read of MainSettings deserializes a fresh SettingsVM.
 */
using Zalledor.Data.Settings;
using Zalledor.Data;
using Zalledor.Settings;
using GoogleMapsPlugin.Models;
using GoogleMapsPlugin.UI.ViewModels;

namespace GoogleMapsPlugin
{
    public static class PluginSettings
    {
        /// <summary>
        /// This location is owned by the program, while the start address and hint version are
        /// owned per user.
        /// </summary>
        internal static SettingLocation MainSettingLocation = new SettingLocation(typeof(PluginSettings).Assembly, "GoogleMapsSetting", SettingOwnerType.Program);
        internal static SettingLocation OriginAdressLocation = new SettingLocation(typeof(PluginSettings).Assembly, "GoogleMapsOriginAdress", SettingOwnerType.User);

        public static MapDialogInfoVersionModel MapDialogVersion
        {
            get => _mapDialogVersion.Model;
            set => _mapDialogVersion.Model = value;
        }
        /// <summary>
        /// This setting goes through SettingModelCache, whereas the other two are written with
        /// SettingCache.None.
        /// </summary>
        private static readonly SettingModelCache<MapDialogInfoVersionModel> _mapDialogVersion = new SettingModelCache<MapDialogInfoVersionModel>("GoogleMapsMapDialogInfo", Zalledor.Settings.SettingOwnerType.User);

        public static SettingsVM MainSettings
        {
            get
            {
                var setting = Zalledor.Settings.SettingsManager.GetValue<string>(PluginSettings.MainSettingLocation, null);
                // A missing or empty setting, or JSON that fails to deserialize, falls back to a
                // default SettingsVM, so a damaged value resets the options instead of throwing.
                if (!string.IsNullOrEmpty(setting))
                {
                    try
                    {
                        return AllarenJsonSerializer.FromString<SettingsVM>(setting);
                    }
                    catch
                    {
                    }
                }

                return new SettingsVM();
            }
            set
            {
                // The whole model is serialized and stored as uncompressed JSON text.
                var jsonString = AllarenJsonSerializer.ToString(value);
                Zalledor.Settings.SettingsManager.SetValue(PluginSettings.MainSettingLocation, jsonString, Zalledor.Settings.SettingCompression.None, Zalledor.Settings.SettingCache.None);
            }
        }
        public static string OriginAdress
        {
            get
            {
                // The null default can reach MapsURL through the start-address prompt, and there
                // an empty origin selects the company address.
                return Zalledor.Settings.SettingsManager.GetValue<string>(PluginSettings.OriginAdressLocation, null);
            }
            set
            {
                Zalledor.Settings.SettingsManager.SetValue(PluginSettings.OriginAdressLocation, value, Zalledor.Settings.SettingCompression.None, Zalledor.Settings.SettingCache.None);
            }
        }
    }
}
