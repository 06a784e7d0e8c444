using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using ELMEVEX.Threading;
using Xunit;
using Zalledor.App.Commands.StatusBar;
using Zalledor.Services.Net;
using FenraNix.UI;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The status bar's commands in the started app.
    /// </summary>
    [Collection("App")]
    public class StatusBarTests
    {
        private readonly StartedApp m_app;

        public StatusBarTests(StartedApp app) => m_app = app;

        [Fact]
        public void StatusBar_ShowsTheLicenceAndMessages_ThePingWhileItsServiceRuns_AndRecentExceptions()
        {
            // The main window's status bar: the licence state (none: expired) and the ping of the
            // service the app started.
            var licence = Resources.Names.ApplicationStatusCommand_GetBaseCaption_Licencja_na_uzywanie_programu_wygasla;
            StartedApp.WaitFor(() => m_app.Invoke(() => m_app.MainForm.Controls.OfType<StatusStrip>().Single().Items.Cast<ToolStripItem>().Select(x => x.Text).ToList()) is var texts
                && texts[0] == licence && texts.Any(x => x.StartsWith("Ping: ")), "the status bar", 20);

            // The app's warnings show instead of the licence state for a while.
            var status = m_app.Command<ApplicationStatusCommand>();
            m_app.Run(() => AllarenAppInfo.ShowMessage(FenraNix.UI.Components.DataStateType.Warning, "Brak połączenia"));
            m_app.Run(status.Refresh);
            Assert.Equal("Brak połączenia", status.Caption);

            // A click on the ping resets its round trips; stopped, the ping goes.
            var ping = m_app.Command<PingCommand>();
            var service = Service.Services.OfType<DbPingService>().Single();
            var info = service.Info;
            m_app.Run(ping.Execute);
            Assert.NotSame(info, service.Info);
            service.Stop();
            m_app.Run(ping.Refresh);
            Assert.Same(UICommandStatus.UnavailableHidden, ping.Status);
            service.Start();

            // Diagnostics: the app's start statistics by default.
            var diagnostics = m_app.Command<DiagnosticStatusCommand>();
            m_app.Run(diagnostics.Refresh);
            Assert.StartsWith("App.LT: ", diagnostics.Caption);

            // An exception recorded now shows in the last exceptions' count.
            var exceptions = m_app.Command<LastExceptionsCommand>();
            AllarenExceptionHandler.OnFatalAppException("Test", new InvalidOperationException("test"), false);
            m_app.Run(exceptions.Refresh);
            Assert.True(exceptions.Status.IsAvailable);
            Assert.NotEqual("0", exceptions.Caption);
        }

        [Fact]
        public void TheDiagnosticsMenuShowsItsNames_AndTheMemoryShownEveryFewMoments_KeepsTheRibbonsButtons()
        {
            var status = m_app.Invoke(() => m_app.MainForm.Controls.OfType<StatusStrip>().Single());
            var strips = m_app.Invoke(() => m_app.MainForm.Controls.OfType<RibbonControl>().First().Controls.OfType<ToolStrip>().ToList());
            ToolStripItem Shown(string start) => m_app.Invoke(() => status.Items.Cast<ToolStripItem>().SingleOrDefault(x => x.Text.StartsWith(start)));
            // The diagnostics' menu, opened by a click on its status, and a choice in it.
            void Choose(string shown, string choice)
            {
                m_app.Run(Shown(shown).PerformClick);
                ToolStripItem Item() => m_app.Invoke(() => ((IEnumerable)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Cast<WeakReference>()
                    .Select(x => x.Target).OfType<ContextMenuStrip>().Where(x => x.Visible).SelectMany(x => x.Items.Cast<ToolStripItem>()).FirstOrDefault(x => x.Text == choice));
                StartedApp.WaitFor(() => Item() != null, "the diagnostics' menu", 20);
                m_app.Run(Item().PerformClick);
            }

            Choose("App.LT: ", "App Resources (Memory, Managed Memory)");
            try
            {
                StartedApp.WaitFor(() => Shown("M: ") != null, "the memory shown", 20);
                var memory = Shown("M: ");
                var text = m_app.Invoke(() => memory.Text);
                var buttons = m_app.Invoke(() => strips.Select(x => x.Items.Cast<ToolStripItem>().ToList()).ToList());
                // Memory taken: its caption changes in the same status item; the ribbon's buttons stay.
                var taken = new byte[64 << 20];
                StartedApp.WaitFor(() => m_app.Invoke(() => memory.Text) != text, "the memory to change", 30);
                GC.KeepAlive(taken);
                Assert.Same(memory, Shown("M: "));
                Assert.Equal(buttons, m_app.Invoke(() => strips.Select(x => x.Items.Cast<ToolStripItem>().ToList()).ToList()));
            }
            finally
            {
                Choose("M: ", "App Startup Statistics");
            }
        }
    }
}
