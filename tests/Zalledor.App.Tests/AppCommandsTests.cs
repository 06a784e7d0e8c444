using System.Linq;
using Xunit;
using Zalledor.App.Commands.Diagnostics;

namespace Zalledor.App.Tests
{
    [Collection("App")]
    public class AppCommandsTests
    {
        private readonly StartedApp m_app;

        public AppCommandsTests(StartedApp app) => m_app = app;

        [Fact]
        public void TheStartedAppOffersEachMenuGroupsCommands_AndRunsThem()
        {
            var commands = m_app.Commands.Select(x => x.GetType().Name).ToList();
            foreach (var name in new[] { "SwitchUserCommand", "AddWindowCommand", "ApplicationStatusCommand", "AboutCommand", "DelegatePermissionsCommand", "SendSmsCommand", "StartWorkCommand",
                "ConfigurationExportCommand", "CheckDatabaseIntegrityCommand", "ShowSettingsCommand", "RunVacuumFullCommand" })
                Assert.Contains(name, commands);

            // A diagnostics switch as the ribbon runs it: the process's detailed logging flips.
            var detailed = m_app.Command<TurnOnOffDetailedDiagnosticLogsCommand>();
            var before = AllarenLogger.DetailedDiagnosticEnabled;
            m_app.Run(detailed.Execute);
            Assert.NotEqual(before, AllarenLogger.DetailedDiagnosticEnabled);
            m_app.Run(detailed.Execute);
        }
    }
}
