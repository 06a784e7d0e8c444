/*
 * Uses the shared started app to check that several named commands are registered. It runs the
 * detailed-diagnostics command twice: the first run must flip the logger flag, and the second
 * restores it. It then opens the ribbon's "Program" page and checks that the Communication group
 * sits before the SMS command's button and that About is not shown there.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using Xunit;
using Zalledor.App.Commands.Diagnostics;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// Classes in the "App" collection share one StartedApp.
    /// </summary>
    [Collection("App")]
    public class AppCommandsTests
    {
        private readonly StartedApp m_app;

        public AppCommandsTests(StartedApp app) => m_app = app;

        [Fact]
        public void TheStartedAppOffersEachMenuGroupsCommands_AndRunsThem()
        {
            // Matching is by type name only.
            var commands = m_app.Commands.Select(x => x.GetType().Name).ToList();
            foreach (var name in new[] { "SwitchUserCommand", "AddWindowCommand", "ApplicationStatusCommand", "AboutCommand", "DelegatePermissionsCommand", "SendSmsCommand", "StartWorkCommand",
                "ConfigurationExportCommand", "CheckDatabaseIntegrityCommand", "ShowSettingsCommand", "RunVacuumFullCommand" })
                Assert.Contains(name, commands);

            // A diagnostics switch as the ribbon runs it: the process's detailed logging flips.
            var detailed = m_app.Command<TurnOnOffDetailedDiagnosticLogsCommand>();
            var before = AllarenLogger.DetailedDiagnosticEnabled;
            m_app.Run(detailed.Execute);
            Assert.NotEqual(before, AllarenLogger.DetailedDiagnosticEnabled);
            // The second run switches the flag back, so later tests see the logger as it was.
            m_app.Run(detailed.Execute);
        }

        [Fact]
        public void TheMainRibbonShowsTheCommandTreesPagesAndGroups()
        {
            // The tabs of the ribbon's pages, and the shown page's groups and buttons beneath them.
            var strips = m_app.Invoke(() => m_app.MainForm.Controls.OfType<RibbonControl>().First().Controls.OfType<ToolStrip>().ToList());
            // Per the existing comment, strips[1] holds the page tabs and strips[0] holds the
            // shown page's groups and buttons.
            var tab = m_app.Invoke(() => strips[1].Items.Cast<ToolStripItem>().Single(x => x.Text == "Program"));
            m_app.Run(tab.PerformClick);
            var shown = m_app.Invoke(() => strips[0].Items.Cast<ToolStripItem>().Select(x => x.Text).ToList());
            var sms = m_app.Command<Commands.Communication.SendSmsCommand>().Caption;
            // The failure message lists every shown item in order.
            Assert.True(shown.IndexOf("Communication") >= 0 && shown.IndexOf("Communication") < shown.IndexOf(sms), string.Join(", ", shown));
            // The Help menu's About command must not appear on the Program page.
            Assert.DoesNotContain(m_app.Command<Commands.Menu.Help.AboutCommand>().Caption, shown);
        }
    }
}
