/*
 * Writes every SQL statement run inside a database transaction to a .sql file per transaction in a
 * chosen directory. Execute opens the LogSettings dialog, whose Start and Stop switch
 * FileLoger.Enabled; enabling subscribes DbManager_Query to DbManager.Query, and disabling removes
 * it. The first logged statement of a transaction creates its file, writes BEGIN and hooks the
 * transaction's close event. Each later statement appends its SQL with timing figures, and the
 * close handler appends the close reason and drops the transaction. One lock guards the map of
 * open transactions across both handlers.
 */
using Zalledor.App.Attributes;
using Zalledor.Data.DB;
using Zalledor.UI;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using FenraNix.ComponentModel;
using FenraNix.DB;
using FenraNix.DB.Postgres;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Toolbar)]
    internal class LogDatabaseTransactionsToFileCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;

        public override string Caption => Resources.Names.LogDatabaseTransactionsToFileCommand_Caption_Logi_Sql_do_pliku;

        public override object Image => AllarenIcons.FileMultidoc;

        public override float Order => 5;

        public override IUICommandStatus Status => GetStatusForAllarenService();

        public override void Execute()
        {
            var logSettings = new LogSettings();
            var window = AllarenUIManager.CreateDynamicWindow(logSettings);
            window.ShowDialog();
        }

        [UIWindow(UIWindowType.Dialog)]
        [UIWindowLayout(MinWidth = 400, MinHeight = 120)]
        [UIController]
        private class LogSettings : FenraNix.UI.Components.TreeRelationModelBase
        {
            protected override int Version => 0;

            [UILayout, UIString]
            public string Directory
            {
                // Reads and writes go straight to FileLoger, so the directory is kept in
                // application settings.
                get => FileLoger.Directory;
                set => FileLoger.Directory = value;
            }

            [UICommand(UICommandSection.Toolbar)]
            public void Start()
            {
                FileLoger.Enabled = true;
                // An empty property name raises change notification for all properties, which lets
                // the UI re-evaluate CanStart and CanStop.
                CallPropertyChanged("");
            }
            /// <summary>
            /// Uses the Enabled getter, so while the directory is missing Start stays available
            /// even after it is pressed. Pressing it again does not subscribe twice, because the
            /// setter compares against the raw flag.
            /// </summary>
            public bool CanStart() => !FileLoger.Enabled;

            [UICommand(UICommandSection.Toolbar)]
            public void Stop()
            {
                FileLoger.Enabled = false;
                CallPropertyChanged("");
            }
            public bool CanStop() => FileLoger.Enabled;

            [UICommand]
            public void Fake()
            {
                // Runs two statements in one transaction and commits. If either statement throws,
                // Commit is skipped and the using block disposes the transaction.
                using (var db = DbManager.CreateLink())
                using (var t = db.Begin())
                {
                    db.Execute("Select 1");
                    db.Execute("Select a");
                    t.Commit();
                }
            }

            public override string ToString() => Resources.Names.LogDatabaseTransactionsToFileCommand_Caption_Logi_Sql_do_pliku;
        }

        static class FileLoger
        {
            private static bool _enabled;
            private static string _directory;

            public static string Directory
            {
                // Loads the directory from settings on first read. A missing setting is cached as
                // an empty string, so the settings store is read at most once.
                get => (_directory ?? (_directory = Settings.SettingsManager.GetValue<string>(typeof(LogDatabaseTransactionsToFileCommand), "LogDirectory", Settings.SettingOwnerType.ZalledorAPP, null))) ?? (_directory = string.Empty);
                set
                {
                    if (_directory != value)
                    {
                        _directory = value;
                        // Settings are written only when the value actually changes.
                        Settings.SettingsManager.SetValue(typeof(LogDatabaseTransactionsToFileCommand), "LogDirectory", value, Settings.SettingOwnerType.ZalledorAPP);
                    }
                }
            }

            public static bool Enabled
            {
                // Stays false while the directory is blank or does not exist, even after Start.
                // Logging then pauses without unsubscribing and resumes once the directory exists.
                get => _enabled && !string.IsNullOrWhiteSpace(Directory) && System.IO.Directory.Exists(Directory);
                set
                {
                    // Compared against the field, not the getter, so the handler is attached at
                    // most once and removed only if it was attached.
                    if (_enabled != value)
                    {
                        if (_enabled)
                            DbManager.Query -= DbManager_Query;

                        _enabled = value;

                        if (_enabled)
                            DbManager.Query += DbManager_Query;
                    }
                }
            }


            /// <summary>
            /// Maps each open transaction to its file path, an idle stopwatch restarted after every
            /// logged statement, and a duration stopwatch running since the first logged statement.
            /// </summary>
            private static readonly System.Collections.Generic.Dictionary<DbLinkTransactionContext, (string file, Stopwatch idle, Stopwatch duration)> s_files = new System.Collections.Generic.Dictionary<DbLinkTransactionContext, (string, Stopwatch, Stopwatch)>();
            private static void DbManager_Query(object sender, DbLinkQueryExecutedEventArgs e)
            {
                // Statements on the cursor provider and statements outside a transaction are not
                // logged.
                if (!Enabled) return;
                if (!(sender is PgSqlLinkContext pgConnection)) return;
                if (pgConnection.Provider == DbManager.LinkProviderForCursors) return;
                if (!(pgConnection.TransactionContext is DbLinkTransactionContext t)) return;

                // The lock serializes this handler and the close handler, so map updates and file
                // appends do not interleave.
                lock (s_files)
                {
                    var sb = new StringBuilder();

                    // Create file
                    var (fileName, idle, duration) = s_files.TryGetValueDefault(t);
                    if (fileName == null)
                    {
                        t.TransactionClosed += Transaction_TransactionClose;

                        var date = DateTime.Now;
                        var instanceName = ApplicationInfo.Folders.UserProfileFolderName;
                        // The name joins the profile folder name, the local time to the
                        // millisecond and the connection's process id, or 0 when none is known.
                        var name = $"{instanceName}  {date:yyyy-MM-dd HH_mm_ss_fff}  {pgConnection.ProcessId ?? 0}.sql";
                        fileName = Path.Combine(Directory, name);
                        (fileName, idle, duration) = (fileName, new Stopwatch(), new Stopwatch());
                        idle.Start();
                        duration.Start();
                        s_files[t] = (fileName, idle, duration);

                        sb.Append("BEGIN" + Environment.NewLine + ";" + Environment.NewLine);
                    }

                    // Render message
                    var idleDuration = idle.Elapsed;
                    // Idle time is the gap before this statement: with 120 ms on the idle
                    // stopwatch and a 100 ms statement, it logs 20 ms. For the first statement the
                    // stopwatch has just started, so the result is negative and is clamped to
                    // zero.
                    idleDuration -= e.Duration;
                    if (idleDuration < TimeSpan.Zero) idleDuration = TimeSpan.Zero;
                    var sinceTransactionBeginning = duration.Elapsed;
                    var query = e.Query as Query ?? pgConnection.Provider.QueryResolver.GetQuery(e.Query);
                    sb.Append(query.GetUnsafeEscapeString(pgConnection.Provider.QueryResolver).Trim());
                    sb.Append(Environment.NewLine + ";");
                    sb.Append($" -- Idle: {idleDuration.TotalMilliseconds:0.00} ms");
                    sb.Append($", Duration: {e.Duration.TotalMilliseconds:0.00} ms");
                    sb.Append($", From Beginning: {sinceTransactionBeginning.TotalMilliseconds:0.00} ms");
                    if (e.RowCount.HasValue)
                        sb.Append($", Rows: {e.RowCount.Value}");
                    sb.Append(Environment.NewLine);

                    if (e.Exception != null)
                    {
                        // The exception text is wrapped in a block comment, so the file still
                        // parses as SQL.
                        sb.Append("/* # EXCEPTION:" + Environment.NewLine);
                        sb.Append(e.Exception.ToFullMessageString(true, true));
                        sb.Append("*/" + Environment.NewLine);
                        sb.AppendLine();
                    }

                    File.AppendAllText(fileName, sb.ToString());
                    // Restarting here makes the next statement's idle figure count from the end of
                    // this one.
                    idle.Restart();
                    s_files[t] = (fileName, idle, duration);
                }
            }
            private static void Transaction_TransactionClose(object sender, DbLinkTransactionCloseEventArgs e)
            {
                if (!(sender is DbLinkTransactionContext t)) return;

                lock (s_files)
                {
                    var (fileName, idle, duration) = s_files.TryGetValueDefault(t);
                    // Transactions that never logged a statement have no entry and write nothing.
                    if (fileName == null) return;

                    s_files.Remove(t);
                    var sb = new StringBuilder();
                    // The close reason is written as the closing statement, followed by a
                    // semicolon unless the transaction was rolled back.
                    sb.Append(e.CloseReason + (e.CloseReason == DbLinkTransactionCloseReason.RolledBack ? "" : ";") + Environment.NewLine);
                    if (e.Exception != null)
                        sb.Append(e.Exception.ToFullMessageString(true, true));
                    File.AppendAllText(fileName, sb.ToString());
                }
            }
        }
    }
}
