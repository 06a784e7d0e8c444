using System;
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
            // No licence: the status says it has expired; the app's warnings show instead for a while.
            var status = m_app.Command<ApplicationStatusCommand>();
            m_app.Run(status.Refresh);
            Assert.Equal(Resources.Names.ApplicationStatusCommand_GetBaseCaption_Licencja_na_uzywanie_programu_wygasla, status.Caption);
            m_app.Run(() => AllarenAppInfo.ShowMessage(FenraNix.UI.Components.DataStateType.Warning, "Brak połączenia"));
            m_app.Run(status.Refresh);
            Assert.Equal("Brak połączenia", status.Caption);

            // The ping service (nothing in the app starts it): its round trips show, a click resets them.
            var ping = m_app.Command<PingCommand>();
            var service = new DbPingService(TimeSpan.FromHours(1));
            m_app.Run(ping.Refresh);
            Assert.Same(UICommandStatus.UnavailableHidden, ping.Status);
            service.Start();
            try
            {
                StartedApp.WaitFor(() => service.Info.Count > 0, "the first ping");
                m_app.Run(ping.Refresh);
                Assert.StartsWith("Ping: ", ping.Caption);
                m_app.Run(ping.Execute);
                Assert.Equal(0, service.Info.Count);
            }
            finally
            {
                service.Stop();
            }
            m_app.Run(ping.Refresh);
            Assert.Same(UICommandStatus.UnavailableHidden, ping.Status);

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
    }
}
