using System;
using Zalledor.Internal.Enums;

namespace Zalledor.Settings
{
    /// <summary>
    /// The program's general settings (shared by all: Global, context "General") and the tab
    /// settings the windows read.
    /// </summary>
    public static class AllarenSettings
    {
        internal const string GeneralContext = "General";

        /// <summary>
        /// Raised when a general setting is written.
        /// </summary>
        public static event Action GeneralSettingsChanged;

        public static class Locations
        {
            /// <summary>
            /// Custom tab captions, one setting per window address.
            /// </summary>
            public static SettingLocation NiestandardoweNazwyZakladek { get; } = new SettingLocation(string.Empty, "NiestandardoweNazwyZakladek", string.Empty, SettingOwnerType.Global, null);
            /// <summary>
            /// Tabs hidden for everyone, one setting (true) per window address.
            /// </summary>
            public static SettingLocation UkryteZakladki { get; } = new SettingLocation(string.Empty, "UkryteZakladki", string.Empty, SettingOwnerType.Global, null);
        }

        /// <summary>
        /// Any general setting by its name.
        /// </summary>
        public static AllarenGlobalConfig GlobalConfig { get; } = new AllarenGlobalConfig();

        public static string NiestandardowaNazwaZakladki(string address) => SettingsManager.GetValue<string>(Locations.NiestandardoweNazwyZakladek.GetChild(address), null);
        public static bool CzyZakladkaJestUkrytaGlobalnie(string address) => SettingsManager.GetValue(Locations.UkryteZakladki.GetChild(address), false);

        /// <summary>
        /// Whether the module is used; a module is used unless set otherwise.
        /// </summary>
        public static bool CzyUzywanyModul(eModules module) => General("Modul_" + module, true);

        public static bool CzyWlaczonaCzasozliczarka() => General(nameof(CzyWlaczonaCzasozliczarka), false);
        public static bool CzyPokazywacWiadomoscDniaPrzyStarcie() => General(nameof(CzyPokazywacWiadomoscDniaPrzyStarcie), true);
        public static bool CzytnikWiekszaCzcionnka => General(nameof(CzytnikWiekszaCzcionnka), false);
        public static bool CzytnikWirtualnaKlawiatura => General(nameof(CzytnikWirtualnaKlawiatura), false);
        public static bool SynchUsersApiLoginsWithAllarenService => General(nameof(SynchUsersApiLoginsWithAllarenService), false);

        /// <summary>
        /// Window and desktop settings are stored under the startup profile
        /// (<see cref="GetStartupUserCustomId"/>) instead of the user.
        /// </summary>
        public static bool ZapisUstawienPodUzytykownikaStartowego() => General(nameof(ZapisUstawienPodUzytykownikaStartowego), false);

        /// <summary>
        /// The owner id of the startup profile's settings: the profile, with this machine's name
        /// in front when perMachine.
        /// </summary>
        public static string GetStartupUserCustomId(bool perMachine = true) =>
            perMachine ? Environment.MachineName + "/" + ApplicationInfo.Folders.UserProfileFolderName : ApplicationInfo.Folders.UserProfileFolderName;

        private static T General<T>(string name, T defaultValue) =>
            SettingsManager.GetValue(new SettingLocation(string.Empty, GeneralContext, name, SettingOwnerType.Global, null), defaultValue);

        internal static void OnGeneralSettingsChanged() => GeneralSettingsChanged?.Invoke();
    }

    public class AllarenGlobalConfig
    {
        /// <summary>
        /// The general setting's value, null when it is not set.
        /// </summary>
        public object this[string name] => SettingsManager.GetValue<object>(new SettingLocation(string.Empty, AllarenSettings.GeneralContext, name, SettingOwnerType.Global, null));
    }
}
