using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalledor.App.Commands;
using Zalledor.App.Commands.Developers;
using Zalledor.Data.DB;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Developers group through the started app: developer mode (service mode on a developers'
    /// database) is off, so the group is hidden; its commands, run as the ribbon runs them, end in
    /// their own answers here (no bot web apps, no licence, no native screens of the old core).
    /// </summary>
    [Collection("App")]
    public class DevelopersTests
    {
        private readonly StartedApp m_app;

        public DevelopersTests(StartedApp app) => m_app = app;

        private Exception Failure(AllarenAppCommand command, string args)
        {
            var result = m_app.Begin(command.Execute);
            var settings = m_app.Dialog();
            Assert.Contains("https://localhost:5225", settings.Texts);
            m_app.Invoke(() => settings.Find<Control>(x => x.GetType().Name == "DvTextEdit" && x.Text == "").Text = args);
            m_app.Invoke(() => settings.Find<ToolStrip>(x => x.Items.Count > 0).Items.Cast<ToolStripItem>().First(x => x.Text == "Start").PerformClick());
            StartedApp.WaitFor(() => result.IsCompleted, "the command to end");
            Assert.Equal(1, DbManager.ExecuteScalar<int>("SELECT count(*) FROM settings WHERE value LIKE {0}", "%\"Urls\":\"https://localhost:5225\",\"Args\":\"" + args + "\"%"));
            var failure = Assert.IsType<TargetInvocationException>(Record.Exception(() => m_app.MainForm.EndInvoke(result))).InnerException;
            Assert.StartsWith("Start ", command.Caption);
            return failure;
        }

        [Fact]
        public void DeveloperModeIsOff_HidingTheGroup_WhoseBotServicesFailToStartAndNativeScreensAreNotHere()
        {
            Assert.False(AllarenAppContext.DeveloperMode);
            var group = m_app.Commands.Where(x => x.GroupId == AllarenAppCommandGroupIds.Programisci).ToList();
            Assert.Equal(9, group.Count);
            Assert.All(group, x => Assert.False(x.Status.IsVisible, x.GetType().Name));

            // The bot services keep their addresses and arguments as settings, then fail: no B2B web app here, no licence.
            Assert.StartsWith("B2B application not found in ", Failure(m_app.Command<StartStopB2BServiceCommand>(), "--b2b").Message);
            Assert.Equal("Brak licencji AllarenLite", Failure(m_app.Command<StartStopVLServiceCommand>(), "--lite").Message);

            foreach (var (command, text) in new (AllarenAppCommand, string)[] { (m_app.Command<ShowDictionariesCommand>(), "The dialog \"SlownikiD\""), (m_app.Command<ViewProcedureTestCommand>(), "The screen \"View procedure mAllaren\"") })
            {
                Assert.Contains(text + " is not available.", m_app.Message(command.Execute));
            }
        }
    }
}
