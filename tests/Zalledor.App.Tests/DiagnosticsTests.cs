/*
 * Runs the Diagnostics commands of the started app while their group stays hidden. Each test sets
 * up its own data, user, trigger or folder and undoes it in finally blocks, because the app is
 * shared with the rest of the "App" collection. UI objects are reached through Find and through
 * Invoke on the app's thread, and private nested types and properties through reflection. Several
 * checks wait with WaitFor because the windows update asynchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalledor.App.Commands;
using Zalledor.App.Commands.Diagnostics;
using Zalledor.App.Commands.Menu.Help;
using Zalledor.App.Commands.Menu.Settings.Tools;
using Zalledor.Data.DB;
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DT;
using Zalledor.UI.Diagnostics;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Diagnostics group through the started app: service mode (Help) takes no code this build
    /// can sign, so the group stays hidden; its commands, run as the ribbon runs them, still do
    /// their jobs.
    /// </summary>
    [Collection("App")]
    public class DiagnosticsTests
    {
        private readonly StartedApp m_app;

        public DiagnosticsTests(StartedApp app) => m_app = app;

        /// <summary>
        /// Reads a public property by name through reflection; if no such property exists,
        /// GetProperty returns null and the call throws.
        /// </summary>
        private static object Get(object o, string name) => o.GetType().GetProperty(name).GetValue(o);

        [Fact]
        public void ServiceModeRefusesAnUnsignedCode_HidingTheGroup_WhoseCommandsCheckTheDatabaseAndOpenTheirViews()
        {
            var box = m_app.Open(m_app.Command<ActivateServiceModeCommand>().Execute);
            // The code "1234" is not signed, so confirming it with OK leaves service mode off.
            m_app.Invoke(() => box.Find<TextBox>().Text = "1234");
            box.Close(DialogResult.OK);
            // Waits until only the main form is open before reading the mode.
            StartedApp.WaitFor(() => m_app.Invoke(() => Application.OpenForms.Count) == 1, "the code box to close");
            Assert.False(AllarenAppContext.ServiceMode);
            var group = m_app.Commands.Where(x => x.GroupId == AllarenAppCommandGroupIds.Diagnostyka).ToList();
            // The group holds 20 commands, and all of them stay hidden while service mode is off.
            Assert.Equal(20, group.Count);
            Assert.All(group, x => Assert.False(x.Status.IsVisible, x.GetType().Name));

            // Integrity: a key value held twice is listed with the DELETE that fixes it.
            DbManager.ExecuteNonQuery("ALTER TABLE tb_powiat DROP CONSTRAINT tb_powiat_pkey");
            // With the primary key dropped, pw_id 9001 can be inserted twice, giving the integrity
            // check a duplicate to report.
            DbManager.ExecuteNonQuery("INSERT INTO tb_powiat (pw_id, pw_nazwa) VALUES ({0}, 'a'), ({0}, 'b')", 9001);
            try
            {
                m_app.Run(m_app.Command<CheckDatabaseIntegrityCommand>().Execute);
                // The command shows its result in a panel that is the first of the main form's
                // controls.
                var panel = m_app.Invoke(() => (Panel)m_app.MainForm.Controls[0]);
                // The problems found are the grid's Source.List, read through reflection.
                var rows = ((IEnumerable)Get(Get(panel.Controls[0], "Source"), "List")).Cast<object>().ToList();
                // Single asserts that this duplicate is the only problem found.
                var row = Assert.Single(rows);
                Assert.Equal("tb_powiat", Get(row, "TableName"));
                Assert.Equal("9001", Get(row, "ErrorDetails"));
                // Running the row's Fix SQL leaves no row with pw_id 9001, which the count checks.
                DbManager.ExecuteNonQuery((string)Get(row, "Fix"));
                Assert.Equal(0, DbManager.ExecuteScalar<int>("SELECT count(*) FROM tb_powiat WHERE pw_id = {0}", 9001));
                // Hidden so that it stops covering the main form.
                m_app.Invoke(() => panel.Visible = false);
            }
            finally
            {
                // Deletes the rows whether or not the fix ran, and does so before restoring the
                // key, which cannot be added while duplicates remain.
                DbManager.ExecuteNonQuery("DELETE FROM tb_powiat WHERE pw_id = {0}", 9001);
                DbManager.ExecuteNonQuery("ALTER TABLE tb_powiat ADD PRIMARY KEY (pw_id)");
            }

            // The permission check switch flips the context's skipping, and back.
            var permissions = m_app.Command<TurnOnOffPermissionCheckCommand>();
            // Each Execute flips SkipPermissions, so the second call turns it off again.
            m_app.Run(permissions.Execute);
            Assert.True(m_app.Invoke(() => Zalledor.Data.LogicalContext.CTX.SkipPermissions));
            m_app.Run(permissions.Execute);
            Assert.False(m_app.Invoke(() => Zalledor.Data.LogicalContext.CTX.SkipPermissions));

            // Viewers: the palette opens; the old core's logs analyzer is not here.
            var palette = m_app.Open(m_app.Command<ShowColorsPaletteCommand>().Execute);
            Assert.Equal("Color Palette", palette.Title);
            palette.Close();
            Assert.Contains("The dialog \"LogsAnalyzerD\" is not available.", m_app.Message(m_app.Command<LogsAnalyzeFunctionsCommand>().Execute));
        }

        [Fact]
        public void CSharpConsole_OpensAtOnceOnTheMainWindowsMembers_ReadingAMembersOwnWhenItsNodeExpands()
        {
            // A member's own members are read when its node expands (read all at once, the main
            // window's graph held the app's thread for good).
            var console = m_app.Open(m_app.Command<ShowObjectBrowserCommand>().Execute, 20);
            try
            {
                var tree = console.Find<DevExpress.XtraTreeList.TreeList>();
                var rows = m_app.Invoke(() => tree.Controls.OfType<DataGridView>().Single());
                // Names reads the first cell of each row of the grid inside the tree, in row
                // order, so an index into it is also a node index.
                List<string> Names() => m_app.Invoke(() => Enumerable.Range(0, rows.RowCount).Select(i => Convert.ToString(rows.Rows[i].Cells[0].FormattedValue)).ToList());
                var index = Names().IndexOf("CommandProvider");
                var node = m_app.Invoke(() => tree.Nodes[index]);
                // Expanding the node on the app's thread is what loads its members, m_commands
                // among them.
                m_app.Run(() => node.Expanded = true);
                Assert.Contains("m_commands", Names());
            }
            finally
            {
                // Closed in finally so that a failed assertion does not leave the console open
                // over later tests.
                console.Close();
            }
        }

        [Fact]
        public void DTFieldChangedLogger_LogsAFieldChangedOfARecord_AsANumberedLine()
        {
            // RETURNING gives the new client's id, which is used both to load its record and to
            // match the log line.
            var klient = DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_nazwa, k_miejscowosc) VALUES ('Zllogger', 'Przed') RETURNING k_idklienta");
            var window = m_app.Open(m_app.Command<DTFieldChangedLoggerCommand>().Execute);
            // The trigger: a row of the list its grid shows (the list's Add is #82's menu), taken by RefreshTriggers.
            var settings = (IList)m_app.Invoke(() => ((FenraNix.UI.Controls.Lists.DataSourceAdapter)window.Find<DevExpress.XtraGrid.GridControl>().DataSource).DataSource);
            // The settings item type is private and nested, so it is created through reflection
            // and added to the grid's data source list.
            var trigger = Activator.CreateInstance(typeof(DTFieldChangedLoggerCommand).GetNestedType("DTFieldChangedLoggerSettingsItem", BindingFlags.NonPublic));
            trigger.GetType().GetProperty("FieldName").SetValue(trigger, "k_miejscowosc");
            // Refresh clicks the RefreshTriggers toolbar button, which makes the logger pick up
            // the list's current triggers.
            void Refresh() => m_app.Invoke(() => StartedApp.All(window.Form).OfType<ToolStrip>().SelectMany(x => x.Items.Cast<ToolStripItem>()).Single(x => x.Text == "RefreshTriggers").PerformClick());
            try
            {
                settings.Add(trigger);
                Refresh();
                // Changing the field through the DT record on the app's thread fires the trigger.
                m_app.Run(() => ((DTKlient)DTManager.Default.GetDT<IKlient>(klient)).Record.AdresMiejscowosc = "Po");
                var log = window.Find<LogsControl>();
                // Lines arrive asynchronously, so the test waits for the new value's line before
                // reading all lines.
                StartedApp.WaitFor(() => m_app.Invoke(() => log.Text).Contains("# New Value: 'Po'"), "the change's line");
                var lines = m_app.Invoke(() => log.Lines);
                // The first entry is numbered 1 and gives the trigger, data type, record id and
                // field name; the next line gives the old value.
                Assert.Matches("^1: Trigger: [0-9]+, Data Type: .*, ID: " + klient + ", Field Name: 'k_miejscowosc'$", lines[0]);
                Assert.Equal("# Old Value: 'Przed'", lines[1]);
            }
            finally
            {
                // Removing the trigger and refreshing again stops the logger from watching
                // k_miejscowosc.
                settings.Remove(trigger);
                Refresh();
                window.Close();
            }
        }

        [Fact]
        public void PermissionsCheckTurnedOff_GrantsAUserTheRightsHeLacks()
        {
            // A new user who lacks the right the API tester needs is signed in.
            DbManager.ExecuteNonQuery("INSERT INTO tb_pracownicy (p_login, p_imie, p_czyaktywny, p_uprawnieniapriv, p_firma) VALUES ('marta', 'Marta', true, 1, 1)");
            DbManager.ExecuteNonQuery("INSERT INTO tm_hasla (tm_login, tm_haslo, tm_encmethod, tm_centrala) VALUES ('marta', md5('tajne'), 1, 1)");
            AccountTests.SignIn(m_app, "marta", "tajne");
            var permissions = m_app.Command<TurnOnOffPermissionCheckCommand>();
            try
            {
                // The API tester needs the additional services right, which Marta has not.
                var tester = m_app.Command<ShowApiTesterCommand>();
                Assert.False(m_app.Invoke(() => tester.Status.IsVisible));
                m_app.Run(permissions.Execute);
                Assert.True(m_app.Invoke(() => tester.Status.IsVisible));
                m_app.Run(permissions.Execute);
                Assert.False(m_app.Invoke(() => tester.Status.IsVisible));
            }
            finally
            {
                // Toggles back only if skipping is still on, so an assertion that fails midway
                // does not leave permissions skipped for later tests.
                if (m_app.Invoke(() => Zalledor.Data.LogicalContext.CTX.SkipPermissions))
                    m_app.Run(permissions.Execute);
                AccountTests.SignIn(m_app, "admin", "admin");
            }
        }

        [Fact]
        public void LogDatabaseTransactionsToFile_WritesEachTransactionsSqlToItsOwnFile()
        {
            // A new folder for each run keeps older .sql files out of the count.
            var directory = Path.Combine(Path.GetTempPath(), "sqllogs_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            var window = m_app.Open(m_app.Command<LogDatabaseTransactionsToFileCommand>().Execute);
            // The window's Directory and Start/Stop go through the command's static logger.
            var logger = typeof(LogDatabaseTransactionsToFileCommand).GetNestedType("FileLoger", BindingFlags.NonPublic);
            // The logger's properties are static, so SetValue gets null as its target; the call
            // runs on the app's thread.
            void Set(string name, object value) => m_app.Invoke(() => logger.GetProperty(name).SetValue(null, value));
            try
            {
                // Directory is set before logging is enabled, so the first transaction's file goes
                // there.
                Set("Directory", directory);
                Set("Enabled", true);
                using (var link = DbManager.CreateLink())
                using (var transaction = link.Begin())
                {
                    // The parameter is written into the logged SQL text, which the file shows
                    // below as 'SELECT 41::int + 1'.
                    Assert.Equal(42, link.ExecuteScalar<int>("SELECT {0}::int + 1", 41));
                    transaction.Commit();
                }
                // Fake: a transaction whose second query fails; its error is shown.
                var error = m_app.Open(() => ((DevExpress.XtraEditors.SimpleButton)window.Find<Control>(x => x.Text == "Fake")).PerformClick());
                // The error dialog is closed first; its texts are checked afterwards for the
                // failed query.
                error.Close();
                Assert.Contains(error.Texts, x => x.Contains("does not exist"));
            }
            finally
            {
                // Logging is switched off so that later tests' transactions are not written.
                Set("Enabled", false);
                window.Close();
            }

            // Setting Directory also stored it as the LogDirectory setting.
            Assert.Contains(directory, DbManager.ExecuteScalar<string>("SELECT value FROM settings WHERE name = {0}", "LogDirectory"));
            // Sorted by file name, with files[0] expected to be the committed transaction and
            // files[1] the failing one.
            var files = Directory.GetFiles(directory, "*.sql").OrderBy(x => x).Select(File.ReadAllLines).ToList();
            Directory.Delete(directory, true);
            Assert.Equal(2, files.Count);
            var lines = files[0];
            // A committed file reads BEGIN and ';', then the query, then a comment with the idle
            // time and row count, then the outcome.
            Assert.Equal(new[] { "BEGIN", ";" }, lines.Take(2));
            Assert.Equal("SELECT 41::int + 1", lines[2]);
            Assert.StartsWith("; -- Idle: ", lines[3]);
            Assert.Contains(", Rows: 1", lines[3]);
            Assert.Equal("Committed;", lines[4]);
            Assert.Contains("/* # EXCEPTION:", files[1]);
            // The last non-empty line of the failing transaction's file records its rollback.
            Assert.Equal("RolledBack", files[1].Last(x => x.Length > 0));
        }
    }
}
