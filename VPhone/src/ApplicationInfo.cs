/*
 * Holds process-wide application settings as static state: product names taken from assembly
 * metadata, data, log, config and record paths under the user's roaming application-data folder,
 * and the user and database credentials taken from the command line. The static constructor fills
 * the product names on first use of the class. Initialize must then be called exactly once with
 * the parsed command-line arguments; until it succeeds, the login, password, database and
 * start-view properties stay null or zero. Paths are recomputed on every read and no directory is
 * created here. Recording, common-folder and chat-attachment settings have public setters so other
 * code can fill them after startup.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

using VPhone.Framework;
using VPhone.Framework.Diagnostics;
using VPhone.Framework.Reflection;
using VPhone.Logic.Chat;
using VPhone.Logic.Media;
using VPhone.Logic.Voip;
using VPhone.Views;
using Zalledor.Security.Cryptography;

namespace VPhone
{
    /// <summary>
    /// Zawiera właściwości dostarczające informacji o aplikacji
    /// </summary>
    public static class ApplicationInfo
    {
        #region Fields

        /// <summary>
        /// Określa czy zainijcjowano klasę <see cref="ApplicationInfo"/>
        /// </summary>
        private static bool s_initialized = false;

        private const string ManufacturerFolderName = "ZENDELOR Systemy Informatyczne";
        /// <summary>
        /// Folder name used under ApplicationData by ProgramDataPath and every path derived from
        /// it; the nested Folders class uses ProductCode instead, so the two roots are different
        /// directories.
        /// </summary>
        private const string ProductFolderName = "Allaren Komunikator";

        #endregion

        #region Public Properties

        /// <summary>
        /// Nazwa programu
        /// </summary>
        public static string ProductName { get; } = null;

        /// <summary>
        /// Pełna nazwa programu
        /// </summary>
        public static string ProductFullName { get; } = null;

        /// <summary>
        /// Kod programu
        /// </summary>
        public static string ProductCode { get { return "VPhone"; } }

        /// <summary>
        /// Pełny kod programu
        /// </summary>
        public static string ProductFullCode { get; } = null;

        /// <summary>
        /// Katalog instalacji
        /// </summary>
        public static string ProgramDirectory { get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); } }

        /// <summary>
        /// Plik lub katalog zawierający dane programu
        /// </summary>
        public static string ProgramDataPath
        {
            // Evaluated on every access, so it always reflects the current user's roaming folder;
            // the directory is not created here.
            get
            {
                return Path.Combine(
                   Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                   ProductFolderName);
            }
        }

        /// <summary>
        /// Katalof zawierający wyjątki zarejestrowane przez program
        /// </summary>
        public static string ProgramExceptionDirectory { get { return Path.Combine(ProgramDataPath, "Exceptions"); } }

        /// <summary>
        /// Katalog zawierający rozmowy zarejestrowane przez program
        /// </summary>
        public static string RecordsDirectory
        {
            get
            {
                // The shared folder is preferred, but only when it is set and actually exists at
                // the moment of the read.
                var result = CommonRecordsDirectory?.Trim();

                var exists = false;
                if (!string.IsNullOrWhiteSpace(result))
                {
                    // Any exception from the existence check is swallowed, so an inaccessible path
                    // is treated the same as a missing one.
                    try { exists = Directory.Exists(result); }
                    catch { }
                }

                // Example: CommonRecordsDirectory " \\srv\rec " is trimmed to "\\srv\rec"; if that
                // directory is absent, the result is ProgramDataPath\Records.
                if (!exists)
                    result = Path.Combine(ProgramDataPath, "Records");

                return result;
            }
        }

        /// <summary>
        /// Folder zawierający logi programu
        /// </summary>
        public static string LogsFolder { get { return Path.Combine(ProgramDataPath, "Logs"); } }

        /// <summary>
        /// Folder zawierający konfigurację programu
        /// </summary>
        public static string ConfigFolder { get { return Path.Combine(ProgramDataPath, "Config"); } }

        /// <summary>
        /// Identyfikator połączenia do Allaren
        /// </summary>
        public static string MainContext => Math.Abs(AllarenDataHelper.JoinWithoutNullOrEmpty("", DbHost, DbName, DbUser, AllarenUserLogin).GetHashCode()).ToString();

        /// <summary>
        /// Profil połączenia do Allaren
        /// </summary>
        public static string AllarenProfile { get; private set; } = null;

        /// <summary>
        /// Identyfikator użytkownika
        /// </summary>
        public static int AllarenUserId { get; set; }

        /// <summary>
        /// Login użytkownika
        /// </summary>
        public static string AllarenUserLogin { get; private set; } = null;

        /// <summary>
        /// Hasło użytkownika
        /// </summary>
        public static string AllarenUserPassword { get; private set; } = null;

        /// <summary>
        /// Host z bazą danych
        /// </summary>
        public static string DbHost { get; private set; } = null;

        /// <summary>
        /// Port bazy danych
        /// </summary>
        public static ushort DbPort { get; private set; }

        /// <summary>
        /// Nazwa bazy danych
        /// </summary>
        public static string DbName { get; private set; } = null;

        /// <summary>
        /// Użytkownik dostępu do bazy danych
        /// </summary>
        public static string DbUser { get; private set; } = null;

        /// <summary>
        /// Hasło dostępu do bazy danych
        /// </summary>
        public static string DbPassword { get; private set; } = null;

        /// <summary>
        /// Folder startowy
        /// </summary>
        public static ViewPageType? StartView { get; private set; } = null;

        /// <summary>
        /// Pełna ścieżka do ustawiania wspólnego folderu z nagraniami
        /// </summary>
		public static string CommonRecordsDirectory { get; set; }

        /// <summary>
        /// Jakość nagrań dźwięku w Kb/s
        /// </summary>
        public static int RecordBitRate
        {
            // The stored value is never bounded on write; each read passes it through ValueToRange
            // with 64 and 256, so the default 0 is read through those bounds.
            get { return _recordsBitRate.ValueToRange(64, 256); }
            set { _recordsBitRate = value; }
        }
        private static int _recordsBitRate = 0;

        /// <summary>
        /// Nagryw od razu po rozpoczęciu połączenia
        /// </summary>
		public static bool RecordAutoStart { get; set; }

        /// <summary>
        /// Plain storage for chat attachment options, filled by other code; nothing here reads it.
        /// </summary>
        public static (int? sequenceNumber, string chatAttachmentDomain, string chatAttachmentDirectory, int MaxFileSize) ChatAttachmentsSettings { get; set; }

        public static bool GetChatObjectAutoPublicMessage { get; set; }

        /// <summary>
        /// Wyświetlanie ikony z tacki systemowej
        /// </summary>
        public static bool NotUseTrayMode { get; private set; }

        #endregion

        #region Constructor

        static ApplicationInfo()
        {
            var assembly = new AssemblyInfo(typeof(ApplicationInfo).Assembly);
            ProductName = assembly.Product;
            ProductFullName = string.Format("{0} v. {1}", assembly.Product, assembly.Version);
            ProductFullCode = string.Format("{0} v. {1}", ProductCode, assembly.Version);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Inicjuje nowe wystąpienie klasy <see cref="ApplicationInfo"/>
        /// </summary>
        /// <param name="clc">Informacje z lini poleceń</param>
        public static bool Initialize(CommandLineArgumentCollection clc)
        {
            // A second call is rejected, so the settings are fixed after the first successful
            // call.
            if (s_initialized)
                throw new InvalidOperationException();

            // Each required argument is read and checked in turn, and the first missing or empty
            // one aborts with an ArgumentException that names it; fields assigned before the
            // failure keep their values.
            AllarenProfile = clc.GetFirstOrDefault("vprofile", null);
            if (AllarenProfile == null || string.IsNullOrEmpty(AllarenProfile))
                throw new ArgumentException("Nie przekazano parametru: vprofile");

            AllarenUserLogin = clc.GetFirstOrDefault("vuser", null);
            if (AllarenUserLogin == null || string.IsNullOrEmpty(AllarenUserLogin))
                throw new ArgumentException("Nie przekazano parametru: vuser");

            // Both password arguments arrive encrypted and are decrypted before the emptiness
            // check.
            AllarenUserPassword = CryptographyHelper.Decrypt(clc.GetFirstOrDefault("vpass", null));
            if (AllarenUserPassword == null || string.IsNullOrEmpty(AllarenUserPassword))
                throw new ArgumentException("Nie przekazano parametru: vpass");

            DbHost = clc.GetFirstOrDefault("dbhost", null);
            if (DbHost == null || string.IsNullOrEmpty(DbHost))
                throw new ArgumentException("Nie przekazano parametru: dbhost");

            DbName = clc.GetFirstOrDefault("dbname", null);
            if (DbName == null || string.IsNullOrEmpty(DbName))
                throw new ArgumentException("Nie przekazano parametru: dbname");

            DbUser = clc.GetFirstOrDefault("dbuser", null);
            if (DbUser == null || string.IsNullOrEmpty(DbUser))
                throw new ArgumentException("Nie przekazano parametru: dbuser");

            DbPassword = CryptographyHelper.Decrypt(clc.GetFirstOrDefault("dbpass", null));
            if (DbPassword == null || string.IsNullOrEmpty(DbPassword))
                throw new ArgumentException("Nie przekazano parametru: dbpass");

            // The start view is optional: a missing or unparsable value leaves StartView null
            // instead of failing.
            var startView = clc.GetFirstOrDefault("startview", null);
            if (!string.IsNullOrWhiteSpace(startView) && Enum.TryParse<ViewPageType>(startView, out var startViewPage))
                StartView = startViewPage;

            // Runs after the dbhost check, so DbHost is non-empty here. "db:6000" gives DbHost
            // "db" and DbPort from TryParseDefault on "6000"; "db" alone gives port 5432.
            var dataBaseInfo = DbHost.Split(':');
            DbPort = dataBaseInfo.Length > 1
                   ? AllarenDataHelper.TryParseDefault<ushort>(dataBaseInfo[1])
                   : (ushort)5432;
            DbHost = dataBaseInfo[0];

            // Presence of the "taskbar" argument alone sets the flag; no value is read.
            NotUseTrayMode = clc.Contains("taskbar");

            // Set only after every check has passed, so a call that threw leaves the class
            // uninitialized.
            s_initialized = true;

            // Rechecks login, host, name and user after the host was split; the passwords and
            // profile are not part of this result.
            return
                !string.IsNullOrEmpty(AllarenUserLogin) && !string.IsNullOrEmpty(DbHost) &&
                !string.IsNullOrEmpty(DbName) && !string.IsNullOrEmpty(DbUser);
        }

        #endregion

        #region Public Static Classes

        /// <summary>
        /// Separate data root named after ProductCode rather than ProductFolderName.
        /// </summary>
        public static class Folders
        {
            public static string ApplicationDataDirectory { get; }
            public static string ApplicationClipboardDirectory => Path.Combine(ApplicationDataDirectory, "Clipboard");

            static Folders()
            {
                // Computed once in the static constructor, so ApplicationDataDirectory stays fixed
                // for the life of the process.
                ApplicationDataDirectory =
                    Path.Combine(
                           Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                           ApplicationInfo.ProductCode);
            }
        }

        #endregion
    }
}
