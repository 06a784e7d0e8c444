using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;
using Zalledor.App.Commands.Menu.Settings.Periodic;
using Zalledor.App.Commands.Menu.Settings.Tools;
using FenraNix.UI;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using Zalledor.Data.DB;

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

        [Fact]
        public void RebuildPermissionsSystems_RunsInServiceMode_OverNoTable()
        {
            var window = m_app.Open(m_app.Command<RebuildPermissionsSystemsCommand>().Execute);
            m_app.Invoke(() => window.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == "Execute").PerformClick());
            StartedApp.WaitFor(() => window.Find<TextBox>(x => x.Text == "Done.") != null, "the operation's end");
            window.Close();
            Assert.False(DbManager.IsServiceMode);
        }

        [Fact]
        public void RebuildPermissionsSystems_CheckBoxesShowTheirCaptionsWhole()
        {
            var window = m_app.Open(m_app.Command<RebuildPermissionsSystemsCommand>().Execute);
            // Each box's room beside its caption, past its glyph.
            var spare = m_app.Invoke(() => StartedApp.All(window.Form).OfType<CheckBox>().Select(x => x.Width - TextRenderer.MeasureText(x.Text, x.Font).Width).ToList());
            window.Close();
            Assert.Equal(2, spare.Count);
            Assert.All(spare, x => Assert.True(x > SystemInformation.MenuCheckSize.Width, x.ToString()));
        }

        [Fact]
        public void ApiTester_CallsAnActionOfTheProgramsApi_AndShowsItsAnswerOrError()
        {
            var window = m_app.Open(m_app.Command<ShowApiTesterCommand>().Execute);
            var boxes = m_app.Invoke(() => window.Form.Controls.OfType<TextBox>().ToList());
            string Send(string url, string args) => m_app.Invoke(() =>
            {
                boxes[0].Text = url;
                boxes[1].Text = args;
                window.Find<Button>().PerformClick();
                return boxes[2].Text;
            });

            var answer = Send("/CRM/Zdarzenia/DodajMail", "[{ \"UtworzBezZapisu\": false }]");
            Assert.Contains("\"ID\": " + DbManager.ExecuteScalar<int>("SELECT max(zd_id) FROM tb_zdarzenia"), answer);
            Assert.Equal("Brak metody API: /CRM/Zdarzenia/Usun", Send("/CRM/Zdarzenia/Usun", "[]"));
            window.Close();
        }
    }
}
