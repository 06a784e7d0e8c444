using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI;
using Microsoft.Win32;
using Xunit;
using Zalledor.App.Commands;
using Zalledor.App.Commands.Menu.Help;
using Zalledor.App.Windows.Internal;
using System.Collections;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Help menu's commands in the started app.
    /// </summary>
    [Collection("App")]
    public class HelpTests
    {
        private readonly StartedApp m_app;

        public HelpTests(StartedApp app) => m_app = app;

        [Fact]
        public void AboutOpenedFromTheRibbon_ClosesByItsBackButtonAndByEscape_AndTheWorkspaceIsBack()
        {
            var form = m_app.MainForm;
            var ribbon = m_app.Invoke(() => form.Controls.OfType<RibbonControl>().First());
            var workspace = m_app.Invoke(() => form.Controls.Cast<Control>().ToList());
            void Open()
            {
                m_app.Run(() => ribbon.Items.Cast<BarItem>().First(x => x.Caption == "O programie").PerformClick());
                StartedApp.WaitFor(() => m_app.Invoke(() => form.Controls.OfType<AboutScreen>().Any()), "the About screen", 20);
            }

            Open();
            var back = m_app.Invoke(() => form.Controls.Cast<Control>().SelectMany(x => x.Controls.OfType<Button>()).Single(x => x.Text == "\u2190"));
            m_app.Run(back.PerformClick);
            Assert.Equal(workspace, m_app.Invoke(() => form.Controls.Cast<Control>().ToList()));

            // Escape pressed in the window as it is, active, with no focus given to it first.
            Open();
            System.Diagnostics.Process.Start("xdotool", "key --window " + m_app.Invoke(() => form.Handle).ToInt64() + " Escape").WaitForExit();
            StartedApp.WaitFor(() => m_app.Invoke(() => form.Controls.Cast<Control>().SequenceEqual(workspace)), "Escape to close the About screen", 20);
        }

        [Fact]
        public void Help_ShowsAboutAndTheUnregisteredDatabase_RunsNoMissingTool_AndDumpsTheSession()
        {
            // About: the screen in the application button's area says the program is not registered.
            m_app.Run(m_app.Command<AboutCommand>().Execute);
            var about = m_app.Invoke(() => m_app.MainForm.Controls.OfType<AboutScreen>().Single());
            Assert.Contains("Program nie jest zarejestrowany.", m_app.Invoke(() => about.Controls[0].Controls.Cast<Control>().Select(x => x.Text).ToList()));
            m_app.Invoke(() => about.Visible = false);
            Assert.Null(m_app.Invoke(() => about.Parent));

            // The database is not registered: its registration is offered and shows so.
            var register = m_app.Command<RegisterDatabaseCommand>();
            Assert.True(register.Status.IsAvailable);
            var registration = Open(register);
            registration.Close();
            Assert.Contains("NotRegistered", registration.Texts);

            // The remote help and presentation programs are not installed beside the app.
            Assert.IsType<Win32Exception>(Assert.ThrowsAny<Exception>(() => m_app.Run(m_app.Command<RunRemoteHelpCommand>().Execute)).GetBaseException());
            Assert.IsType<Win32Exception>(Assert.ThrowsAny<Exception>(() => m_app.Run(m_app.Command<RunPresentationCommand>().Execute)).GetBaseException());

            // The dump collector: crash dumps of this process go to the sessions' folder.
            m_app.Run(m_app.Command<RegisterDumpCollectorCommand>().Execute);
            var key = @"SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps\" + Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            Assert.Equal(Path.GetDirectoryName(ApplicationInfo.Folders.SessionDirectory), Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + key, "DumpFolder", null));
            Registry.LocalMachine.DeleteSubKeyTree(key);

            // The session list saves the current session as a zip file.
            var file = Path.Combine(m_app.Folder, "session.zip");
            var other = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(ApplicationInfo.Folders.SessionDirectory), "0-other"));
            try
            {
                var sessions = Open(m_app.Command<DumpSessionDataCommand>());
                // A session focused in the list shows in its details, whole beside the list, which
                // shows no column headers.
                Control Name() => sessions.Find<Control>(x => x.GetType().Name == "DvTextEdit" && x.Visible);
                var grid = sessions.Find<DataGridView>();
                void Focus(string session)
                {
                    m_app.Run(() => ((DevExpress.XtraGrid.Views.Grid.GridView)sessions.Find<DevExpress.XtraGrid.GridControl>().MainView).FocusedRowHandle = grid.Rows.Cast<DataGridViewRow>().First(x => Equals(x.Cells[0].Value, session)).Index);
                    StartedApp.WaitFor(() => m_app.Invoke(() => Name().Text) == session, "the focused session's details");
                }
                Focus(Path.GetFileName(ApplicationInfo.Folders.SessionDirectory));
                Assert.True(m_app.Invoke(() => TextRenderer.MeasureText(Name().Text, Name().Font).Width < Name().Width && !grid.ColumnHeadersVisible));
                var dump = m_app.Invoke(() => sessions.Find<ToolStrip>(x => x.Items.Cast<ToolStripItem>().Any(i => i.Text == "Zapisz dane sesji")).Items.Cast<ToolStripItem>().First(i => i.Text == "Zapisz dane sesji"));
                m_app.Open(dump.PerformClick).ChooseFile(file);
                StartedApp.WaitFor(() => File.Exists(file), "the dump");
                Focus(other.Name);
                sessions.Close();
                m_app.Run(() => { });
                using (var zip = ZipFile.OpenRead(file))
                    Assert.Contains(zip.Entries, x => x.FullName == "session.txt");
            }
            finally
            {
                File.Delete(file);
                other.Delete();
            }
        }

        // The command's window as the ribbon opens it: the result the command gives is executed.
        private StartedApp.OpenWindow Open(AllarenAppCommand command) => m_app.Open(() => UIManager.ExecuteAsync(null, command.ExecuteWithResult()));

        [Fact]
        public void VerifyInstallation_ListsTheProgramsFiles_WithWhetherEachIsTheProgramsBuild()
        {
            // The installation's stamp, as the "version" start writes it: this build.
            var stamp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "package.info");
            File.WriteAllText(stamp, "allaren_app\n" + ApplicationInfo.AllarenBuildVersionString);
            try
            {
                m_app.Run(m_app.Command<VerifyAllarenInstallationCommand>().Execute);
                var panel = m_app.Invoke(() => (Panel)m_app.MainForm.Controls[0]);
                // The rows as its grid shows them.
                var rows = m_app.Rows(panel).ToDictionary(x => x["FileName"]);
                // Its columns share the grid's width as their sizes give (5:1:2).
                var widths = m_app.Invoke(() => StartedApp.All(panel).OfType<DataGridView>().First().Columns.Cast<DataGridViewColumn>().Select(x => x.Width).ToList());
                m_app.Invoke(() => panel.Visible = false);
                Assert.True(widths[0] > 4 * widths[1] && widths[1] > 60, string.Join(", ", widths));

                Assert.Equal(new[] { ApplicationInfo.AllarenBuildVersionString, "Zgodna z wersją programu" }, new[] { rows["package.info"]["Patch"], rows["package.info"]["Status"] });
                Assert.Equal(new[] { "1.0.0.0", "Inna wersja niż program" }, new[] { rows["Zalledor.App.exe"]["Patch"], rows["Zalledor.App.exe"]["Status"] });
            }
            finally
            {
                File.Delete(stamp);
            }
        }
    }
}
