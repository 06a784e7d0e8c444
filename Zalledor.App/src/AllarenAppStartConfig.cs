/*
 * Holds start-up settings: launcher identity, database connection, user credentials and mode
 * flags. StartCommand is not stored separately; it is translated to and from the StartCommandName
 * text. LoadOnlyLogicAssemblies is forced on by the Bot command. GetAdditionalParametersString
 * turns some of the flags back into command-line switches.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace Zalledor.App
{
    public class AllarenAppStartConfig
    {
        private Boolean _loadOnlyLogicAssemblies;

        public String LauncherName { get; set; }
        public String LauncherVersion { get; set; }
        public String LauncherPid { get; set; }
        public String ConfigFileName { get; set; }

        public String StartCommandName { get; set; }
        public String AllarenProfile { get; set; }

        public String DbAddress { get; set; }
        public Int32 DbPort { get; set; }
        public String DbName { get; set; }
        public String DbUser { get; set; }
        public String DbUserPass { get; set; }
        public Boolean DbUserPassEnc { get; set; }

        public String AllarenUserLogin { get; set; }
        public String AllarenUserPass { get; set; }
        public Boolean AllarenUserPassEnc { get; set; }

        /// <summary>
        /// Still emitted as -Logs by GetAdditionalParametersString, even though it is hidden from
        /// the editor.
        /// </summary>
        [Obsolete("Teraz logi z bazy danych są zawsze zapisywane."), EditorBrowsable(EditorBrowsableState.Never)]
        public Boolean Logs { get; set; }
        public Boolean SafeMode { get; set; }
        public Boolean IgnorePatchCheck { get; set; }
        public Boolean NoLogs { get; set; }
        public Boolean DebugMode { get; set; }
        public Boolean TestingMode { get; set; }

        [Obsolete("Teraz first exceptions są zawsze zapisywane."), EditorBrowsable(EditorBrowsableState.Never)]
        public Boolean FirstChanceExceptionHandler { get; set; }
        public Boolean AppCheck { get; set; }
        public Boolean LoadOnly { get; set; }
        public Boolean ConsoleMode { get; set; }

        public Boolean LoadOnlyLogicAssemblies
        {
            // Reads true for the Bot command even if false was assigned. The stored value is kept
            // and applies again if the command changes.
            get => _loadOnlyLogicAssemblies || StartCommand == AllarenStartCommand.Bot;
            set => _loadOnlyLogicAssemblies = value;
        }
        public String CustomAssemblyDirectory { get; set; }

        public Boolean IsWindowsServiceMode { get; set; }

        /// <summary>
        /// Exact, case-sensitive comparison of the launcher name.
        /// </summary>
        public Boolean LauncherIsAllarenStarter => LauncherName == "allaren_launcher";

        public AllarenStartCommand StartCommand
        {
            get
            {
                // Unrecognised names, including null, map to Unknown.
                switch (StartCommandName)
                {
                    case "start": return AllarenStartCommand.Standard;
                    case "reader": return AllarenStartCommand.ReadAdoFilesData;
                    case "bot": return AllarenStartCommand.Bot;
                    // Both "upgrade" and "update" map to UpgradeDb, but the setter writes
                    // "update". A name read as "upgrade" and assigned back through StartCommand
                    // therefore becomes "update".
                    case "upgrade": return AllarenStartCommand.UpgradeDb;
                    case "update": return AllarenStartCommand.UpgradeDb;
                    case "create_db": return AllarenStartCommand.CreateDb;
                    case "create_db_mobile": return AllarenStartCommand.CreateEmptyDb;
                    case "version": return AllarenStartCommand.CreateVersionFile;
                    case "rcp": return AllarenStartCommand.Rcp;
                    default: return AllarenStartCommand.Unknown;
                }
            }
            set
            {
                switch (value)
                {
                    case AllarenStartCommand.Standard: StartCommandName = "start"; break;
                    case AllarenStartCommand.ReadAdoFilesData: StartCommandName = "reader"; break;
                    case AllarenStartCommand.Bot: StartCommandName = "bot"; break;
                    case AllarenStartCommand.UpgradeDb: StartCommandName = "update"; break;
                    case AllarenStartCommand.CreateDb: StartCommandName = "create_db"; break;
                    case AllarenStartCommand.CreateEmptyDb: StartCommandName = "create_db_mobile"; break;
                    case AllarenStartCommand.CreateVersionFile: StartCommandName = "version"; break;
                    case AllarenStartCommand.Rcp: StartCommandName = "rcp"; break;
                    // Unknown and any other unlisted value clear the name, which then reads back
                    // as Unknown.
                    default: StartCommandName = null; break;
                }
            }
        }

        public AllarenAppStartConfig()
        {
            // Port used when the start data does not set one.
            DbPort = 5432;
        }

        /// <summary>
        /// Each set flag adds a space-prefixed switch in a fixed order. No flags yield an empty
        /// string, and SafeMode plus NoLogs yield " -SafeMode -NoLogs". FirstChanceExceptionHandler
        /// is written as -FirstExceptions, not under its property name.
        /// </summary>
        public String GetAdditionalParametersString()
        {
            var sb = new StringBuilder();

            if (SafeMode)
                sb.Append(" -SafeMode");

            if (IgnorePatchCheck)
                sb.Append(" -IgnorePatchCheck");

            if (NoLogs)
                sb.Append(" -NoLogs");

            if (Logs)
                sb.Append(" -Logs");

            if (FirstChanceExceptionHandler)
                sb.Append(" -FirstExceptions");

            return sb.ToString();
        }
    }
}
