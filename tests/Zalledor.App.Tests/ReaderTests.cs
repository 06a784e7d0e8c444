using Xunit;
using Zalledor.App.Commands.StatusBar;
using Zalledor.App.Windows.Services;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The reader's code listener in the started app (its keys and manual entry window are tested
    /// in the reader start, whose status bar is not readable from outside its process).
    /// </summary>
    [Collection("App")]
    public class ReaderTests
    {
        private readonly StartedApp m_app;

        public ReaderTests(StartedApp app) => m_app = app;

        [Fact]
        public void ProcessCode_ShowsAnUnknownCodeInTheStatusBar()
        {
            var status = m_app.Command<ApplicationStatusCommand>();
            m_app.Run(() => new ReaderCodeListenerService().ProcessCode(" 777\u001D1 "));
            StartedApp.WaitFor(() => status.Caption.EndsWith("Nierozpoznany kod: 777|1"), "the unknown code's message", 10);
            // The message is taken back, so that the status shows its own text to the next tests.
            m_app.Run(() => AllarenAppInfo.ShowMessage(FenraNix.UI.Components.DataStateType.None, null));
        }
    }
}
