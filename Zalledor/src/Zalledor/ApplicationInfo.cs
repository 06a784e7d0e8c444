/*
 * Describes the running program. The version string is built from the build date, with the patch
 * number added when it is not zero. The start code records the run's modes once through
 * Initializer; each setter there only stores a value or turns a flag on. Folders builds every
 * per-user path from the roaming application-data folder plus ProductName. The session path is
 * fixed on its first read, so every later read in the process returns the same folder.
 */
using System;
using System.IO;
using System.Threading;

namespace Zalledor
{
    /// <summary>
    /// What the running program is: its product, version, start modes, folders and licence. The
    /// start code sets the modes once through <see cref="Initializer"/>.
    /// </summary>
    public static class ApplicationInfo
    {
        /// <summary>
        /// The registry root key and the ApplicationData folder are both built from this, so
        /// changing it moves both.
        /// </summary>
        public static string ProductName => "Allaren";

        /// <summary>
        /// The build date is the version; a database created by this build carries the same one.
        /// </summary>
        public static DateTime AllarenBuildVersion { get; } = new DateTime(2024, 1, 1);
        /// <summary>
        /// A patch of 0 leaves the patch part out of AllarenBuildVersionWithPatchString; a patch of
        /// 2 would add ".2".
        /// </summary>
        public static int AllarenPatchVersion => 0;
        /// <summary>
        /// The build date is written as four-digit year, month and day, separated by dots.
        /// </summary>
        public static string AllarenBuildVersionString => AllarenBuildVersion.ToString("yyyy.MM.dd");
        public static string AllarenBuildVersionWithPatchString => AllarenPatchVersion == 0 ? AllarenBuildVersionString : AllarenBuildVersionString + "." + AllarenPatchVersion;

        /// <summary>
        /// The oldest launcher (Allaren Starter) this build runs under.
        /// </summary>
        public static Version GetAllarenStarterMinimalVersion() => new Version(1, 0);

        /// <summary>
        /// This is only the path text under the current user's hive; nothing here opens the key.
        /// </summary>
        public static string ApplicationRegistryRootKey => @"HKEY_CURRENT_USER\Software\" + ProductName;

        /// <summary>
        /// Null until the start code sets it.
        /// </summary>
        public static Thread MainThread { get; set; }
        public static SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// Set to true through Initializer.SetAppLoaded; nothing shown here sets it back to false.
        /// </summary>
        public static bool AppLoaded { get; private set; }
        public static AllarenAppMode AllarenAppMode { get; private set; } = AllarenAppMode.Normal;
        /// <summary>
        /// No Initializer method sets the type, so it stays WinForms unless this class changes.
        /// </summary>
        public static AllarenAppType AllarenAppType { get; private set; } = AllarenAppType.WinForms;
        /// <summary>
        /// Null or empty means no profile; UserProfileFolderName then gives "default".
        /// </summary>
        public static string ProfileName { get; private set; }
        public static string BotConfigFileName { get; private set; }
        public static bool IsWindowsServiceMode { get; private set; }
        public static bool SafeMode { get; private set; }
        public static bool TestingMode { get; private set; }
        public static bool StartedWithOtherAllarenVersion { get; private set; }
        /// <summary>
        /// AllarenLogger.Log reads this on every call.
        /// </summary>
        public static bool NoLogs { get; private set; }

        /// <summary>
        /// The general settings by name.
        /// </summary>
        public static Settings.AllarenGlobalConfig GlobalConfig => Settings.AllarenSettings.GlobalConfig;

        /// <summary>
        /// One licence object for the whole process, created with the class.
        /// </summary>
        public static Zalledor.License.AllarenLicenseInfo License { get; } = new Zalledor.License.AllarenLicenseInfo();

        /// <summary>
        /// Each setter either stores a value or turns a flag on; none turns a flag off again.
        /// </summary>
        public static class Initializer
        {
            public static void SetAppLoaded() => AppLoaded = true;
            public static void SetAppMode(AllarenAppMode mode) => AllarenAppMode = mode;
            public static void SetProfileName(string profileName) => ProfileName = profileName;
            public static void SetBotConfigFileName(string fileName) => BotConfigFileName = fileName;
            public static void SetWindowsServiceMode() => IsWindowsServiceMode = true;
            public static void SetSafeMode() => SafeMode = true;
            public static void SetTestingMode() => TestingMode = true;
            public static void SetStartedWithOtherAllarenVersion() => StartedWithOtherAllarenVersion = true;
            public static void SetNoLogs() => NoLogs = true;
        }

        public static class Folders
        {
            /// <summary>
            /// Filled on the first read of SessionDirectory with
            /// Sessions\&lt;yyyyMMdd_HHmmss&gt;_&lt;process id&gt; under ApplicationData. Later
            /// reads return it unchanged, and the process id keeps apart two runs started in the
            /// same second.
            /// </summary>
            private static string s_sessionDirectory;

            public static string ApplicationStartup => AppDomain.CurrentDomain.BaseDirectory;
            /// <summary>
            /// SpecialFolder.ApplicationData is the user's roaming application-data folder.
            /// </summary>
            public static string ApplicationData => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProductName);

            /// <summary>
            /// The profile's folder name; "default" without a profile.
            /// </summary>
            public static string UserProfileFolderName => string.IsNullOrEmpty(ProfileName) ? "default" : FenraNix.Utils.PathHelper.CorrectFileName(ProfileName);
            /// <summary>
            /// The ProfileName text passes through PathHelper.CorrectFileName before it becomes the
            /// folder name.
            /// </summary>
            public static string UserProfileDirectory => Path.Combine(ApplicationData, UserProfileFolderName);
            public static string LayoutsDirectory => Path.Combine(UserProfileDirectory, "Layouts");

            /// <summary>
            /// This run's own folder, named by its start time and process id.
            /// </summary>
            public static string SessionDirectory => s_sessionDirectory ?? (s_sessionDirectory = Path.Combine(ApplicationData, "Sessions", DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + System.Diagnostics.Process.GetCurrentProcess().Id));
            /// <summary>
            /// The session subfolders are only paths here; they are not created.
            /// </summary>
            public static string SessionBotLogsDirectory => Path.Combine(SessionDirectory, "BotLogs");
            public static string SessionSessionsAllarenLiteDirectory => Path.Combine(SessionDirectory, "AllarenLite");
            public static string SessionSessionsB2BDirectory => Path.Combine(SessionDirectory, "B2B");

            /// <summary>
            /// These are under the program's own folder, not per user.
            /// </summary>
            public static string VLApplicationDirectory => Path.Combine(ApplicationStartup, "AllarenLite");
            public static string B2BApplicationDirectory => Path.Combine(ApplicationStartup, "B2B");
        }
    }

    /// <summary>
    /// Chosen through Initializer.SetAppMode; Normal until then.
    /// </summary>
    public enum AllarenAppMode
    {
        Normal,
        Reader,
        Bot,
        Client,
        DocReader
    }

    /// <summary>
    /// The value ApplicationInfo reports as the application type, WinForms by default.
    /// </summary>
    public enum AllarenAppType
    {
        WinForms,
        Web
    }
}
