using System.Linq;
using System.Threading;
using Npgsql;
using Xunit;
using Zalledor.App.Attributes;
using Zalledor.App.Commands;
using Zalledor.App.Commands.Diagnostics;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The app loaded in this process by its own load plan (compose, connect, log in), its
    /// commands taken from the command provider the main window uses.
    /// </summary>
    public class AppCommandsTests : IClassFixture<AppDatabaseFixture>
    {
        private readonly AppDatabaseFixture m_db;

        public AppCommandsTests(AppDatabaseFixture db) => m_db = db;

        [Fact]
        public void TheLoadedAppOffersEachMenuGroupsCommands_AndRunsThem()
        {
            var cs = new NpgsqlConnectionStringBuilder(m_db.ConnectionString);
            var config = AllarenCommandLineParser.CreateStartArguments(new[] { "allaren_launcher", "1.0", "0", "start", "", "main", cs.Host + ":" + cs.Port, cs.Database, cs.Username, cs.Password, "admin", "admin", "-pass_not_enc" });
            // The app's own commands: this folder holds the tests, not the app's plug-ins.
            config.LoadOnlyLogicAssemblies = true;
            AllarenAppLoader.CreateLoadPlan(config).Execute(new SynchronizationContext(), CancellationToken.None);

            var commands = new AllarenAppCommandProvider(AllarenAppElementExportAttribute.GetContractNames(null).ToArray(), null).GetCommands().Select(x => x.Command.GetType().Name).ToList();
            foreach (var name in new[] { "SwitchUserCommand", "AddWindowCommand", "ApplicationStatusCommand", "AboutCommand", "DelegatePermissionsCommand", "SendSmsCommand", "StartWorkCommand",
                "ConfigurationExportCommand", "CheckDatabaseIntegrityCommand", "ShowSettingsCommand", "RunVacuumFullCommand" })
                Assert.Contains(name, commands);

            // A diagnostics switch as the ribbon runs it: the process's detailed logging flips.
            var detailed = new AllarenAppCommandProvider(AllarenAppElementExportAttribute.GetContractNames(null).ToArray(), null).GetCommands()
                .Select(x => x.Command).OfType<TurnOnOffDetailedDiagnosticLogsCommand>().Single();
            var before = AllarenLogger.DetailedDiagnosticEnabled;
            detailed.Execute();
            Assert.NotEqual(before, AllarenLogger.DetailedDiagnosticEnabled);
            detailed.Execute();
        }
    }
}
