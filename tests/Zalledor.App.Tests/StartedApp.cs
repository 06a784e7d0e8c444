using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Npgsql;
using Xunit;
using Zalledor.App.Commands;

[assembly: Zalledor.App.Tests.LeftWindowsClosed]

namespace Zalledor.App.Tests
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<StartedApp>
    {
    }

    /// <summary>
    /// After each test the windows that a failed test left open are closed, so that the next test
    /// finds the window it opens and the app's thread is not held by a modal window.
    /// </summary>
    public sealed class LeftWindowsClosedAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void After(MethodInfo methodUnderTest) => StartedApp.Current?.CloseLeftWindows();
    }

    /// <summary>
    /// The app started in this process as its launcher starts it, with its plug-ins (its build's
    /// modules/ folder, copied to the test folder's), on a thread of its own, logged in as admin on
    /// a database of its own; the tests run its commands on that thread, the way its ribbon does,
    /// and answer the dialogs they open.
    /// </summary>
    public sealed class StartedApp : IDisposable
    {
        private readonly Thread m_thread;
        private readonly List<Form> m_seen = new List<Form>();

        public AppDatabaseFixture Database { get; } = new AppDatabaseFixture();
        /// <summary>
        /// A folder of the tests' own for the files they choose in file dialogs.
        /// </summary>
        public string Folder { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "app_test_" + Guid.NewGuid().ToString("N"))).FullName;
        public Form MainForm => (Form)AllarenApp.MainWindow?.Target;
        /// <summary>
        /// The app started for the tests of the "App" collection, while they run.
        /// </summary>
        internal static StartedApp Current { get; private set; }

        public StartedApp()
        {
            var cs = new NpgsqlConnectionStringBuilder(Database.ConnectionString);
            var args = new[] { "allaren_launcher", "1.0", "0", "start", "", "main", cs.Host + ":" + cs.Port, cs.Database, cs.Username, cs.Password, "admin", "admin", "-pass_not_enc" };
            var modules = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules");
            if (Directory.Exists(modules))
                Directory.Delete(modules, true);
            Directory.CreateDirectory(modules);
            foreach (var file in Directory.GetFiles(Path.Combine(AppStartTests.AppFolder, "modules")))
                File.Copy(file, Path.Combine(modules, Path.GetFileName(file)));
            m_thread = new Thread(() => AllarenApp.Run(args)) { IsBackground = true };
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.Start();
            // Loaded: the loading screen has closed and the main window's loop runs.
            WaitFor(() => ApplicationInfo.AppLoaded && MainForm?.IsHandleCreated == true, "the main window");
            // The start's own message (the message of the day is a native dialog: not available).
            Dialog().Close();
            // Mono's file dialog opens in the folder it last showed, remembered across runs (the
            // shared temp folder otherwise, whose listing Mono now and then fails to draw).
            Invoke(() => typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig")?.GetMethod("SetValue").Invoke(null, new object[] { "FileDialog", "LastFolder", Folder }));
            Current = this;
        }

        /// <summary>
        /// Closes the windows shown over the main window, the last opened first (Mono does not close
        /// the main window while they disable it).
        /// </summary>
        internal void CloseLeftWindows()
        {
            if (MainForm == null)
                return;
            foreach (var form in Invoke(() => Application.OpenForms.Cast<Form>().Where(x => x != MainForm && x.Visible).Reverse().ToList()))
                Invoke(() => form.Close());
        }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 120)
        {
            // Timed by the stopwatch: a change of the machine's clock does not end the wait.
            for (var time = System.Diagnostics.Stopwatch.StartNew(); !condition(); Thread.Sleep(100))
                if (time.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("Waited in vain for " + what);
        }

        /// <summary>
        /// Runs the function on the app's thread and waits for its result; a call that a window
        /// left open blocks fails after a minute instead of hanging the run.
        /// </summary>
        public T Invoke<T>(Func<T> function)
        {
            var form = MainForm;
            if (!form.InvokeRequired)
                return function();
            var result = form.BeginInvoke(function);
            WaitFor(() => result.IsCompleted, "the app's thread", 60);
            return (T)form.EndInvoke(result);
        }
        public void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        /// <summary>
        /// The main window's commands, from the provider its ribbon takes them from.
        /// </summary>
        public IList<AllarenAppCommand> Commands =>
            Invoke(() => ((AllarenAppCommandProvider)AllarenApp.MainWindow.GetType().GetProperty("CommandProvider").GetValue(AllarenApp.MainWindow)).GetCommands().Select(x => x.Command).ToList());

        public T Command<T>() => Commands.OfType<T>().Single();

        /// <summary>
        /// The control and all controls inside it.
        /// </summary>
        internal static IEnumerable<Control> All(Control root) => new[] { root }.Concat(root.Controls.Cast<Control>().SelectMany(All));

        /// <summary>
        /// The rows the first grid in the control shows: each row's cell texts by column field.
        /// </summary>
        public List<Dictionary<string, string>> Rows(Control root) => Invoke(() =>
        {
            var view = (DevExpress.XtraGrid.Views.Base.ColumnView)All(root).OfType<DevExpress.XtraGrid.GridControl>().First().MainView;
            return Enumerable.Range(0, view.RowCount).Select(i => view.Columns.Cast<DevExpress.XtraGrid.Columns.GridColumn>().ToDictionary(c => c.FieldName, c => view.GetRowCellDisplayText(i, c))).ToList();
        });

        /// <summary>
        /// Runs the action on the app's thread without waiting for it: it may open a modal window.
        /// </summary>
        public IAsyncResult Begin(Action action) => MainForm.BeginInvoke(action);

        /// <summary>
        /// Runs the action on the app's thread and waits until it ends.
        /// </summary>
        public void Run(Action action) => Invoke(action);

        /// <summary>
        /// Runs the action that opens a modal window (as <see cref="Begin"/>) and returns the window.
        /// </summary>
        public OpenWindow Open(Action action, int seconds = 60)
        {
            Begin(action);
            return Dialog(seconds);
        }

        /// <summary>
        /// Runs the action and closes the message it ends with (a progress window shown before it
        /// is passed by); returns the message's text.
        /// </summary>
        public string Message(Action action)
        {
            var window = Open(action);
            while (window.Form.GetType().Name == "ProgressScreen")
                window = Dialog();
            window.Close();
            return window.Texts.Last();
        }

        /// <summary>
        /// The next window opened on the app's thread that no earlier call returned.
        /// </summary>
        public OpenWindow Dialog(int seconds = 60)
        {
            Form form = null;
            WaitFor(() => (form = Invoke(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x != MainForm && x.Visible && !m_seen.Contains(x)))) != null, "a window", seconds);
            m_seen.Add(form);
            return new OpenWindow(this, form);
        }

        public sealed class OpenWindow
        {
            private readonly StartedApp m_app;

            public Form Form { get; }
            public string Title { get; }
            /// <summary>
            /// The texts of the window's controls, the window's own text first; a message box's
            /// text (Mono draws it, no control holds it) last.
            /// </summary>
            public IList<string> Texts { get; }

            internal OpenWindow(StartedApp app, Form form)
            {
                m_app = app;
                Form = form;
                Title = app.Invoke(() => form.Text);
                Texts = app.Invoke(() => All(form).Select(x => x.Text)
                    .Concat(new[] { form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string })
                    .Where(x => !string.IsNullOrEmpty(x)).ToList());
            }

            public T Find<T>(Func<T, bool> match = null) where T : Control =>
                m_app.Invoke(() => All(Form).OfType<T>().FirstOrDefault(x => match == null || match(x)));

            /// <summary>
            /// Answers a file picker (Mono's own window) with the file.
            /// </summary>
            public void ChooseFile(string file)
            {
                var name = Find<ComboBox>(x => x.DropDownStyle != ComboBoxStyle.DropDownList);
                m_app.Invoke(() =>
                {
                    name.Text = file;
                    Find<Button>(x => x.Text == "Open" || x.Text == "Save").PerformClick();
                });
            }

            /// <summary>
            /// Closes the window with the answer given (a modal window returns it to its caller).
            /// </summary>
            public void Close(DialogResult result = DialogResult.Cancel) => m_app.Invoke(() =>
            {
                Form.DialogResult = result;
                Form.Close();
            });
        }

        public void Dispose()
        {
            // A run that lost its main window (a failed restart) still shows its failure's message
            // on the app's thread, in a loop that the test host's unloading cannot end: it is closed.
            Current = null;
            if (MainForm != null)
            {
                CloseLeftWindows();
                Begin(new Action(AllarenApp.CloseMainWindow));
            }
            else
                Application.OpenForms.Cast<Form>().FirstOrDefault()?.BeginInvoke(new Action(Application.ExitThread));
            m_thread.Join(TimeSpan.FromSeconds(60));
            Database.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
