using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;
using Zalledor.App.Commands;
using Zalledor.App.Commands.Developers;
using Zalledor.App.Commands.Diagnostics.View;
using Zalledor.Data.DB;
using Zalledor.UI.DV;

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
            Assert.Equal(14, group.Count);
            Assert.All(group, x => Assert.False(x.Status.IsVisible, x.GetType().Name));

            // The bot services keep their addresses and arguments as settings, then fail: no B2B web app here, no licence.
            Assert.StartsWith("B2B application not found in ", Failure(m_app.Command<StartStopB2BServiceCommand>(), "--b2b").Message);
            Assert.Equal("Brak licencji AllarenLite", Failure(m_app.Command<StartStopVLServiceCommand>(), "--lite").Message);

            foreach (var (command, text) in new (AllarenAppCommand, string)[] { (m_app.Command<ShowDictionariesCommand>(), "The dialog \"SlownikiD\""), (m_app.Command<ViewProcedureTestCommand>(), "The screen \"View procedure mAllaren\"") })
            {
                Assert.Contains(text + " is not available.", m_app.Message(command.Execute));
            }
        }

        [Fact]
        public void StyleColourLists_OfTheGroup_ShowTheColoursOfTheStyles()
        {
            foreach (var command in new AllarenAppCommand[] { m_app.Command<ShowAllarenStyleColorsCommand>(), m_app.Command<ShowDvStyleColorsCommand>() })
            {
                m_app.Run(command.Execute);
                var panel = m_app.Invoke(() => (Panel)m_app.MainForm.Controls[0]);
                var rows = m_app.Rows(panel);
                m_app.Invoke(() => panel.Visible = false);
                Assert.Contains(rows, x => x["Color"].StartsWith("RGB("));
            }
        }

        [Fact]
        public void SkinEditor_AppliesTheSkinChosen()
        {
            DvSkinManager.CurrentSkin = new DvSkinInfo();
            var window = m_app.Open(m_app.Command<ShowDevExpressSkinEditorCommand>().Execute);
            m_app.Invoke(() => window.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == "Apply").PerformClick());
            window.Close();
            Assert.Same(DvSkinManager.UserSkin, DvSkinManager.CurrentSkin);
        }

        [Fact]
        public void ListExample_ShowsTheClientsOfAQueryOverTheClientsView_AndOfData_InItsGrids()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_klient (k_nazwa) VALUES ('A'), ('B')");
            DbManager.ExecuteNonQuery("INSERT INTO tb_zdarzenia (zd_temat, zd_idklienta) VALUES ('Event', 1), ('Zlevent', 150)");
            DbManager.ExecuteNonQuery("INSERT INTO tg_transakcje (tr_pelnynumer, tr_idnabywcy) VALUES ('FV 1', 1)");
            var window = m_app.Open(m_app.Command<ShowListExampleCommand>().Execute);
            // The grids of its client lists (the query's hidden until switched to), of the events
            // and of the documents show their rows in the columns of their views.
            string[] Rows() => m_app.Invoke(() => StartedApp.All(window.Form).OfType<GridControl>().Take(4).Select(x => (GridView)x.MainView)
                .Select(x => x.RowCount + ": " + string.Join("|", x.Columns.Cast<DevExpress.XtraGrid.Columns.GridColumn>().Select(c => c.Caption + "=" + (x.RowCount > 0 ? x.GetRowCellDisplayText(0, c) : "")))).ToArray());
            StartedApp.WaitFor(() => Rows().Length == 4 && Rows().All(x => !x.StartsWith("0:")), "the lists' rows");
            var rows = Rows();
            // Their views take their whole height in the dialog.
            var whole = m_app.Invoke(() => StartedApp.All(window.Form).OfType<GridControl>().All(x => x.Parent.Parent.Height > x.Height));
            // Focusing the data's client 150 shows its events (and no document) only, then client 1
            // its own.
            void Focus(int row, string events, string documents)
            {
                m_app.Run(() => ((GridView)StartedApp.All(window.Form).OfType<GridControl>().ElementAt(1).MainView).FocusedRowHandle = row);
                StartedApp.WaitFor(() => Rows()[2].StartsWith(events) && Rows()[3].StartsWith(documents), "the client's events and documents");
            }
            Focus(149, "1: ID=", "0: ");
            Assert.Contains("|Temat=Zlevent|", Rows()[2]);
            Focus(0, DbManager.ExecuteScalar<int>("SELECT count(*) FROM tb_zdarzenia WHERE zd_idklienta = 1") + ": ID=", DbManager.ExecuteScalar<int>("SELECT count(*) FROM tg_transakcje WHERE tr_idnabywcy = 1") + ": ID=");
            // Its link names the list shown, right above it (the hidden list takes no room); a
            // click on it shows the query's list instead.
            var link = window.Find<LinkLabel>();
            var grids = m_app.Invoke(() => StartedApp.All(window.Form).OfType<GridControl>().ToList());
            Assert.Equal("Lista z danych", m_app.Invoke(() => link.Text));
            Assert.Equal(m_app.Invoke(() => link.Bottom), m_app.Invoke(() => grids[1].Parent.Top));
            m_app.Run(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0], MouseButtons.Left) }));
            StartedApp.WaitFor(() => m_app.Invoke(() => link.Text == "Lista z zapytania" && grids[0].Visible && !grids[1].Visible), "the query's list", 10);
            // Its menu is the window's bottom strip, below its content; its button answers.
            var first = window.Find<Button>(x => x.Text == "ShowEventsFirstColumn");
            Assert.True(m_app.Invoke(() => first.Parent.Parent.Bottom == window.Form.ClientSize.Height && window.Form.Controls[0].Bottom <= first.Parent.Parent.Top));
            Assert.StartsWith("Events first column and row value is '", m_app.Message(first.PerformClick));
            window.Close();

            Assert.StartsWith(DbManager.ExecuteScalar<int>("SELECT count(*) FROM tb_klient") + ": k_idklienta=", rows[0]);
            Assert.Equal("199: ID=1|Klient (ID)=1|Nazwa=Klient o ID = 1|Index Internal=0", rows[1]);
            Assert.True(whole);
        }

        [Fact]
        public void PrintCustomTest_BuildsItsTasks_ExportingTheOrdersListToASheet_AndShowsThePreview()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tg_planzlecen (pz_nazwa) VALUES ('Zlorder')");
            // The export's sheet is one new in the shared temp folder, named by the app (no other
            // file than the one the app takes can be given it); it stays there, as the command leaves it.
            var before = Directory.GetFiles(Path.GetTempPath(), "*.xlsx");
            // The record, the object and the PDF file are for the old core's print screen; the
            // list's document shows in the preview.
            Assert.Contains("The screen \"Print templates\" is not available.", m_app.Message(m_app.Command<PrintCustomTestCommand>().Execute));
            var preview = m_app.Dialog();
            Assert.Equal("Preview", preview.Title);
            // The orders list's document holds the orders' rows.
            var text = Path.Combine(m_app.Folder, "orders.txt");
            m_app.Open(() => preview.Find<Button>(x => x.Text == "Export").PerformClick()).ChooseFile(text);
            StartedApp.WaitFor(() => File.Exists(text), text);
            m_app.Run(() => { });
            Assert.Contains("Zlorder", File.ReadAllText(text));
            preview.Close();
            Assert.NotEmpty(Directory.GetFiles(Path.GetTempPath(), "*.xlsx").Except(before));
        }
    }
}
