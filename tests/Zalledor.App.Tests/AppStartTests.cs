using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using FenraNix.DB.Postgres;
using Npgsql;
using Xunit;
using Zalledor.Data.DB;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The app as its launcher starts it: Zalledor.App.exe under Mono with the launcher's
    /// arguments, on the display the tests run on (xdotool finds and clicks its windows), against
    /// databases of its own on the test PostgreSQL.
    /// </summary>
    public sealed class AppStartTests : IDisposable
    {
        private static readonly string s_host = Environment.GetEnvironmentVariable("PGHOST") ?? "localhost";
        private static readonly string s_port = Environment.GetEnvironmentVariable("PGPORT") ?? "5432";
        private readonly string m_db = "app_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private Process m_app;
        private DateTime m_started;
        // Windows already on the display (the app the command tests start in this process leaves
        // its X windows behind) are not the started app's.
        private readonly string[] m_foreign = XDoTool("search --onlyvisible --name \".*\"");

        internal static string AppFolder
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "Apps.sln")))
                    dir = dir.Parent;
                return new[] { "Release", "Debug" }.Select(x => Path.Combine(dir.FullName, "Zalledor.App", "bin", x, "net48"))
                    .Where(x => File.Exists(Path.Combine(x, "Zalledor.App.exe")))
                    .OrderByDescending(x => File.GetLastWriteTimeUtc(Path.Combine(x, "Zalledor.App.exe"))).First();
            }
        }
        private string ConnectionString => new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString()) { Database = m_db, Pooling = false }.ConnectionString;

        private void Start(params string[] args)
        {
            var info = new ProcessStartInfo("mono", "Zalledor.App.exe " + string.Join(" ", args.Select(x => "\"" + x + "\"")))
            {
                WorkingDirectory = AppFolder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            m_started = DateTime.Now;
            m_app = Process.Start(info);
            m_app.OutputDataReceived += (s, e) => { };
            m_app.ErrorDataReceived += (s, e) => { };
            m_app.BeginOutputReadLine();
            m_app.BeginErrorReadLine();
        }
        private string[] StartArgs(string command, string login, string password) =>
            new[] { "allaren_launcher", "1.0", "0", command, "", "main", s_host + ":" + s_port, m_db, Environment.GetEnvironmentVariable("PGUSER") ?? "postgres", Environment.GetEnvironmentVariable("PGPASSWORD") ?? "postgres", login, password, "-pass_not_enc" };

        private static bool WaitFor(Func<bool> condition, int seconds = 150)
        {
            // Timed by the stopwatch: a change of the machine's clock does not end the wait.
            for (var time = Stopwatch.StartNew(); time.Elapsed.TotalSeconds < seconds; Thread.Sleep(500))
                if (condition())
                    return true;
            return false;
        }
        private static string[] XDoTool(string arguments)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
        /// <summary>
        /// The visible windows of the name; topLevel leaves out controls (which may show a window's
        /// title too).
        /// </summary>
        private string[] Windows(string name, bool topLevel = false) => XDoTool("search --onlyvisible " + (topLevel ? "--maxdepth 1 " : "") + "--name \"^" + name + "$\"").Except(m_foreign).ToArray();
        [StructLayout(LayoutKind.Sequential)]
        private struct XClientMessageEvent
        {
            public int Type;
            public IntPtr Serial;
            public int SendEvent;
            public IntPtr Display, Window, MessageType;
            public int Format;
            public IntPtr Data0, Data1, Data2, Data3, Data4;
            // The rest of the XEvent union, which XSendEvent copies whole.
            public IntPtr Pad0, Pad1, Pad2, Pad3, Pad4, Pad5, Pad6, Pad7, Pad8, Pad9, Pad10, Pad11;
        }
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent e);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// The start's message of the day is a native dialog that is not here: its message is
        /// closed first. It is the start's last step, posted once the main window's loop runs (the
        /// window is on the screen earlier, while the start goes on), so it is awaited as the window is.
        /// </summary>
        private void CloseStartMessage()
        {
            Assert.True(WaitFor(() => Windows("Warning").Length == 1), "the start's message did not show");
            foreach (var warning in Windows("Warning"))
                CloseWindow(warning);
            Assert.True(WaitFor(() => Windows("Warning").Length == 0, 30), "the start's message did not close");
        }
        /// <summary>
        /// What a window manager sends when the window's close box is pressed.
        /// </summary>
        private static void CloseWindow(string window)
        {
            var display = XOpenDisplay(IntPtr.Zero);
            var e = new XClientMessageEvent { Type = 33, Window = (IntPtr)long.Parse(window), MessageType = XInternAtom(display, "WM_PROTOCOLS", false), Format = 32, Data0 = XInternAtom(display, "WM_DELETE_WINDOW", false) };
            XSendEvent(display, e.Window, false, IntPtr.Zero, ref e);
            XFlush(display);
            XCloseDisplay(display);
        }
        private string SessionFile(string name)
        {
            var sessions = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Allaren", "Sessions");
            // This run's folder: an earlier run's process may have had the same id.
            var folder = Directory.Exists(sessions) ? Directory.GetDirectories(sessions, "*_" + m_app.Id).FirstOrDefault(x => Directory.GetLastWriteTime(x) >= m_started.AddSeconds(-1)) : null;
            return folder == null ? null : Path.Combine(folder, name);
        }
        private object Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }
        private void CreateDatabase(bool structure)
        {
            if (structure)
            {
                DbVersionManager.CreateDatabaseStructure(ConnectionString, true);
                DbManager.NotifyManager.Dispose();
                NpgsqlConnection.ClearAllPools();
            }
            else
            {
                using (var link = new PgSqlLinkProvider(new NpgsqlConnectionStringBuilder(ConnectionString) { Database = "postgres" }.ConnectionString).CreateLink())
                    link.ExecuteNonQuery("CREATE DATABASE \"" + m_db + "\"");
            }
        }

        public void Dispose()
        {
            if (m_app != null && !m_app.HasExited)
                m_app.Kill();
            m_app?.WaitForExit(10000);
            NpgsqlConnection.ClearAllPools();
            using (var link = new PgSqlLinkProvider(new NpgsqlConnectionStringBuilder(ConnectionString) { Database = "postgres" }.ConnectionString).CreateLink())
                link.ExecuteNonQuery("DROP DATABASE IF EXISTS \"" + m_db + "\" WITH (FORCE)");
        }

        [Fact]
        public void CreateDb_CreatesTheDatabaseWithItsAdministrator()
        {
            CreateDatabase(false);
            Start(StartArgs("create_db", "", ""));
            Assert.True(WaitFor(() => Windows("Create database structure").Length == 1), "the create_db window did not open");

            // The window's Create command, the first button of its ribbon.
            XDoTool("mousemove --window " + Windows("Create database structure")[0] + " 32 37 click 1");

            Assert.True(WaitFor(() => Convert.ToInt32(Scalar("SELECT count(*) FROM information_schema.tables WHERE table_name = 'tb_pracownicy'")) == 1
                && Convert.ToInt32(Scalar("SELECT count(*) FROM tb_pracownicy WHERE p_login = 'admin'")) == 1), "the structure and the administrator were not created");
        }

        [Fact]
        public void Start_LogsInAndShowsTheMainWindowWithItsDesktop()
        {
            CreateDatabase(true);
            Start(StartArgs("start", "admin", "admin"));

            Assert.True(WaitFor(() => Windows("Allaren - Firma - Administrator").Length == 1), "the main window did not open");
            // The station's session is the administrator's.
            Assert.Equal(Scalar("SELECT p_idpracownika FROM tb_pracownicy WHERE p_login = 'admin'"), Scalar("SELECT p_idpracownika FROM tu_zalogowani WHERE zs_nazwa = '" + Environment.MachineName + "'"));
            // The first desktop opens with its navigation window, which lists the app's windows.
            Assert.True(WaitFor(() => Windows("Menu").Length >= 1 && Windows("Clock").Length >= 1, 30), "the desktop's navigation window is missing");
        }

        /// <summary>
        /// The close button asks first: No (Tab from Yes) keeps the app; Yes ends it, with the
        /// window's settings saved and the user signed out.
        /// </summary>
        [Fact]
        public void Exit_AsksFirst_SignsTheUserOut()
        {
            CreateDatabase(true);
            Start(StartArgs("start", "admin", "admin"));
            var main = "";
            Assert.True(WaitFor(() => Windows("Allaren - Firma - Administrator") is var found && found.Length == 1 && (main = found[0]) != null && Convert.ToInt64(Scalar("SELECT count(*) FROM tu_zalogowani")) == 1), "the app did not start");

            CloseStartMessage();
            Thread.Sleep(1000);
            void CloseAndAnswer(string keys)
            {
                CloseWindow(main);
                Assert.True(WaitFor(() => Windows("Allaren", true).Length == 1, 30), "the exit question did not show");
                XDoTool("windowfocus --sync " + Windows("Allaren", true)[0] + " key " + keys);
            }
            CloseAndAnswer("Tab Return");
            Assert.False(m_app.WaitForExit(3000), "No ended the app");
            CloseAndAnswer("Return");
            Assert.True(m_app.WaitForExit(60000), "the app did not end");
            Assert.Equal(0L, Scalar("SELECT count(*) FROM tu_zalogowani"));
            Assert.Equal(1L, Scalar("SELECT count(*) FROM settings WHERE name = 'AllarenAppMainWindow'"));
        }

        [Fact]
        public void Start_WithAWrongPassword_IsRefusedWithTheAppsMessage()
        {
            CreateDatabase(true);
            Start(StartArgs("start", "admin", "wrong"));

            Assert.True(WaitFor(() => SessionFile("exceptions.txt") is string file && File.Exists(file)
                && File.ReadAllText(file).Contains(Resources.Names.AllarenAppContextManager_LoginUser_Nieprawidlowy_login_lub_hasło)), "the login was not refused");
            Assert.Empty(Windows("Allaren - .*"));
            Assert.Equal(0L, Scalar("SELECT count(*) FROM tu_zalogowani"));
        }

        [Fact]
        public void Start_FromAnUnknownLauncher_IsRefusedBeforeTheAppStarts()
        {
            CreateDatabase(true);
            var args = StartArgs("start", "admin", "admin");
            args[0] = "other_launcher";
            Start(args);

            // The refusal waits on its message; the app itself never started a session.
            Thread.Sleep(10000);
            Assert.False(m_app.HasExited);
            Assert.Null(SessionFile("session.txt"));
            Assert.Empty(Windows("Allaren - .*"));
            Assert.Equal(0L, Scalar("SELECT count(*) FROM tu_zalogowani"));
        }

        [Fact]
        public void Reader_LogsInAndShowsTheReaderWindow_WhoseListenerOpensTheManualEntryOnScan()
        {
            CreateDatabase(true);
            Start(StartArgs("reader", "admin", "admin"));

            Assert.True(WaitFor(() => Windows("Allaren Reader - Firma - Administrator").Length == 1), "the reader window did not open");
            Assert.Equal(Scalar("SELECT p_idpracownika FROM tb_pracownicy WHERE p_login = 'admin'"), Scalar("SELECT p_idpracownika FROM tu_zalogowani WHERE zs_nazwa = '" + Environment.MachineName + "'"));

            CloseStartMessage();
            // A code typed into the reader window and ended by Enter: an unknown one only shows its
            // message in the status bar; "scan" opens the manual entry window.
            var main = Windows("Allaren Reader - Firma - Administrator")[0];
            XDoTool("windowfocus --sync " + main + " type 777");
            XDoTool("windowfocus --sync " + main + " key Return");
            XDoTool("windowfocus --sync " + main + " type scan");
            XDoTool("windowfocus --sync " + main + " key Return");
            Assert.True(WaitFor(() => Windows("Czytnik - .*").Length == 1, 30), "the manual entry window did not open");
            Assert.Empty(Windows("Warning"));
            CloseWindow(Windows("Czytnik - .*")[0]);
            Assert.True(WaitFor(() => Windows("Czytnik - .*").Length == 0, 30), "the manual entry window did not close");
        }

        [Fact]
        public void Bot_OpensTheBotWindowWithItsTabs()
        {
            CreateDatabase(true);
            Start(StartArgs("bot", "admin", "admin"));

            Assert.True(WaitFor(() => Windows("Allaren Bot.*").Length == 1 && Windows("General").Length == 1), "the bot window did not open with its tabs");
        }

        [Fact]
        public void UpgradeDb_RunsTheUpgradePlanAndStampsTheVersion()
        {
            CreateDatabase(true);
            const string old = "\"2000-01-01T00:00:00\"";
            Scalar("UPDATE settings SET value = '" + old + "' WHERE name = 'AllarenDatabaseVersion'");
            Start(StartArgs("upgrade", "admin", "admin"));
            Assert.True(WaitFor(() => Windows("Aktualizacja bazy danych", true).Length == 1), "the upgrade window did not open");

            // The window's Execute command, the first button of its ribbon.
            XDoTool("mousemove --window " + Windows("Aktualizacja bazy danych", true)[0] + " 37 37 click 1");

            Assert.True(WaitFor(() => (string)Scalar("SELECT value FROM settings WHERE name = 'AllarenDatabaseVersion'") != old), "the version was not stamped");
        }

        [Fact]
        public void Version_WritesThePackageFile()
        {
            var file = Path.Combine(AppFolder, "package.info");
            File.Delete(file);
            Start("allaren_launcher", "1.0", "0", "version");

            Assert.True(m_app.WaitForExit(60000), "the app did not end");
            Assert.Equal("allaren_app", File.ReadAllLines(file)[0]);
        }
    }
}
