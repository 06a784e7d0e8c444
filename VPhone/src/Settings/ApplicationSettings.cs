/*
 * Loads the persisted application settings once from "app.config" in the configuration folder and
 * exposes each section as a static property. The static constructor reads every key from the
 * shared context. When a key is missing or holds another type, it falls back to a new default
 * object. It then writes the object back under the same key, so the context and the properties
 * refer to the same instances. Changes made through the properties are then what SaveSettings
 * writes out. Key strings such as "ClienPersonTable" must stay as written, or values stored under
 * the old key are no longer read.
 */
using VPhone.Framework.Settings;

namespace VPhone.Settings
{
    public static class ApplicationSettings
    {
        static SettingsContext s_context;
        public static LocalSettingsContextProvider Manager { get; }
        public static WindowSettings WindowSettings { get; }
        public static PhoneSettings PhoneSettings { get; }
        public static SpeakerSettings SpeakerSettings { get; }
        public static MicrophoneSettings MicrophoneSettings { get; }
        public static ChatSettings ChatSettings { get; }

        public static TableSettings ClientTableSettings { get; }
        public static TableSettings ClientPersonTableSettings { get; }
        public static TableSettings EmployeeTableSettings { get; }
        public static TableSettings HistoryTableSettings { get; }

        static ApplicationSettings()
        {
            Manager = new LocalSettingsContextProvider(ApplicationInfo.ConfigFolder);
            s_context = Manager.CreateContext("app.config");
            // The `as` cast turns a missing key or a value of the wrong type into null, so `??`
            // supplies defaults; storing the result back makes the default part of the next save.
            s_context["Window"] = WindowSettings = s_context["Window"] as WindowSettings ?? new WindowSettings();
            s_context["Phone"] = PhoneSettings = s_context["Phone"] as PhoneSettings ?? new PhoneSettings();
            s_context["Speaker"] = SpeakerSettings = s_context["Speaker"] as SpeakerSettings ?? new SpeakerSettings();
            s_context["Microphone"] = MicrophoneSettings = s_context["Microphone"] as MicrophoneSettings ?? new MicrophoneSettings();
            s_context["Chat"] = ChatSettings = s_context["Chat"] as ChatSettings ?? new ChatSettings();
            s_context["ClientTable"] = ClientTableSettings = s_context["ClientTable"] as TableSettings ?? new TableSettings();
            s_context["ClienPersonTable"] = ClientPersonTableSettings = s_context["ClienPersonTable"] as TableSettings ?? new TableSettings();
            s_context["EmployeeTable"] = EmployeeTableSettings = s_context["EmployeeTable"] as TableSettings ?? new TableSettings();
            s_context["HistoryTable"] = HistoryTableSettings = s_context["HistoryTable"] as TableSettings ?? new TableSettings();
        }

        /// <summary>
        /// Persists the whole context, including every section object changed in memory since
        /// startup.
        /// </summary>
        public static void SaveSettings()
        {
            s_context.Save();
        }
    }
}
