/*
 * Drives the shared started app to open plug-in and HR module screens the way the app's own code
 * opens them, then checks what those screens show and what they store. Each test opens its screen
 * through m_app (Open, Dialog, Run) or builds a plain host Form on the UI thread with
 * m_app.Invoke. It types real keystrokes through the external xdotool process, polls with
 * StartedApp.WaitFor for the UI to catch up, and asserts against controls or against the database
 * through DbManager. Plug-in types are reached only by reflection from their loaded assemblies.
 * The tests share the app, its database, and UrlopPlugin's static PluginSettings.Settings, which
 * two tests overwrite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using Xunit;
using Zalledor.App.Commands.Menu.Settings;
using Zalledor.Data.DB;
using Zalledor.Data.DT;
using Zalledor.UI;
using Zalledor.UI.Native;
using Zalledor.Services.Plugins;
using static Zalledor.ApplicationComponentManager;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The plug-ins' and the HR module's screens opened as their own code opens them: what their
    /// view models declare (typed numbers, menus, section titles, texts, button bars) on screen.
    /// </summary>
    [Collection("App")]
    public class SectionsTests
    {
        /// <summary>
        /// The one running app, given by xUnit to every test of the App collection; controls belong
        /// to its UI thread, so every control read or write goes through m_app.Invoke.
        /// </summary>
        private readonly StartedApp m_app;

        public SectionsTests(StartedApp app) => m_app = app;

        [Fact]
        public void LeasingSettings_ANumberTypedKeyByKey_IsStoredAsTyped()
        {
            // The plug-in list window, opened by running the plug-in manager command's Execute.
            var list = m_app.Open(m_app.Command<ShowPluginManagerCommand>().Execute);
            try
            {
                var grid = list.Find<GridControl>();
                // The grid's data source is read on the UI thread and cast to the manager's row
                // type, so a row can be found by its file name.
                var rows = m_app.Invoke(() => ((IList)grid.DataSource).Cast<PluginListViewModel.PluginRow>().ToList());
                // Focusing the leasing plug-in's row is what makes the Settings button, clicked
                // next, open that plug-in's settings.
                m_app.Invoke(() => ((DevExpress.XtraGrid.Views.Base.ColumnView)grid.MainView).FocusedRowHandle = rows.FindIndex(x => x.Name == "SamochodyLeasingKsiegowanieKHPlugin.dll"));
                var settings = m_app.Open(((SimpleButton)list.Find<Control>(x => x.Text == "Settings")).PerformClick);
                // The electric cars' limit shows its unit and its description; the keys typed into
                // it go to its box.
                var limit = settings.Find<SpinEdit>(x => x.Text.Trim() == "225 000,00 PLN");
                Assert.Contains("Limit dotyczy TYLKO aut elektrycznych.", settings.Texts);
                // The form's handle, as a number, is the window id that xdotool takes.
                var handle = m_app.Invoke(() => settings.Form.Handle).ToInt64();
                // With --sync, xdotool returns only once the window has the keyboard focus, so the
                // keys typed next reach this window.
                Process.Start("xdotool", "windowfocus --sync " + handle).WaitForExit();
                m_app.Invoke(() => limit.MaskBox.Focus());
                // The wait requires the whole text to be selected as well as focused, so that the
                // typed digits replace 225000 instead of being added to it.
                StartedApp.WaitFor(() => m_app.Invoke(() => limit.MaskBox.Focused && limit.MaskBox.SelectionLength == limit.MaskBox.TextLength), "the limit's box focused", 30);
                // Each key goes separately, 100 ms apart, so the box handles every intermediate
                // value ("1", "16", …) as a user's typing would.
                Process.Start("xdotool", "type --delay 100 160000").WaitForExit();
                StartedApp.WaitFor(() => m_app.Invoke(() => limit.MaskBox.Text) == "160000", "the typed limit", 30);
                // OK is an item of the settings window's ribbon; Single throws if the caption is
                // missing or appears twice.
                m_app.Invoke(() => settings.Find<RibbonControl>().Items.Cast<DevExpress.XtraBars.BarItem>().Single(x => x.Caption == "OK").PerformClick());
                StartedApp.WaitFor(() => !m_app.Invoke(() => settings.Form.Visible), "the settings to close");
                // The settings are stored as JSON text in the settings table, keyed by the Models
                // context and the plug-in's name; {0} is passed as a query parameter.
                Assert.Contains("\"LimitElectric\":160000", DbManager.ExecuteScalar<string>("SELECT value FROM settings WHERE context = 'Models' AND name = {0}", "SamochodyLeasingKsiegowanieKHPlugin"));
            }
            finally
            {
                // Closing in finally keeps a failed assertion from leaving the list open for the
                // next tests.
                list.Close();
            }
        }

        [Fact]
        public void HrTerminal_ItsMenuShowsAtItsButton_AndRunsTheChosenItem()
        {
            // The HR window, which is closed in finally, and its menu page.
            var (window, page) = OpenHrMenu();
            try
            {
                // StartedApp.All searches the page's nested controls; Single fails the test unless
                // exactly one button reads Terminal.
                var terminal = StartedApp.All(page).OfType<Button>().Single(x => x.Text == "Terminal");
                m_app.Invoke(terminal.PerformClick);
                ToolStripDropDown menu = null;
                // The drop-down is polled because it can appear after the click returns; ShownMenu
                // reads the tool strip list, so it runs on the UI thread.
                StartedApp.WaitFor(() => (menu = m_app.Invoke(ShownMenu)) != null, "the menu");
                Assert.Equal(new[] { "PueZusImportCheckConnection", "PueZusImportOpenOnline", "PueZusImportOpenOffline" }, m_app.Invoke(() => menu.Items.Cast<ToolStripItem>().Select(x => x.Text).ToList()));
                // The point (0, Height) in the button's own coordinates is its bottom-left corner,
                // so the menu must open directly below the button's left edge.
                Assert.Equal(m_app.Invoke(() => terminal.PointToScreen(new Point(0, terminal.Height))), m_app.Invoke(() => menu.Location));
                // The second item is PueZusImportOpenOnline; m_app.Message gives the text of the
                // message its click shows.
                Assert.Equal("PueZusImportOpenOnline: PUE ZUS nie jest dostępne w tej wersji modułu.", m_app.Message(() => menu.Items[1].PerformClick()));
            }
            finally
            {
                window.Close();
            }
        }

        [Fact]
        public void HrScreenNotInThisBuild_ShowsItsText()
        {
            var (window, page) = OpenHrMenu();
            try
            {
                // The loans report's button opens a screen of its own, which must show the text
                // that this build lacks it.
                var screen = m_app.Open(StartedApp.All(page).OfType<Button>().Single(x => x.Text == "Zestawienia: Pożyczki").PerformClick);
                Assert.Contains("Pożyczki: ekran nie wchodzi w skład tej wersji modułu.", screen.Texts);
                screen.Close();
            }
            finally
            {
                window.Close();
            }
        }

        [Fact]
        public void LeaveTab_ShowsItsSectionTitlesAndDayCounts()
        {
            // An event row with all column defaults, created only so that the page has a record to
            // show; RETURNING gives its new id.
            var id = DbManager.ExecuteScalar<int>("INSERT INTO tb_zdarzenia DEFAULT VALUES RETURNING zd_id");
            // The page provider is found by its export id; Single requires exactly one export
            // under it.
            var provider = GetExports<INativePageAppendProvider>("0C985D2A-B6B9-4177-A9AD-37F99A90EEAF").Single().Instance;
            // The page is created and shown inside a plain Form on the UI thread, docked to fill
            // it and set visible, so its controls are laid out and can be found.
            var host = m_app.Invoke(() =>
            {
                var form = new Form();
                var page = provider.CreatePage(DTManager.Default.GetDTByType<DTZdarzenie>(id));
                page.Dock = DockStyle.Fill;
                page.Visible = true;
                form.Controls.Add(page);
                form.Show();
                return form;
            });
            try
            {
                var groups = m_app.Invoke(() => StartedApp.All(host).OfType<GroupControl>().Select(x => x.Text).ToList());
                // The two group titles, in the order they are found in the control tree.
                Assert.Equal(new[] { "Planowany termin", "Wykorzystany urlop" }, groups);
                var texts = m_app.Invoke(() => StartedApp.All(host).OfType<FenraNix.UI.WinForms.Controls.Common.TextControl>().Select(x => x.Text).ToList());
                // Of the page's text controls, exactly two carry text: the day counts.
                Assert.Equal(2, texts.Count(x => x.Length > 0));
            }
            finally
            {
                m_app.Invoke(host.Close);
            }
        }

        [Fact]
        public void ComplaintsRecordBrowser_ItsButtonBarRefreshesAndConfirms()
        {
            // The browser of the complaints plug-in (loaded from modules/), of no rows, counting
            // the reads of its rows.
            var plugin = AppDomain.CurrentDomain.GetAssemblies().Single(x => x.GetName().Name == "ReklamacjePlugin");
            var row = plugin.GetType("ReklamacjePlugin.Models.Tables.TableAttachment");
            var reads = 0;
            // Counts each call of the refresh delegate built below.
            Action read = () => reads++;
            // Four parameters typed as the browser's refresh delegate expects them; the body never
            // uses them.
            var parameters = new[] { typeof(string), typeof(int), typeof(DateTime), typeof(DateTime) }.Select(Expression.Parameter).ToArray();
            // Compiles a Func<string, int, DateTime, DateTime, TableAttachment[]> that calls read
            // and then returns an empty array, so each row read is counted and the list stays
            // empty.
            var refresh = Expression.Lambda(typeof(Func<,,,,>).MakeGenericType(typeof(string), typeof(int), typeof(DateTime), typeof(DateTime), row.MakeArrayType()),
                Expression.Block(Expression.Invoke(Expression.Constant(read)), Expression.NewArrayBounds(row, Expression.Constant(0))), parameters).Compile();
            // RecordBrowserVM`2 is closed over the attachment row type and string, and given the
            // name "vm", 0, the refresh delegate and two true flags.
            var browser = Activator.CreateInstance(plugin.GetType("ReklamacjePlugin.UI.VM.RecordBrowserVM`2").MakeGenericType(row, typeof(string)), "vm", 0, refresh, true, true);
            // Instance holds the window made for the browser; it is set before ShowDialog, which
            // blocks until the window closes, so both run inside m_app.Open.
            var instance = browser.GetType().GetProperty("Instance");
            var window = m_app.Open(() =>
            {
                instance.SetValue(browser, AllarenUIManager.CreateDynamicWindow(browser));
                ((AllarenUIManager.IDynamicWindow)instance.GetValue(browser)).ShowDialog();
            });
            try
            {
                // Its date range shows whole dates.
                Assert.Contains(((DateTime)browser.GetType().GetProperty("DateFrom").GetValue(browser)).ToString("d"), window.Texts);
                // The button bar is the flow panel that holds buttons.
                var buttons = window.Find<FlowLayoutPanel>(x => x.Controls.OfType<Button>().Any());
                Assert.Equal(new[] { "Odśwież", "Ok" }, m_app.Invoke(() => buttons.Controls.OfType<Button>().Select(x => x.Text).ToList()));
                // Its bar (Alignment = End) ends where the list above it ends.
                Control rows = window.Find<GridControl>(), ok = m_app.Invoke(() => buttons.Controls.OfType<Button>().Last());
                // The Ok button's right edge may sit up to 10 pixels left of the grid's right
                // edge, and never beyond it.
                Assert.InRange(m_app.Invoke(() => rows.RectangleToScreen(rows.ClientRectangle).Right - ok.RectangleToScreen(ok.ClientRectangle).Right), 0, 10);
                m_app.Invoke(buttons.Controls.OfType<Button>().First().PerformClick);
                // The expected count of 2 is one earlier read plus the read from the Odśwież
                // click.
                StartedApp.WaitFor(() => reads == 2, "the rows read again", 30);
                m_app.Invoke(buttons.Controls.OfType<Button>().Last().PerformClick);
                StartedApp.WaitFor(() => !m_app.Invoke(() => window.Form.Visible), "the browser to close", 30);
            }
            finally
            {
                window.Close();
            }
        }

        /// <summary>
        /// The HR module's window (as the app opens a module) and its menu page, opened by its link.
        /// </summary>
        private (StartedApp.OpenWindow window, Control page) OpenHrMenu()
        {
            // Opens the HR module's window by its module id; m_app.Dialog then gives the window
            // that appears.
            m_app.Run(() => Zalledor.App.Windows.AllarenAppWindowManager.ShowModuleWindow("6c0b1d5e-3f2a-4b8e-9d71-2a4e5f8c9b10"));
            var window = m_app.Dialog();
            var link = window.Find<LinkLabel>(x => x.Text == "UnaHr menu");
            // OnLinkClicked is protected, so it is called by reflection with the label's first
            // link; this raises LinkClicked as a mouse click would.
            m_app.Invoke(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
            Control page = null;
            // The page is the control that is not a LinkLabel, has the link's text and holds at
            // least one button; it is polled because it is built after the click.
            StartedApp.WaitFor(() => (page = window.Find<Control>(x => !(x is LinkLabel) && x.Text == "UnaHr menu" && StartedApp.All(x).OfType<Button>().Any())) != null, "the menu page");
            return (window, page);
        }

        /// <summary>
        /// The menu shown (Mono keeps the tool strips it made in ToolStripManager's list).
        /// </summary>
        private static ToolStripDropDown ShownMenu() =>
            ((List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                .Select(x => x.Target).OfType<ContextMenuStrip>().FirstOrDefault(x => x.Visible);

        [Fact]
        public void LeaveTab_ADateTypedKeyByKey_IsStoredOnceAsTyped()
        {
            // A leave request of 17-21.12.2026 at its first stage (its dates can be changed) and
            // its employee's request in January: a date taken before its typing is done (18.1 is
            // 18.01.2026) pulls the start back over January, which the plug-in refuses.
            var provider = GetExports<INativePageAppendProvider>("0C985D2A-B6B9-4177-A9AD-37F99A90EEAF").Single().Instance;
            // A procedure with two stages, ordered 1 and 2 by generate_series; the query returns
            // the procedure's id.
            var procedure = DbManager.ExecuteScalar<int>("WITH p AS (INSERT INTO tb_procedury (pr_nazwa) VALUES ('Urlop') RETURNING pr_id), "
                + "e AS (INSERT INTO tb_proceduryetapy (pe_idprocedury, pe_kolejnosc) SELECT pr_id, k FROM p, generate_series(1, 2) k) SELECT pr_id FROM p");
            // The plug-in's settings type is taken from the provider's own assembly.
            var settings = provider.GetType().Assembly.GetType("UrlopPlugin.PluginSettings");
            var model = Activator.CreateInstance(settings);
            settings.GetProperty("VacationProcedureId").SetValue(model, procedure);
            // The static Settings now names this procedure as the vacation procedure, so its
            // requests are the ones the leave tab treats as vacation requests.
            settings.GetProperty("Settings").SetValue(null, model);
            // Inserts a request of employee 92 at the procedure's first stage (the lowest
            // pe_kolejnosc) with the given dates, and returns its id.
            Func<DateTime, DateTime, int> request = (start, end) => DbManager.ExecuteScalar<int>("INSERT INTO tb_zdarzenia (zd_idprocedury, zd_idetapu, zd_idpracownika, zd_dataod, zd_datado) "
                + "SELECT pe_idprocedury, pe_id, 92, {1}, {2} FROM tb_proceduryetapy WHERE pe_idprocedury = {0} ORDER BY pe_kolejnosc LIMIT 1 RETURNING zd_id", procedure, start, end);
            // The earlier January request of the same employee.
            request(new DateTime(2026, 1, 12), new DateTime(2026, 1, 16));
            var dt = DTManager.Default.GetDTByType<DTZdarzenie>(request(new DateTime(2026, 12, 17), new DateTime(2026, 12, 21)));
            var host = m_app.Invoke(() =>
            {
                var form = new Form();
                var page = provider.CreatePage(dt);
                page.Dock = DockStyle.Fill;
                page.Visible = true;
                form.Controls.Add(page);
                form.Show();
                return form;
            });
            try
            {
                // The end box is found by its text, 21.12.2026 in the general ("g") date and time
                // format.
                var end = m_app.Invoke(() => StartedApp.All(host).OfType<DateEdit>().Single(x => x.Text == new DateTime(2026, 12, 21).ToString("g")));
                Process.Start("xdotool", "windowfocus --sync " + m_app.Invoke(() => host.Handle).ToInt64()).WaitForExit();
                m_app.Invoke(() => end.MaskBox.Focus());
                StartedApp.WaitFor(() => m_app.Invoke(() => end.MaskBox.Focused && end.MaskBox.SelectionLength == end.MaskBox.TextLength), "the end's box focused", 30);
                Process.Start("xdotool", "type --delay 100 18.12.2026").WaitForExit();
                StartedApp.WaitFor(() => m_app.Invoke(() => end.MaskBox.Text) == "18.12.2026", "the typed end", 30);
                // Until Enter, the typed date stays in the box; the record still holds 21.12.2026.
                Assert.Equal(new DateTime(2026, 12, 21), m_app.Invoke(() => dt.Record.DataDo));
                // Enter ends the typing: the date is stored, the start kept, no message shown.
                Process.Start("xdotool", "key Return").WaitForExit();
                StartedApp.WaitFor(() => m_app.Invoke(() => dt.Record.DataDo) == new DateTime(2026, 12, 18), "the end stored", 30);
                Assert.Equal(new DateTime(2026, 12, 17), m_app.Invoke(() => dt.Record.DataOd));
                // Any visible top-level form besides the main window and the host would be a
                // message the plug-in showed.
                Assert.Empty(m_app.Invoke(() => Application.OpenForms.Cast<Form>().Where(x => x.TopLevel && x != m_app.MainForm && x != host && x.Visible).Select(x => x.Text).ToList()));
            }
            finally
            {
                m_app.Invoke(host.Close);
            }
        }

        [Fact]
        public void LeaveTab_ItsDayCountFollowsADateChange()
        {
            // A vacation request (the first stage of the procedure the plug-in's settings name) has
            // its dates open to changes.
            var plugin = AppDomain.CurrentDomain.GetAssemblies().Single(x => x.GetName().Name == "UrlopPlugin");
            // A procedure with a single stage, which is therefore the first stage.
            var procedure = DbManager.ExecuteScalar<int>("WITH p AS (INSERT INTO tb_procedury (pr_nazwa) VALUES ('Zl urlop') RETURNING pr_id), "
                + "e AS (INSERT INTO tb_proceduryetapy (pe_idprocedury, pe_kolejnosc) SELECT pr_id, 1 FROM p) SELECT pr_id FROM p");
            var settings = plugin.GetType("UrlopPlugin.PluginSettings").GetProperty("Settings");
            // The current settings are kept so the finally block can put them back.
            var stored = settings.GetValue(null);
            var ours = Activator.CreateInstance(settings.PropertyType);
            settings.PropertyType.GetProperty("VacationProcedureId").SetValue(ours, procedure);
            settings.SetValue(null, ours);
            // The plug-in's helper creates a request for the procedure and returns its id.
            var id = (int)plugin.GetType("UrlopPlugin.Helpers.UrlopHelper").GetMethod("CreateNewAction").Invoke(null, new object[] { procedure });
            var provider = GetExports<INativePageAppendProvider>("0C985D2A-B6B9-4177-A9AD-37F99A90EEAF").Single().Instance;
            var host = m_app.Invoke(() =>
            {
                var form = new Form();
                var page = provider.CreatePage(DTManager.Default.GetDTByType<DTZdarzenie>(id));
                page.Dock = DockStyle.Fill;
                page.Visible = true;
                form.Controls.Add(page);
                form.Show();
                return form;
            });
            try
            {
                // Sorting the date boxes by their left edge on screen makes the first one the
                // start and the second one the end.
                var dates = m_app.Invoke(() => StartedApp.All(host).OfType<DateEdit>().OrderBy(x => x.RectangleToScreen(x.ClientRectangle).Left).ToList());
                // Monday to Wednesday: the end set after the start, which it follows.
                m_app.Invoke(() => dates[0].EditValue = new DateTime(2031, 7, 7));
                // Setting the start alone moves the end to the same date.
                Assert.Equal(new DateTime(2031, 7, 7), m_app.Invoke(() => dates[1].EditValue));
                m_app.Invoke(() => dates[1].EditValue = new DateTime(2031, 7, 9));
                // Monday 7 to Wednesday 9 July 2031 spans 7, 8 and 9 July, so 3 working days.
                Assert.Contains("Dni robocze urlopu: 3", m_app.Invoke(() => StartedApp.All(host).OfType<FenraNix.UI.WinForms.Controls.Common.TextControl>().Select(x => x.Text).ToList()));
            }
            finally
            {
                m_app.Invoke(host.Close);
                // Restores the settings the plug-in had before the test.
                settings.SetValue(null, stored);
            }
        }

        [Fact]
        public void ComplaintAttachments_OneDeleted_LeavesTheList()
        {
            // A complaint item with two attachments; their view placed in a page, as the app
            // places a plug-in's view (AllarenUIManager.CreateDynamicControl).
            var item = DbManager.ExecuteScalar<int>("INSERT INTO tg_planzlecen (pz_nazwa) VALUES ('Zl complaint') RETURNING pz_id");
            // Attachments are added through the app's attachments controller, each owned by the
            // complaint item (record type PozycjaReklamacji, id item).
            var api = Zalledor.Logic.ControllerService.GetController<Zalledor.Logic.Controllers.Media.ICZalaczniki>();
            foreach (var name in new[] { "a.pdf", "b.jpg" })
                api.DodajPlik(new Zalledor.Logic.DTO.Media.ZalacznikPlikNowyDTO { Nazwa = name, Wlasciciel = new Zalledor.Logic.DTO.TIDDTO { DataType = Zalledor.Logic.DTO.TypDanychRekordu.PozycjaReklamacji, ID = item }, Zawartosc = "AQID" });
            var plugin = AppDomain.CurrentDomain.GetAssemblies().Single(x => x.GetName().Name == "ReklamacjePlugin");
            // The attachments view model is built for the item's data record.
            var vm = Activator.CreateInstance(plugin.GetType("ReklamacjePlugin.UI.VM.ComplaintElementAttachmentsVM"), DTManager.Default.GetDTByType<DTPlanZlecenia>(item));
            var host = m_app.Invoke(() =>
            {
                var form = new Form();
                // CreateDynamicControl builds the view from the view model, as the app does for a
                // plug-in's view.
                var page = (Control)AllarenUIManager.CreateDynamicControl(vm);
                page.Dock = DockStyle.Fill;
                form.Controls.Add(page);
                form.Show();
                return form;
            });
            try
            {
                Assert.Equal(2, m_app.Rows(host).Count);
                // Focuses the first row; since b.jpg must be what remains, that row is a.pdf.
                m_app.Invoke(() => ((DevExpress.XtraGrid.Views.Base.ColumnView)StartedApp.All(host).OfType<GridControl>().Single().MainView).FocusedRowHandle = 0);
                // Usuń removes the focused attachment.
                m_app.Invoke(StartedApp.All(host).OfType<Button>().Single(x => x.Text == "Usuń").PerformClick);
                StartedApp.WaitFor(() => m_app.Rows(host).Count == 1, "the attachment to leave the list", 20);
                Assert.Equal("b.jpg", m_app.Rows(host).Single()["FileName"]);
            }
            finally
            {
                m_app.Invoke(host.Close);
            }
        }

        [Fact]
        public void ComplaintsRecordBrowser_ADateTypedAndItsOkClicked_IsTheDateTaken()
        {
            var plugin = AppDomain.CurrentDomain.GetAssemblies().Single(x => x.GetName().Name == "ReklamacjePlugin");
            var row = plugin.GetType("ReklamacjePlugin.Models.Tables.TableAttachment");
            var parameters = new[] { typeof(string), typeof(int), typeof(DateTime), typeof(DateTime) }.Select(Expression.Parameter).ToArray();
            // This refresh delegate only returns an empty array; nothing is counted.
            var refresh = Expression.Lambda(typeof(Func<,,,,>).MakeGenericType(typeof(string), typeof(int), typeof(DateTime), typeof(DateTime), row.MakeArrayType()),
                Expression.NewArrayBounds(row, Expression.Constant(0)), parameters).Compile();
            var browser = Activator.CreateInstance(plugin.GetType("ReklamacjePlugin.UI.VM.RecordBrowserVM`2").MakeGenericType(row, typeof(string)), "vm", 0, refresh, true, true);
            var instance = browser.GetType().GetProperty("Instance");
            var from = browser.GetType().GetProperty("DateFrom");
            var window = m_app.Open(() =>
            {
                instance.SetValue(browser, AllarenUIManager.CreateDynamicWindow(browser));
                ((AllarenUIManager.IDynamicWindow)instance.GetValue(browser)).ShowDialog();
            });
            try
            {
                // The start date typed into its box (the window not made active: no window manager
                // here), which keeps the focus while the ribbon's Ok is clicked: the date is taken
                // before the window closes.
                var box = window.Find<DateEdit>(x => x.Text == ((DateTime)from.GetValue(browser)).ToString("d"));
                m_app.Invoke(() => box.MaskBox.Focus());
                StartedApp.WaitFor(() => m_app.Invoke(() => box.MaskBox.Focused && box.MaskBox.SelectionLength == box.MaskBox.TextLength), "the start's box focused", 30);
                // --window sends the keys straight to the box's own window by its handle, with no
                // window focus needed.
                Process.Start("xdotool", "type --delay 100 --window " + m_app.Invoke(() => box.MaskBox.Handle).ToInt64() + " 01.06.2026").WaitForExit();
                StartedApp.WaitFor(() => m_app.Invoke(() => box.MaskBox.Text) == "01.06.2026", "the typed start", 30);
                // Ok is clicked while the box still holds the typed text and the focus.
                m_app.Invoke(() => window.Find<RibbonControl>().Items.Cast<DevExpress.XtraBars.BarItem>().Single(x => x.Caption == "Ok").PerformClick());
                StartedApp.WaitFor(() => !m_app.Invoke(() => window.Form.Visible), "the browser to close", 30);
                // Read after the window closes: DateFrom must hold the typed 1 June 2026.
                Assert.Equal(new DateTime(2026, 6, 1), from.GetValue(browser));
            }
            finally
            {
                window.Close();
            }
        }
    }
}
