using System;
using System.Linq;
using System.Threading;
using Xunit;
using Zalledor.App.Commands.Menu.Settings.Periodic;
using Zalledor.App.Commands.Menu.Settings.Tools;
using FenraNix.UI;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The remaining Settings and Tools commands run through the started app.
    /// </summary>
    [Collection("App")]
    public class ToolsTests
    {
        private readonly StartedApp m_app;

        public ToolsTests(StartedApp app) => m_app = app;

        [Fact]
        public void Tools_CollectGarbage_FailToSyncLoginsWithTheAbsentService_AndOpenNoOldCoreWindow()
        {
            // The garbage collector command frees what nothing holds (made on a thread that has
            // ended, so that no stack of Mono's conservative scan still points at it).
            WeakReference garbage = null;
            var thread = new Thread(() => garbage = new WeakReference(new object()));
            thread.Start();
            thread.Join();
            m_app.Run(m_app.Command<RunGcCommand>().Execute);
            Assert.False(garbage.IsAlive);

            // The login sync runs in the background; its failure is shown, then the counts (none).
            var sync = m_app.Command<SynchApiLoginsToAllarenServiceCommand>();
            var window = m_app.Open(() => UIManager.ExecuteAsync(null, sync.ExecuteWithResult()));
            while (!window.Texts.Any(x => x.Contains("The login service is not available.")))
                window = m_app.Dialog();
            window.Close();
            var done = m_app.Dialog();
            done.Close();
            Assert.Contains("Dodano: 0, usunięto: 0", done.Texts.Last());

            // Closing a period needs a permission the admin has; its old-core dialog is not here.
            Assert.Contains("The dialog \"ZamykanieOkresuMagD\" is not available.", m_app.Message(m_app.Command<ClosePeriodCommand>().Execute));
        }
    }
}
