using System;
using System.Diagnostics;
using Xunit;
using Zalledor.App.Countdowns;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The main window's services in the started app: the close countdown and the search screen on
    /// Ctrl+`.
    /// </summary>
    [Collection("App")]
    public class ScreensTests
    {
        private readonly StartedApp m_app;

        public ScreensTests(StartedApp app) => m_app = app;

        [Fact]
        public void MainWindowServices_ShowTheCountdownAndTheSearch()
        {
            // A countdown started in the app shows its screen; cancelled, the screen closes itself.
            AllarenAppCountdown countdown = null;
            m_app.Run(() => (countdown = AllarenAppCountdown.CreateMessageCountdown(DateTime.Now.AddMinutes(5), "Przerwa techniczna", "Koniec za {0}", null)).Start());
            var screen = m_app.Dialog();
            Assert.StartsWith("Koniec za 4 min", screen.Title);
            Assert.Contains("Przerwa techniczna", screen.Texts);
            countdown.Cancel();
            StartedApp.WaitFor(() => !screen.Form.Visible, "the countdown screen to close", 10);

            // Ctrl+` typed in the main window opens the search screen.
            var handle = m_app.Invoke(() => m_app.MainForm.Handle).ToInt64();
            Process.Start("xdotool", "windowfocus --sync " + handle + " key ctrl+grave").WaitForExit();
            var search = m_app.Dialog(10);
            Assert.Equal("DvSearchScreen", search.Form.GetType().Name);
            search.Close();
        }
    }
}
