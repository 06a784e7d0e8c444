using System;
using Xunit;
using Zalledor.App.Commands.StatusBar;
using Zalledor.Data.DB;
using Zalledor.Services.Net;
using FenraNix.UI;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The status bar's commands against the test PostgreSQL.
    /// </summary>
    public class StatusBarTests
    {
        [Fact]
        public void Ping_ShowsTheDatabaseRoundTripWhileTheServiceRuns_AndAClickResetsIt()
        {
            DbManager.Initialize();
            var command = new PingCommand();
            var service = new DbPingService(TimeSpan.FromHours(1));

            command.Refresh();
            Assert.Same(UICommandStatus.UnavailableHidden, command.Status);

            service.Start();
            try
            {
                // The first ping runs as the service starts.
                for (var end = DateTime.Now.AddSeconds(30); service.Info.Count == 0 && DateTime.Now < end; System.Threading.Thread.Sleep(100)) { }
                command.Refresh();
                Assert.Same(UICommandStatus.Available, command.Status);
                Assert.StartsWith("Ping: ", command.Caption);

                command.Execute();
                Assert.Equal(0, service.Info.Count);
            }
            finally
            {
                service.Stop();
            }

            command.Refresh();
            Assert.Same(UICommandStatus.UnavailableHidden, command.Status);
        }
    }
}
