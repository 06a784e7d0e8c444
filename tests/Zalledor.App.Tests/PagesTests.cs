/*
 * Exercises report pages, the ZakladkaRaportowa entries of ListReportManager.Pages that open as
 * desktop windows, through their commands, ribbon, grid and list settings in the shared started
 * app. AddPage gives a page the next free ID and registers it. It opens the page through OpenPage,
 * which refreshes the desktop's window provider so the new page is offered, and builds the page's
 * commands owned by its window. Tests run those commands directly, through UIManager.ExecuteAsync,
 * or by real X input sent with xdotool. Stored settings are keyed by the page ID, which a later
 * page can take, so most tests remove their page and reset what they stored in a finally block.
 * Restart tests go through AccountTests.Restart with an office switch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DevExpress.XtraCharts;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using ELMEVEX.App.Windows;
using ELMEVEX.App.Windows.Toolboxes;
using FenraNix.Reports.UI;
using FenraNix.UI;
using Xunit;
using Zalledor.App.Attributes;
using Zalledor.App.Commands;
using Zalledor.App.Commands.Pages;
using Zalledor.App.Commands.Pages.Export;
using Zalledor.App.Commands.View.Lists;
using Zalledor.App.Providers;
using Zalledor.App.Windows.Documents;
using Zalledor.Data.DB;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.Services.Printing;
using Zalledor.Services.Reports;
using Zalledor.UI.Reports;
using Zalledor.UI.Reports.Commands;
using Zalledor.UI.Reports.Controls;
using Zalledor.UI.Reports.ViewModels;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The commands of a report page window (its tab, list and view menus) in the started app,
    /// over a page listing the app's settings table.
    /// </summary>
    [Collection("App")]
    public class PagesTests
    {
        /// <summary>
        /// The app shared by the collection's tests; windows, commands and dialogs are reached
        /// through it.
        /// </summary>
        private readonly StartedApp m_app;

        public PagesTests(StartedApp app) => m_app = app;

        [Fact]
        public void AReportPagesCommandsSaveAndLoadItsLayout_PrintItsRows_AndNameScreensNotHere()
        {
            // Kept so the desktop's window list can be checked after the page closes.
            var desktop = m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop);
            // The Settings view lists the app's settings table, whose own rows this test then
            // writes to.
            var page = AddPage("Zlrep settings", "Settings", out var window, out var commands);
            var control = m_app.Invoke(() => (ReportPageControl)window.Content);
            // Single throws unless the page's commands hold exactly one command of the type.
            T Command<T>() => commands.OfType<T>().Single();

            // Save layout to the database (as the page's menu runs it), then the default layout,
            // then the one saved.
            m_app.Invoke(() => UIManager.ExecuteAsync(control, Command<SaveListReportStateToDbCommand>().ExecuteWithResult())).GetAwaiter().GetResult();
            // The stored layout lies in the ReportPages context under a name that starts with the
            // page's ID and a slash, for example "42/...".
            Assert.Contains("GridContext", DbManager.ExecuteScalar<string>("SELECT value FROM settings WHERE context = 'ReportPages' AND name LIKE {0}", page.ID + "/%"));
            var saved = control.GridContext;
            m_app.Run(Command<LoadDefaultListReportStateCommand>().Execute);
            // Loading the default layout puts a new GridContext object in place of the saved one.
            Assert.NotSame(saved, control.GridContext);
            Assert.Null(m_app.Invoke(() => Command<LoadListReportStateFromDbCommand>().ExecuteWithResult()));
            // The load from the database keeps the Settings view.
            Assert.Equal("Settings", control.GridContext.ViewName);

            // The print source of the list holds its rows (the settings just saved among them).
            var file = Path.Combine(Path.GetTempPath(), "zlprint_" + Guid.NewGuid().ToString("N") + ".txt");
            // Refreshing first makes the list hold the ReportPages row just saved.
            m_app.Run(Command<RefreshListReportCommand>().Execute);
            m_app.Run(() =>
            {
                // The print source is built from the page's control and exported as plain text;
                // the using block disposes it.
                using (var document = ListReportPrintingManager.CreatePrintSourceFromControl(new ListReportControlInfo(control, control)))
                    document.Export(PrintDocumentExportFormat.Txt, file);
            });
            var text = File.ReadAllText(file);
            // The file is deleted before the assertion, so a failure leaves none behind.
            File.Delete(file);
            Assert.Contains("ReportPages", text);

            // The list's settings window.
            var settings = m_app.Open(Command<ShowListReportSettingsCommand>().Execute);
            // The list settings window is titled Settings.
            Assert.Equal("Settings", settings.Title);
            settings.Close();

            // The print templates are a screen of the old core.
            Assert.Contains("is not available", m_app.Message(Command<PrintOrExportListReportWithTemplateCommand>().Execute));

            // The window's caption is the page's Nazwa.
            Assert.Equal(page.Nazwa, window.Caption);
            // Exactly one report-page window is on the desktop.
            Assert.Single(desktop.Windows.Where(x => x.Identity.Definition is ReportPageWindowDefinition));
            // The default instance can be copied, not removed.
            Assert.True(m_app.Invoke(() => Command<CopyDocumentCommand>().Status.IsVisible));
            Assert.False(m_app.Invoke(() => Command<RemoveDocumentCommand>().Status.IsVisible));

            // The page is taken out of the pages first, so the provider's refresh after the window
            // closes no longer offers it.
            ListReportManager.Pages.Remove(page);
            m_app.Run(() =>
            {
                window.Close();
                ((IAllarenAppWindowProviderRefreshSupport)desktop.WindowsProvider).Refresh();
            });
            // Closed (as the tab's delete closes it): it leaves the desktop.
            Assert.True(window.IsClosed);
            Assert.DoesNotContain(window, desktop.Windows);
        }

        [Fact]
        public void AReportPageAddedAndRenamedInItsList_OutlivesARestart_AndDeletedDoesNot()
        {
            // Restarted by switching to a branch office and back (as the Account tests do).
            DbManager.ExecuteNonQuery("INSERT INTO tb_firma (fm_index, fm_idcentrali, fm_idindextab, fm_nazwaskr, fm_flagacentr) VALUES (11, 11, 2, 'CENTRALA2', 1), (12, 1, 1, 'ODDZIAL', 0) ON CONFLICT DO NOTHING");
            // True while the desktop's window provider offers a report-page window with the
            // caption.
            bool Offered(string caption) => m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop.WindowsProvider.GetIdentities().Any(x => x.Definition is ReportPageWindowDefinition && x.Definition.Caption == caption));

            // The page is added through the list's view model, so it is stored as the list stores
            // it, not only kept in memory.
            var list = new ReportPageListViewModel();
            list.Add();
            // Kept so that after the restart the page loaded by the same ID can be shown to be a
            // different object.
            var page = list.FocusedPage.Page;
            list.FocusedPage.Name = "Zlrep restart";
            // The restart switches the office, clicking Zmień in the window that switch shows.
            AccountTests.Restart<Commands.Menu.Account.SwitchCompanyOfficeCommand>(m_app, w => AccountTests.Click(m_app, w, "Zmień"));
            var loaded = ListReportManager.GetPage(page.ID);
            Assert.NotSame(page, loaded);
            // After the restart the loaded page has the name and the Lista template source.
            Assert.Equal(("Zlrep restart", ZakladkaRaportowaZrodloSzablonu.Lista), (loaded.Nazwa, loaded.ZrodloSzablonuTyp));
            Assert.True(Offered("Zlrep restart"));

            // A new view model is made after the restart; its Pages wrap the pages loaded, and the
            // row for the loaded page is focused.
            list = new ReportPageListViewModel();
            list.FocusedPage = list.Pages.Single(x => x.Page == loaded);
            // Delete removes the focused page; after another restart it can be neither loaded nor
            // offered.
            list.Delete();
            AccountTests.Restart<Commands.Menu.Account.SwitchCompanyOfficeCommand>(m_app, w => AccountTests.Click(m_app, w, "Zmień"));
            Assert.Null(ListReportManager.GetPage(page.ID));
            Assert.False(Offered("Zlrep restart"));
        }

        [Fact]
        public void AReportPageAddedInItsList_IsInMyPagesAtOnce_OpensFromIt_AndDeletedIsGone()
        {
            var desktop = m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop);
            // The control of the desktop's navigation menu toolbar, whose groups hold the windows
            // offered.
            var menu = m_app.Invoke(() => ((NavMenuToolbar)desktop.Windows.Single(x => x.Identity.Definition is NavMenuToolbarDefinition).Content).Control);
            // The group of the desktop's menu that shows the item, and the item's link.
            (string group, LinkLabel link) Item(string caption) => m_app.Invoke(() =>
            {
                // Every group is expanded before searching, so a link in a collapsed group is also
                // searched.
                foreach (var g in menu.Groups)
                    g.Expanded = true;
                // The caption of the first group with an item of that caption and the link of that
                // caption; each is null when not found.
                return (menu.Groups.FirstOrDefault(g => g.Items.Any(x => x.Caption == caption))?.Caption, StartedApp.All((Control)menu).OfType<LinkLabel>().FirstOrDefault(x => x.Text == caption));
            });

            var list = new ReportPageListViewModel();
            // Added through the list's view model without refreshing anything, so the menu has to
            // pick the page up on its own.
            list.Add();
            list.FocusedPage.ViewName = "Settings";
            list.FocusedPage.Name = "Zlrep menu";
            // Polled for up to 30 seconds, since the menu is updated asynchronously.
            StartedApp.WaitFor(() => Item("Zlrep menu").link != null, "the page in the menu", 30);
            // The group caption is compared after Trim.
            Assert.Equal("Moje zakładki", Item("Zlrep menu").group.Trim());
            // Each window once: the menu shown again holds no item of before twice.
            var items = m_app.Invoke(() => StartedApp.All((Control)menu).OfType<LinkLabel>().Select(x => x.Text).ToList());
            // Distinct keeps the first of each text in order, so the two lists are equal only when
            // no link text appears twice.
            Assert.Equal(items.Distinct(), items);
            var link = Item("Zlrep menu").link;
            // OnLinkClicked is protected, so it is invoked by reflection with the link's first
            // Link, as a click on it would raise.
            m_app.Run(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
            // The window the link opened is the desktop's active one.
            var window = m_app.Invoke(() => desktop.ActiveWindow);
            Assert.Equal("Zlrep menu", window.Caption);
            Assert.IsType<ReportPageControl>(m_app.Invoke(() => window.Content));
            // Its list's own handlers (of the list's focus, of its add) are no buttons of it.
            Assert.Empty(m_app.Invoke(() => StartedApp.All(m_app.MainForm).OfType<Button>().Where(x => x.Text == "OnListGotFocus" || x.Text == "OnAdd").ToList()));

            m_app.Run(window.Close);
            // The page is deleted only after its window has closed; its link must then leave the
            // menu.
            list.Delete();
            StartedApp.WaitFor(() => Item("Zlrep menu").link == null, "the deleted page to leave the menu", 30);
        }

        [Fact]
        public void AClientsPage_PrintsThroughThePreviewToPdfAndText_EveryColumnInPlace()
        {
            // Two clients, the second with a null name, so empty cells have to keep their columns
            // in the exports.
            DbManager.ExecuteNonQuery("INSERT INTO tb_klient (k_nazwa, k_miejscowosc) VALUES ('Zlrep A', 'Sopot'), (NULL, 'Gdynia')");
            var page = AddPage("Zlrep clients", "Tb_klient", out var window, out var commands);
            T Command<T>() => commands.OfType<T>().Single();
            // Refreshes the list so its rows include the clients just inserted.
            m_app.Run(Command<RefreshListReportCommand>().Execute);
            string Export(Action open, string name)
            {
                // Exported files go into the app's folder under the given name.
                var file = Path.Combine(m_app.Folder, name);
                // The action opens a file picker; the file chosen there is where the export is
                // written.
                m_app.Open(open).ChooseFile(file);
                // Written on the app's thread once the picker has closed.
                StartedApp.WaitFor(() => File.Exists(file), file);
                // An empty Run on the app's thread, so the file is read after that thread has come
                // back to it.
                m_app.Run(() => { });
                return file;
            }

            // The preview of the list's document, exported from it to PDF and to text: an empty
            // name and county stay empty cells, the town stays under its column.
            var preview = m_app.Open(Command<PrintOrExportListReportCommand>().Execute);
            Assert.Equal("Preview", preview.Title);
            var export = preview.Find<Button>(x => x.Text == "Export");
            // A PDF export starts with %PDF.
            Assert.StartsWith("%PDF", File.ReadAllText(Export(() => export.PerformClick(), "clients.pdf")));
            var lines = File.ReadAllLines(Export(() => export.PerformClick(), "clients.txt")).Select(x => x.Split('\t')).ToList();
            preview.Close();
            // The position of the town column in the header, for example 5.
            var town = Array.IndexOf(lines[0], "k_miejscowosc");
            // Takes the cells after the first up to and including the town. With town = 5 these
            // are cells 1 to 5: empty name, two zeros, empty county and Gdynia under its own
            // column.
            Assert.Equal(new[] { "", "0", "0", "", "Gdynia" }, lines.Single(x => x.Contains("Gdynia")).Skip(1).Take(town));

            // The list's grid, once it shows its rows, exported to a sheet (as data and as it
            // looks): each column of the page (in the grid's order) with its cells, a fractional
            // number's with its column's two decimals; its charts window opens on the grid's data.
            IEnumerable<string> Cells(List<string[]> table) => table[0].Select((x, i) => x + "=" + table.Single(r => r.Contains("Gdynia"))[i]).OrderBy(x => x);
            // Pairs each header with the Gdynia row's cell below it as "name=value" and sorts the
            // pairs, so both exports are compared pair by pair.
            var grid = m_app.Invoke(() => (GridControl)((ReportPageControl)window.Content).ListControl);
            // Waits for more than one row in the grid's view before exporting.
            StartedApp.WaitFor(() => m_app.Invoke(() => ((GridView)grid.MainView).RowCount) > 1, "the grid's rows");
            // Both the plain and the WYSIWYG Excel exports are checked the same way, each to a
            // file named after its command.
            foreach (var command in new AllarenAppCommand[] { Command<ExportListReportToExcelCommand>(), Command<ExportListReportToExcelAsWysiwygCommand>() })
                using (var zip = ZipFile.OpenRead(Export(command.Execute, command.GetType().Name + ".xlsx")))
                {
                    // Reads sheet1.xml from the exported zip; every row element becomes an array
                    // of its cells' text values.
                    var rows = XDocument.Load(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).Descendants().Where(x => x.Name.LocalName == "row").Select(x => x.Elements().Select(c => c.Value).ToArray()).ToList();
                    // The text export's pairs are the expectation, with ",00" appended to each
                    // k_geo value: a "k_geo…=0" pair is expected as "k_geo…=0,00".
                    Assert.Equal(Cells(lines).Select(x => x.StartsWith("k_geo") ? x + ",00" : x), Cells(rows));
                }
            m_app.Open(Command<ShowListReportChartsCommand>().Execute).Close();
            // The charts window is opened and closed through Open, and the chart dialog is then
            // taken from m_app.Dialog.
            var chart = m_app.Dialog();
            // The chart reads the same data source object as the grid.
            Assert.Same(m_app.Invoke(() => grid.DataSource), chart.Find<ChartControl>().DataSource);
            chart.Close();

            ListReportManager.Pages.Remove(page);
            m_app.Run(window.Close);
        }

        [Fact]
        public void AnActivePagesCommandsAreOnTheMainWindowsRibbon_AndGoWhenItsTabsCloseButtonClosesIt()
        {
            var page = AddPage("Zlrep ribbon", "Settings", out var window, out var commands);
            // The print command's caption is what the ribbon shows for it.
            var print = m_app.Invoke(() => commands.OfType<PrintOrExportListReportCommand>().Single().Caption);
            // The buttons a person sees on the main window's bars (none only in an overflow list).
            List<ToolStripItem> Buttons() => m_app.Invoke(() => StartedApp.All(m_app.MainForm).OfType<ToolStrip>().Where(x => x.Visible)
                .SelectMany(x => x.Items.Cast<ToolStripItem>()).Where(x => x.Visible && x.Placement == ToolStripItemPlacement.Main).ToList());
            // True while the print command's button is on the main window's bars.
            bool Shown() => Buttons().Any(x => x.Text == print);

            // On the ribbon's page of the command tree's group of pages (Fold), shown by its tab.
            StartedApp.WaitFor(() => Buttons().Any(x => x.Text == Zalledor.ResourcesClasses.Names.Fold), "the page's ribbon pages", 20);
            // The last Fold item is clicked to show that ribbon page.
            m_app.Run(Buttons().Last(x => x.Text == Zalledor.ResourcesClasses.Names.Fold).PerformClick);
            StartedApp.WaitFor(Shown, "the page's commands on the ribbon", 20);
            // Removed from the pages before its tab is closed, as the other tests' cleanup does.
            ListReportManager.Pages.Remove(page);
            // The close button beside the page's tab.
            var close = m_app.Invoke(() => Buttons().Single(x => x.Text == "×" && x.Owner.Items[x.Owner.Items.IndexOf(x) - 1].Text == page.Nazwa));
            m_app.Run(close.PerformClick);
            StartedApp.WaitFor(() => window.IsClosed, "the page's window to close", 20);
            StartedApp.WaitFor(() => !Shown(), "the closed page's commands to go", 20);
            // The page's tab is gone from the bars, not only its commands.
            Assert.DoesNotContain(Buttons(), x => x.Text == page.Nazwa);
        }

        [Fact]
        public void AReportPagesColumnWidthSavedFromItsMenu_ComesBackWhenThePageOpensAgain()
        {
            var page = AddPage("Zlrep layout", "Settings", out var window, out var commands);
            // Column 1 of the page's grid view, read anew each time, so after reopening it belongs
            // to the new window.
            GridColumn Column() => m_app.Invoke(() => ((GridView)((GridControl)((ReportPageControl)window.Content).ListControl).MainView).Columns[1]);
            m_app.Run(() => Column().Width = 123);
            // Saves the layout through its command as the page's menu does; GetResult waits for
            // the save.
            m_app.Invoke(() => UIManager.ExecuteAsync(window.Content, commands.OfType<SaveListReportStateToDbCommand>().Single().ExecuteWithResult())).GetAwaiter().GetResult();
            m_app.Run(window.Close);

            // Reopened by its name, the page must load the stored width of 123.
            window = OpenPage(page.Nazwa);
            Assert.Equal(123, Column().Width);

            ListReportManager.Pages.Remove(page);
            m_app.Run(window.Close);
        }

        [Fact]
        public void ReportPages_AddHighlightsTheNewRow_AndDeleteDeletesTheRowHighlighted_AlsoByItsHeader()
        {
            // Opens the report pages' list dialog.
            var dialog = m_app.Open(m_app.Command<Commands.General.AddListReportCommand>().Execute);
            var grid = dialog.Find<DataGridView>();
            // The Name cell of each of the dialog's rows.
            string[] Names() => m_app.Rows(dialog.Form).Select(x => x["Name"]).ToArray();
            void Press(string caption) => m_app.Invoke(() => dialog.Find<DevExpress.XtraEditors.SimpleButton>(x => x.Text == caption).PerformClick());
            // The names before adding; their count is the index of the first new row.
            var names = Names();
            Press("Add");
            // With n rows already listed, the new row is at index n and must become the current
            // row.
            StartedApp.WaitFor(() => m_app.Invoke(() => grid.CurrentRow?.Index) == names.Length, "the new row highlighted", 10);
            // The page just added is the last in ListReportManager.Pages; it is the one the first
            // Delete must remove.
            var first = ListReportManager.Pages.Last();
            Press("Add");
            StartedApp.WaitFor(() => m_app.Invoke(() => grid.CurrentRow?.Index) == names.Length + 1, "the second new row highlighted", 10);

            // A real click on the first new row's header (the grey cell at its left).
            var row = m_app.Invoke(() => grid.RectangleToScreen(grid.GetRowDisplayRectangle(names.Length, false)));
            // Clicks halfway across the row header and halfway down the row, so the click selects
            // the row by its header.
            System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {row.X + grid.RowHeadersWidth / 2} {row.Y + row.Height / 2} click 1").WaitForExit();
            StartedApp.WaitFor(() => m_app.Invoke(() => grid.Rows[names.Length].Selected), "the clicked row highlighted", 10);
            // Delete acts on the row highlighted, so the first new page leaves the pages though
            // the second was added later.
            Press("Delete");
            Assert.DoesNotContain(first, ListReportManager.Pages);
            Press("Delete");
            // The second Delete removes the other new row, and the names are as at the start.
            Assert.Equal(names, Names());
            dialog.Close();
        }

        [Fact]
        public void AReportPagesCellClicked_ShowsNoError()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_klient (k_nazwa) VALUES ('Zlrep click')");
            var page = AddPage("Zlrep click", "Tb_klient", out var window, out _);
            // The page's list control holds exactly one DataGridView.
            var grid = m_app.Invoke(() => StartedApp.All((Control)((ReportPageControl)window.Content).ListControl).OfType<DataGridView>().Single());
            // A current cell exists once the page has shown its rows.
            StartedApp.WaitFor(() => m_app.Invoke(() => grid.CurrentCell != null), "the list's rows", 20);
            // Counts the open forms before the click; an error window would add one.
            var windows = m_app.Invoke(() => Application.OpenForms.Count);

            // A real click into the cell focused as the page opened.
            var cell = m_app.Invoke(() => grid.RectangleToScreen(grid.GetCellDisplayRectangle(grid.CurrentCell.ColumnIndex, grid.CurrentCell.RowIndex, false)));
            // A real left click in the middle of the focused cell.
            System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {cell.X + cell.Width / 2} {cell.Y + cell.Height / 2} click 1").WaitForExit();
            // Its handling (the error shown when it fails) given time.
            System.Threading.Thread.Sleep(2000);
            // After the sleep, an empty Run lets the app's thread reach this point before the
            // forms are counted again.
            m_app.Run(() => { });
            Assert.Equal(windows, m_app.Invoke(() => Application.OpenForms.Count));

            // The page is removed before its window is closed, as in the other tests.
            ListReportManager.Pages.Remove(page);
            m_app.Run(window.Close);
        }

        [Fact]
        public void AReportPagesListFillsItsPage()
        {
            var page = AddPage("Zlrep filled", "Tb_klient", out var window, out _);
            var grid = m_app.Invoke(() => (Control)((ReportPageControl)window.Content).ListControl);
            // The page: the main window's dock page the list's view is shown in. The list is as
            // wide as it but the margins, and as much higher as the main window is made.
            var host = DockPageOf(grid);
            // Up to 12 px of the page's width may go to margins.
            StartedApp.WaitFor(() => m_app.Invoke(() => host.ClientSize.Width - grid.Width <= 12), "the list as wide as its page", 20);
            var height = m_app.Invoke(() => grid.Height);
            m_app.Run(() => m_app.MainForm.Height += 100);
            // The list must grow by exactly the 100 px the main window grew.
            StartedApp.WaitFor(() => m_app.Invoke(() => grid.Height) == height + 100, "the list to grow with its page", 20);
            // The main window is restored to its height for later tests.
            m_app.Run(() => m_app.MainForm.Height -= 100);

            ListReportManager.Pages.Remove(page);
            m_app.Run(window.Close);
        }

        [Fact]
        public void AReportPagesHeaderClickedTwice_ShowsItsRowsUpThenDown_AndItsColumnMenuSortsThem()
        {
            // Five clients whose towns are numbered in a different order than the names: A 5, B 4,
            // C 2, D 3, E 1.
            DbManager.ExecuteNonQuery("INSERT INTO tb_klient (k_nazwa, k_miejscowosc) VALUES ('Zlrep sort C', 'Zlrep town 2'), ('Zlrep sort A', 'Zlrep town 5'), ('Zlrep sort E', 'Zlrep town 1'), ('Zlrep sort B', 'Zlrep town 4'), ('Zlrep sort D', 'Zlrep town 3')");
            var page = AddPage("Zlrep sort", "Tb_klient", out var window, out _);
            try
            {
                var list = m_app.Invoke(() => (Control)((ReportPageControl)window.Content).ListControl);
                var grid = m_app.Invoke(() => StartedApp.All(list).OfType<DataGridView>().Single());
                // Keeps the names that start with "Zlrep sort " (11 characters), takes the letter
                // after that prefix, and joins the letters with commas, for example "A,B,C,D,E".
                string Names() => string.Join(",", m_app.Rows(list).Select(x => x["K_nazwa"]).Where(x => x?.StartsWith("Zlrep sort ") == true).Select(x => x.Substring(11)));
                // A length of 9 means all five letters and their four commas are listed.
                StartedApp.WaitFor(() => Names().Length == 9, "the page's rows", 20);
                // Real clicks on a column's header, with the button given.
                DataGridViewColumn Column(string field) => grid.Columns.Cast<DataGridViewColumn>().Single(x => ((GridColumn)x.Tag).FieldName == field);
                void Press(string field, int button)
                {
                    // Row index -1 gives the header cell's rectangle.
                    var header = m_app.Invoke(() => grid.RectangleToScreen(grid.GetCellDisplayRectangle(Column(field).Index, -1, false)));
                    // xdotool button 1 is the left button and 3 the right one, which opens the
                    // column's menu.
                    System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {header.X + header.Width / 2} {header.Y + header.Height / 2} click {button}").WaitForExit();
                }
                // The arrows the headers show.
                string Arrows() => m_app.Invoke(() => string.Join(",", grid.Columns.Cast<DataGridViewColumn>().Where(x => x.HeaderCell.SortGlyphDirection != SortOrder.None).Select(x => ((GridColumn)x.Tag).FieldName + " " + x.HeaderCell.SortGlyphDirection)));
                // A header click: the rows in the order of the page's SQL.
                void Click(string field, string order)
                {
                    Press(field, 1);
                    StartedApp.WaitFor(() => Names() == order, "the rows ordered " + order, 20);
                }
                // The column's menu, its item clicked: the grid's own sort.
                void Sort(string field, string item, string order)
                {
                    Press(field, 3);
                    ChooseInMenu(field, item);
                    StartedApp.WaitFor(() => Names() == order, "the rows ordered " + order, 20);
                }
                // A first click on the name header sorts A to E; the second reverses it.
                Click("K_nazwa", "A,B,C,D,E");
                Click("K_nazwa", "E,D,C,B,A");
                // Descending by town is A (5), B (4), D (3), C (2), E (1).
                Sort("K_miejscowosc", "Sort Descending", "A,B,D,C,E");
                Assert.Equal("K_miejscowosc Descending", Arrows());
                Sort("K_nazwa", "Sort Ascending", "A,B,C,D,E");
                Assert.Equal("K_nazwa Ascending", Arrows());
                // A header click after it sorts by its column, and no arrow stays.
                Click("K_miejscowosc", "E,C,D,B,A");
                Assert.Equal("", Arrows());
                // The page's column list, which its settings store and its query reads, holds
                // each column once.
                var columns = m_app.Invoke(() => ((ReportPageControl)window.Content).GridContext.SectionData.Select(x => x.ColumnLocation).ToList());
                Assert.Equal(grid.ColumnCount, columns.Distinct().Count());
                // Equal distinct and total counts mean no column is listed twice, and both equal
                // the grid's column count.
                Assert.Equal(grid.ColumnCount, columns.Count);
            }
            finally
            {
                ListReportManager.Pages.Remove(page);
                m_app.Run(window.Close);
            }
        }

        [Fact]
        public void AReportPagesListSettings_ShowFiltersOrderAndSettingsTabs_AndWhatIsSetThereIsThePagesOnceClosed()
        {
            // The page's control is kept to compare its GridContext with what the settings window
            // shows.
            var page = AddPage("Zlrep list settings", "Tb_klient", out var window, out var commands);
            var control = m_app.Invoke(() => (ReportPageControl)window.Content);

            // The page's List settings as its ribbon opens them: a tab of each view, captioned by
            // its text; the filters' designer shows the page's filter, the order list its menu.
            var settings = m_app.Open(commands.OfType<ShowListReportSettingsCommand>().Single().Execute);
            var tabs = settings.Find<DevExpress.XtraTab.XtraTabControl>();
            // The settings window's tabs, in order, are Filters, Order and Settings.
            Assert.Equal("Filters,Order,Settings", m_app.Invoke(() => string.Join(",", tabs.TabPages.Select(x => x.Text))));
            // The filter designer shows the page's own SectionFilter object, not a copy.
            Assert.Same(control.GridContext.SectionFilter, m_app.Invoke(() => settings.Find<FenraNix.Reports.UI.WinForms.FilterDesignerControl>().Filter));
            m_app.Invoke(() => tabs.SelectedTabPage = tabs.TabPages[1]);
            // The first four visible buttons on the Order tab are its menu: Add, Remove, Move up,
            // Move down.
            Assert.Equal("Add,Remove,Move up,Move down", string.Join(",", m_app.Invoke(() => StartedApp.All(tabs.TabPages[1]).OfType<DevExpress.XtraEditors.SimpleButton>().Where(x => x.Visible).Select(x => x.Text).Take(4))));

            // A row height set in the Settings tab (its box ticked as a click does) is the page's
            // once the window has closed.
            m_app.Invoke(() => tabs.SelectedTabPage = tabs.TabPages[2]);
            // Setting CheckState to Checked, as a click would, brings up the row height's editor.
            m_app.Invoke(() => settings.Find<CheckBox>(x => x.Text == "CustomRowHeight").CheckState = CheckState.Checked);
            StartedApp.WaitFor(() => settings.Find<DevExpress.XtraEditors.SpinEdit>(x => x.Visible) != null, "the row height's editor", 20);
            // 40m gives the spin editor a decimal value of 40.
            m_app.Invoke(() => settings.Find<DevExpress.XtraEditors.SpinEdit>(x => x.Visible).EditValue = 40m);
            settings.Close();
            // The height reaches the page's GridView only after the settings window has closed.
            StartedApp.WaitFor(() => m_app.Invoke(() => ((GridView)((GridControl)control.ListControl).MainView).RowHeight) == 40, "the page's rows 40 high", 20);

            ListReportManager.Pages.Remove(page);
            m_app.Run(window.Close);
        }

        [Fact]
        public void AReportPagesListSettings_AFilterOnTheNameMadeInTheFiltersTab_AndAnOrderAddedInTheOrderTab_FilterAndOrderThePagesRows()
        {
            // Three names start with "Zlrep set" and one does not, so the filter leaves three
            // rows.
            DbManager.ExecuteNonQuery("INSERT INTO tb_klient (k_nazwa) VALUES ('Zlrep set A'), ('Zlrep set C'), ('Zlrep set B'), ('Zlrep other')");
            var page = AddPage("Zlrep filter", "Tb_klient", out var window, out var commands);
            try
            {
                var control = m_app.Invoke(() => (ReportPageControl)window.Content);
                var settings = m_app.Open(commands.OfType<ShowListReportSettingsCommand>().Single().Execute);
                var designer = settings.Find<FenraNix.Reports.UI.WinForms.FilterDesignerControl>();
                // Picks from a designer item's picker popup: clicks the item, waits for the popup,
                // double-clicks the node with the choice's text, and waits for the popup to close.
                void Pick(string item, string choice)
                {
                    Item(designer, item);
                    StartedApp.WaitFor(() => Shown<FenraNix.UI.WinForms.Screens.Popup>() != null, item + "'s picker", 20);
                    var tree = m_app.Invoke(() => StartedApp.All(Shown<FenraNix.UI.WinForms.Screens.Popup>().Content).OfType<TreeView>().Single());
                    // The node's Bounds are in the tree's coordinates; Click turns them into
                    // screen coordinates and clicks twice.
                    Click(tree, m_app.Invoke(() => tree.Nodes.Cast<TreeNode>().Single(x => x.Text == choice).Bounds), 2);
                    StartedApp.WaitFor(() => Shown<FenraNix.UI.WinForms.Screens.Popup>() == null, item + "'s choice", 20);
                }

                // The Filters tab: a condition on the name (its column, operator and a new argument
                // from the designer's pickers), the argument's value typed into its box.
                Choose(designer, "And", "Add Conditional");
                Pick("[Select Column]", "k_nazwa");
                Choose(designer, "[Select Operator]", "starts with");
                Pick("[Select Argument]", "Create new argument");
                // After Create new argument the designer holds exactly one TextBox, the argument's
                // value box.
                var box = m_app.Invoke(() => StartedApp.All(designer).OfType<TextBox>().Single());
                Click(box, m_app.Invoke(() => box.ClientRectangle));
                // Typed as real keys, 30 ms apart, into the box the click focused.
                System.Diagnostics.Process.Start("xdotool", "type --delay 30 \"Zlrep set\"").WaitForExit();
                StartedApp.WaitFor(() => m_app.Invoke(() => box.Text) == "Zlrep set", "the value typed", 20);

                // The Order tab: the name added through its Add (the column browser), then made
                // descending in the details of the order focused.
                var tabs = settings.Find<DevExpress.XtraTab.XtraTabControl>();
                m_app.Invoke(() => tabs.SelectedTabPage = tabs.TabPages[1]);
                // The Order tab's Add opens the column browser.
                var browser = m_app.Open(() => StartedApp.All(tabs.TabPages[1]).OfType<DevExpress.XtraEditors.SimpleButton>().First(x => x.Text == "Add").PerformClick());
                // Focuses the browser row whose DisplayName is k_nazwa.
                m_app.Invoke(() => ((GridView)browser.Find<GridControl>().MainView).FocusedRowHandle = m_app.Rows(browser.Form).FindIndex(x => x["DisplayName"] == "k_nazwa"));
                m_app.Invoke(() => browser.Find<DevExpress.XtraEditors.SimpleButton>(x => x.Text == "Add").PerformClick());
                browser.Close();
                // The order's details, with its SortDescending box, show once the new order is
                // focused.
                StartedApp.WaitFor(() => settings.Find<CheckBox>(x => x.Text == "SortDescending" && x.Visible) != null, "the order's details", 20);
                m_app.Invoke(() => settings.Find<CheckBox>(x => x.Text == "SortDescending").CheckState = CheckState.Checked);
                settings.Close();

                var list = m_app.Invoke(() => (Control)control.ListControl);
                // The three "Zlrep set" names in descending order; "Zlrep other" is filtered out.
                StartedApp.WaitFor(() => string.Join(",", m_app.Rows(list).Select(x => x["K_nazwa"])) == "Zlrep set C,Zlrep set B,Zlrep set A", "only the names filtered, in descending order", 20);
                // The page shows its filter panel at once, with the argument's value.
                var host = DockPageOf(m_app.Invoke(() => (Control)control.ListControl));
                // The filter panel's DvTextEdit shows the argument's typed value.
                StartedApp.WaitFor(() => m_app.Invoke(() => StartedApp.All(host).Any(x => x.GetType().Name == "DvTextEdit" && x.Visible && x.Text == "Zlrep set")), "the filter panel", 20);

                // The page stores them as it closes: opened again, it shows them.
                m_app.Run(window.Close);
                // Reopened after closing, the page must filter and order its rows as before.
                window = OpenPage(page.Nazwa);
                list = m_app.Invoke(() => (Control)((ReportPageControl)window.Content).ListControl);
                StartedApp.WaitFor(() => string.Join(",", m_app.Rows(list).Select(x => x["K_nazwa"])) == "Zlrep set C,Zlrep set B,Zlrep set A", "the stored filter and order", 20);
            }
            finally
            {
                ListReportManager.Pages.Remove(page);
                m_app.Run(window.Close);
            }
        }

        [Fact]
        public void AReportPagesFilterDesigner_OffersNoRemoveForTheRootGroup_AndANestedGroupsRemoveTakesItOutOfThePagesFilter()
        {
            var page = AddPage("Zlrep groups", "Tb_klient", out var window, out var commands);
            try
            {
                var control = m_app.Invoke(() => (ReportPageControl)window.Content);
                var settings = m_app.Open(commands.OfType<ShowListReportSettingsCommand>().Single().Execute);
                var designer = settings.Find<FenraNix.Reports.UI.WinForms.FilterDesignerControl>();
                // A group with a condition of its own in the root, the root made an Or to tell them apart.
                var root = m_app.Invoke(() => control.GridContext.SectionFilter.Root);
                // The root's children before anything is added, to find the new group and to check
                // the removal.
                var held = root.Childs.ToList();
                // The first "And" is the root's operator, so the group is added to the root.
                Choose(designer, "And", "Add Group");
                // The root becomes an Or, so the only "And" left is the new group's.
                Choose(designer, "And", "Or");
                // Adds a condition to the new group, the only item now shown as "And".
                Choose(designer, "And", "Add Conditional");
                // The new group is the one child of the root that was not held before; Single
                // throws otherwise.
                var group = root.Childs.Except(held).Cast<FenraNix.Reports.Settings.ListReportContextFilterGroup>().Single();
                Assert.Single(group.Childs);

                // Opens the root group's menu, now shown as "Or".
                Item(designer, "Or");
                StartedApp.WaitFor(() => Shown<ContextMenuStrip>() != null, "the root group's menu", 20);
                Assert.DoesNotContain("Remove", m_app.Invoke(() => Shown<ContextMenuStrip>().Items.Cast<ToolStripItem>().Select(x => x.Text).ToList()));
                // The menu is closed before the nested group's menu is opened.
                m_app.Invoke(() => Shown<ContextMenuStrip>().Close());
                // Removes the nested group through its own menu.
                Choose(designer, "And", "Remove");
                // The root an And again: a later page given this one's number reads what it stores.
                Choose(designer, "Or", "And");
                settings.Close();
                // After the removal the root holds exactly the children it held before.
                Assert.Equal(held, m_app.Invoke(() => control.GridContext.SectionFilter.Root.Childs.ToList()));
            }
            finally
            {
                ListReportManager.Pages.Remove(page);
                m_app.Run(window.Close);
            }
        }

        /// <summary>
        /// A real click (two: a double click) on the middle of the area of the control.
        /// </summary>
        private void Click(Control c, System.Drawing.Rectangle area, int times = 1)
        {
            // The area is turned into screen coordinates on the app's thread.
            var r = m_app.Invoke(() => c.RectangleToScreen(area));
            // Moves to the area's middle and clicks the left button the given number of times, 80
            // ms apart.
            System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {r.X + r.Width / 2} {r.Y + r.Height / 2} click --repeat {times} --delay 80 1").WaitForExit();
        }
        /// <summary>
        /// Flattens a tree designer's nodes: the items of each node's content lines, then those of
        /// its child nodes, recursively.
        /// </summary>
        private static IEnumerable<FenraNix.UI.WinForms.Controls.TreeDesigners.TreeDesignerNodeLineItem> Items(IEnumerable<FenraNix.UI.WinForms.Controls.TreeDesigners.TreeDesignerNode> nodes) => nodes.SelectMany(n => n.ContentLines.SelectMany(l => l.Items).Concat(Items(n.Nodes)));
        /// <summary>
        /// The designer's first item that shows the text, clicked where it is drawn.
        /// </summary>
        private void Item(FenraNix.Reports.UI.WinForms.FilterDesignerControl designer, string text) => Click(designer, m_app.Invoke(() =>
        {
            // Layout is a non-public property declared on TreeDesignerNodeLineItem, read by
            // reflection from the first non-static item whose ToString equals the text; First
            // throws if none matches.
            var layout = typeof(FenraNix.UI.WinForms.Controls.TreeDesigners.TreeDesignerNodeLineItem).GetProperty("Layout", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).GetValue(Items(designer.Surface.Nodes).First(x => !x.IsStatic && x.ToString() == text));
            // The item's drawn rectangle with its offset, in the designer's coordinates, which
            // Click turns into screen coordinates.
            return (System.Drawing.Rectangle)layout.GetType().GetProperty("DisplayRectangleWithOffset").GetValue(layout);
        }));
        /// <summary>
        /// The menu or the picker shown (Mono keeps the tool strips it made in ToolStripManager's list).
        /// </summary>
        private T Shown<T>() where T : ToolStripDropDown => m_app.Invoke(() => ((List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Select(x => x.Target).OfType<T>().FirstOrDefault(x => x.Visible));
        /// <summary>
        /// The designer item's menu, opened by a click, and its choice clicked.
        /// </summary>
        private void Choose(FenraNix.Reports.UI.WinForms.FilterDesignerControl designer, string item, string choice)
        {
            Item(designer, item);
            ChooseInMenu(item, choice);
        }
        /// <summary>
        /// The choice clicked in the menu that what has opened.
        /// </summary>
        private void ChooseInMenu(string what, string choice)
        {
            StartedApp.WaitFor(() => Shown<ContextMenuStrip>() != null, what + "'s menu", 20);
            // Single throws unless exactly one menu item has the choice's text.
            m_app.Invoke(() => Shown<ContextMenuStrip>().Items.Cast<ToolStripItem>().Single(x => x.Text == choice).PerformClick());
        }

        [Fact]
        public void AReportPagesRibbon_HasOneViewPage_HoldingTheMainWindowsGroupsAndThePages_AndItsItemRunsItsOwnCommand()
        {
            var page = AddPage("Zlrep view", "Settings", out var window, out var commands);
            var control = m_app.Invoke(() => (ReportPageControl)window.Content);
            // The captions of the page's default-layout command and of the main window's
            // restore-desktop command, used to find their buttons.
            var loadDefault = m_app.Invoke(() => commands.OfType<LoadDefaultListReportStateCommand>().Single().Caption);
            var restoreLast = m_app.Invoke(() => m_app.Command<Zalledor.App.Commands.View.Desktops.RestoreLastDesktopStateCommand>().Caption);
            // The buttons a person sees on the main window's bars.
            List<ToolStripItem> Buttons() => m_app.Invoke(() => StartedApp.All(m_app.MainForm).OfType<ToolStrip>().Where(x => x.Visible)
                .SelectMany(x => x.Items.Cast<ToolStripItem>()).Where(x => x.Visible && x.Placement == ToolStripItemPlacement.Main).ToList());
            try
            {
                // The page's View page is shown as its tab is activated: one View page, the main
                // window's desktop layout and the page's list layout on it.
                StartedApp.WaitFor(() => Buttons().Any(x => x.Text == loadDefault), "the page's View group", 20);
                // Exactly one View item is on the bars, holding both the main window's groups and
                // the page's.
                Assert.Single(Buttons(), x => x.Text == Zalledor.ResourcesClasses.Names.View);
                Assert.Contains(Buttons(), x => x.Text == restoreLast);

                var layout = control.GridContext;
                // Clicking the button runs the page's own command, which puts a new GridContext in
                // place.
                m_app.Run(Buttons().Single(x => x.Text == loadDefault).PerformClick);
                StartedApp.WaitFor(() => !ReferenceEquals(layout, control.GridContext), "the page's default layout", 20);
            }
            finally
            {
                ListReportManager.Pages.Remove(page);
                m_app.Run(window.Close);
            }
        }

        private ZakladkaRaportowa AddPage(string name, string view, out AppDesktopWindow window, out List<AllarenAppCommand> commands)
        {
            // The ID is one more than the highest existing ID, or 1 when there are no pages: IDs 3
            // and 7 give 8.
            var page = new ZakladkaRaportowa { ID = ListReportManager.Pages.Select(x => x.ID).DefaultIfEmpty(0).Max() + 1, Nazwa = name, NazwaWidoku = view };
            ListReportManager.Pages.Add(page);
            // Opened by its name, so the name must be unique among the pages offered.
            window = OpenPage(name);
            // The window's commands as its controller takes them: by the page's view.
            commands = new AllarenAppCommandProvider(AllarenAppElementExportAttribute.GetContractNames(typeof(ReportPage), ListReportManager.GetCommandContractName(typeof(CompanyReportUnitManager), view)).ToArray())
                .GetCommands().Select(x => x.Command).ToList();
            foreach (var command in commands)
                command.Owner = window;
            return page;
        }
        /// <summary>
        /// The main window's dock page the control is shown in.
        /// </summary>
        private Control DockPageOf(Control control) => m_app.Invoke(() => { var c = control; while (c.GetType().Name != "DvDockDocument") c = c.Parent; return c; });
        private AppDesktopWindow OpenPage(string name)
        {
            // The active desktop is read on the app's thread.
            var desktop = m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop);
            return m_app.Invoke(() =>
            {
                ((IAllarenAppWindowProviderRefreshSupport)desktop.WindowsProvider).Refresh();
                // Single throws unless exactly one report-page identity has the caption; true is
                // passed to AddWindow.
                return desktop.AddWindow(desktop.WindowsProvider.GetIdentities().Single(x => x.Definition is ReportPageWindowDefinition && x.Definition.Caption == name), true);
            });
        }

        [Fact]
        public void AReportPagesOrderColumnChooser_ShowsNoColumnHeaders()
        {
            var page = AddPage("Zlrep chooser", "Tb_klient", out var window, out var commands);
            try
            {
                // List settings › Order › Add: the chooser lists the view's columns, without headers.
                var settings = m_app.Open(commands.OfType<ShowListReportSettingsCommand>().Single().Execute);
                var tabs = settings.Find<DevExpress.XtraTab.XtraTabControl>();
                m_app.Invoke(() => tabs.SelectedTabPage = tabs.TabPages[1]);
                // The Order tab's Add opens the column chooser.
                var chooser = m_app.Open(() => StartedApp.All(tabs.TabPages[1]).OfType<DevExpress.XtraEditors.SimpleButton>().First(x => x.Text == "Add").PerformClick());
                var list = m_app.Invoke(() => StartedApp.All(chooser.Find<GridControl>()).OfType<DataGridView>().Single());
                // The headers are read once the chooser lists its columns.
                StartedApp.WaitFor(() => m_app.Invoke(() => list.RowCount) > 0, "the chooser's columns", 20);
                // Read before the windows close; the assertion runs after they have closed.
                var headers = m_app.Invoke(() => list.ColumnHeadersVisible);
                chooser.Close();
                settings.Close();
                Assert.False(headers);
            }
            finally
            {
                ListReportManager.Pages.Remove(page);
                m_app.Run(window.Close);
            }
        }

        /// <summary>A condition on the page's name column whose right operand is an argument of the user's.</summary>
        private void AddNameFilterWithArgument(AppDesktopWindow window) => m_app.Invoke(() =>
        {
            // The page's GridContext, whose filter, directory and arguments the condition uses.
            var context = ((ReportPageControl)window.Content).GridContext;
            var condition = new FenraNix.Reports.Settings.ListReportContextFilterCondition
            {
                OperandLeft = new FenraNix.Reports.Settings.ListReportContextFilterColumn(context.Directory.GetColumns().SelectMany(x => x.Filters).First(x => FenraNix.Reports.ReportDisplayHelper.GetFilterDisplayName(x) == "k_nazwa")),
                OperatorType = FenraNix.Reports.Settings.ListReportContextFilterConditionOperatorType.StartsWith,
            };
            // The condition goes straight into the root group of the page's filter.
            context.SectionFilter.Root.Childs.Add(condition);
            var argument = context.AddArgument();
            // The new argument takes the first right-operand type the condition supports.
            argument.Type = condition.SupportOperandRightTypes.First();
            // The condition's right operand refers to the argument by name.
            condition.OperandRightName = argument.Name;
        });

        [Fact]
        public void AReportPageWithAFilterArgument_ReopenedFillsItsTab_AndItsFilterPanelOpensAndClosesAtItsSplitter()
        {
            var page = AddPage("Zlrep reopened", "Tb_klient", out var window, out _);
            try
            {
                // A condition on the name with an argument of the user's, as the filters' designer
                // makes them.
                AddNameFilterWithArgument(window);
                // Closing stores the filter with the page; reopening must read it back.
                m_app.Run(window.Close);
                window = OpenPage(page.Nazwa);

                // The list and the panel with the argument's box take the page's dock page.
                var grid = m_app.Invoke(() => (Control)((ReportPageControl)window.Content).ListControl);
                var host = DockPageOf(grid);
                // The filter panel's argument box is the single DvTextEdit on the dock page.
                var box = m_app.Invoke(() => StartedApp.All(host).Single(x => x.GetType().Name == "DvTextEdit"));
                StartedApp.WaitFor(() => m_app.Invoke(() =>
                {
                    var room = host.RectangleToScreen(host.ClientRectangle);
                    var list = grid.RectangleToScreen(grid.ClientRectangle);
                    // The box is visible and inside the page, and the list's right and bottom
                    // edges lie within 12 px of the page's.
                    return box.Visible && room.Contains(box.RectangleToScreen(box.ClientRectangle)) && room.Right - list.Right <= 12 && room.Bottom - list.Bottom <= 12;
                }), "the list and the filter panel filling the page", 20);

                // Its splitter double-clicked closes the panel, and again opens it.
                var splitter = m_app.Invoke(() => StartedApp.All(host).Single(x => x.Cursor == Cursors.VSplit && x.Visible));
                void DoubleClick()
                {
                    var r = m_app.Invoke(() => splitter.RectangleToScreen(splitter.ClientRectangle));
                    // Two left clicks 80 ms apart in the splitter's middle make a double click.
                    System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {r.X + r.Width / 2} {r.Y + r.Height / 2} click --repeat 2 --delay 80 1").WaitForExit();
                }
                DoubleClick();
                StartedApp.WaitFor(() => !m_app.Invoke(() => box.Visible), "the filter panel closed", 20);
                DoubleClick();
                StartedApp.WaitFor(() => m_app.Invoke(() => box.Visible), "the filter panel opened", 20);
            }
            finally
            {
                ListReportManager.Pages.Remove(page);
                m_app.Run(window.Close);
            }
        }

        [Fact]
        public void AReportPagesColumnResizedByItsHeadersEdge_KeepsItsRowsOrderAndStoredOrder()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_klient (k_nazwa) VALUES ('Zlrep edge C'), ('Zlrep edge A'), ('Zlrep edge B')");
            var page = AddPage("Zlrep edge", "Tb_klient", out var window, out _);
            try
            {
                var control = m_app.Invoke(() => (ReportPageControl)window.Content);
                var list = m_app.Invoke(() => (Control)control.ListControl);
                var grid = m_app.Invoke(() => StartedApp.All(list).OfType<DataGridView>().Single());
                // Keeps the names that start with "Zlrep edge " (11 characters) and joins their
                // letters with commas.
                string Names() => string.Join(",", m_app.Rows(list).Select(x => x["K_nazwa"]).Where(x => x?.StartsWith("Zlrep edge ") == true).Select(x => x.Substring(11)));
                DataGridViewColumn Column() => grid.Columns.Cast<DataGridViewColumn>().Single(x => ((GridColumn)x.Tag).FieldName == "K_nazwa");
                // The page's stored order, each column location followed by " desc" when
                // descending.
                string Order() => m_app.Invoke(() => string.Join(",", control.GridContext.SectionOrderBy.Select(x => x.ColumnLocation + (x.SortDescending ? " desc" : ""))));
                // A length of 5 means the three letters and their two commas are listed.
                StartedApp.WaitFor(() => Names().Length == 5, "the page's rows", 20);
                // The rows, the stored order and the width before the drag, to compare afterwards.
                var (names, order, width) = (Names(), Order(), m_app.Invoke(() => Column().Width));

                // A real drag of the name column header's right edge 30 px to the left: released
                // over the name's header.
                var header = m_app.Invoke(() => grid.RectangleToScreen(grid.GetCellDisplayRectangle(Column().Index, -1, false)));
                var y = header.Y + header.Height / 2;
                // Presses 2 px inside the header's right edge, then moves to 20 and 32 px inside
                // it, 30 px in all, still over the name's header, and releases.
                System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {header.Right - 2} {y} mousedown 1 mousemove --sync {header.Right - 20} {y} mousemove --sync {header.Right - 32} {y} mouseup 1").WaitForExit();
                // The drag has taken effect once the column is narrower.
                StartedApp.WaitFor(() => m_app.Invoke(() => Column().Width) < width, "the column narrowed", 20);
                // Its handling (a sort, were it taken for a click) given time.
                System.Threading.Thread.Sleep(2000);
                // Neither the rows' order nor the stored order changed: the drag did not sort.
                Assert.Equal((names, order), (Names(), Order()));
            }
            finally
            {
                ListReportManager.Pages.Remove(page);
                m_app.Run(window.Close);
            }
        }

        [Fact]
        public void AReportPagesListLayoutLoadedFromItsMenu_ShowsItsColumnWidthAtOnce_AndTheDefaultOneTheDefaultWidth()
        {
            var page = AddPage("Zlrep load", "Tb_klient", out var window, out var commands);
            try
            {
                var list = m_app.Invoke(() => (Control)((ReportPageControl)window.Content).ListControl);
                // The name column's width as the grid shows it, and a width given to it.
                int Shown() => m_app.Invoke(() => StartedApp.All(list).OfType<DataGridView>().Single().Columns.Cast<DataGridViewColumn>().Single(x => ((GridColumn)x.Tag).FieldName == "K_nazwa").Width);
                // Sets the width on the GridView's column; Shown reads it back from the drawn
                // grid.
                void Resize(int width) => m_app.Run(() => ((GridView)((GridControl)list).MainView).Columns["K_nazwa"].Width = width);
                // Runs the page's command of the type through UIManager.ExecuteAsync and waits for
                // it.
                void Run<T>() where T : AllarenAppCommand => m_app.Invoke(() => UIManager.ExecuteAsync(window.Content, commands.OfType<T>().Single().ExecuteWithResult())).GetAwaiter().GetResult();
                // The width before any change, which the default layout must give back.
                var width = Shown();

                Resize(225);
                Run<SaveListReportStateToDbCommand>();
                // Narrowed after saving, so the load has to restore 225.
                Resize(60);
                Run<LoadListReportStateFromDbCommand>();
                Assert.Equal(225, Shown());

                Run<LoadDefaultListReportStateCommand>();
                Assert.Equal(width, Shown());
            }
            finally
            {
                ListReportManager.Pages.Remove(page);
                m_app.Run(window.Close);
            }
        }

        [Fact]
        public void AFilteredReportPagesPanel_FollowsTheListLayoutLoaded_AndItsArgumentFiltersTheRows()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_klient (k_nazwa) VALUES ('Zlrep panel A'), ('Zlrep panel B')");
            var page = AddPage("Zlrep panel", "Tb_klient", out var window, out var commands);
            void Run<T>() where T : AllarenAppCommand => m_app.Invoke(() => UIManager.ExecuteAsync(window.Content, commands.OfType<T>().Single().ExecuteWithResult())).GetAwaiter().GetResult();
            try
            {
                var control = m_app.Invoke(() => (ReportPageControl)window.Content);
                var host = DockPageOf(m_app.Invoke(() => (Control)control.ListControl));
                // The visible DvTextEdit on the dock page, or null when the filter panel is
                // hidden.
                Control Box() => m_app.Invoke(() => StartedApp.All(host).SingleOrDefault(x => x.GetType().Name == "DvTextEdit" && x.Visible));
                // Keeps the names that start with "Zlrep panel " (12 characters) and joins their
                // letters.
                string Names() => string.Join(",", m_app.Rows((Control)m_app.Invoke(() => control.ListControl)).Select(x => x["K_nazwa"]).Where(x => x?.StartsWith("Zlrep panel ") == true).Select(x => x.Substring(12)));
                // The argument typed into the panel's box, then a click into the list reads its rows.
                void Filter(string argument, string names)
                {
                    // Clicks the panel's box and then the list's grid, so the list reads the
                    // argument typed.
                    foreach (var c in new[] { Box(), m_app.Invoke(() => StartedApp.All((Control)control.ListControl).OfType<DataGridView>().Single()) })
                    {
                        var r = m_app.Invoke(() => c.RectangleToScreen(c.ClientRectangle));
                        System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {r.X + r.Width / 2} {r.Y + r.Height / 2} click 1").WaitForExit();
                        // Keys are typed only into the box: Ctrl+A selects its old text and the
                        // argument replaces it.
                        if (c == Box()) System.Diagnostics.Process.Start("xdotool", $"key ctrl+a type --delay 20 \"{argument}\"").WaitForExit();
                    }
                    StartedApp.WaitFor(() => Names() == names, "the rows filtered " + names, 20);
                }

                // A filter added while the page is open shows its panel.
                AddNameFilterWithArgument(window);
                // A filter added while the page is open brings up its panel.
                StartedApp.WaitFor(() => Box() != null, "the filter panel", 20);
                Filter("Zlrep panel A", "A");
                // Saved with the filter whose value is Zlrep panel A.
                Run<SaveListReportStateToDbCommand>();

                // The layout loaded: the panel writes into its list.
                Run<LoadListReportStateFromDbCommand>();
                // After loading, a new value typed into the panel still filters the list, here to
                // B.
                Filter("Zlrep panel B", "B");
                // The default layout has no filter, and no panel; the saved one brings it back.
                Run<LoadDefaultListReportStateCommand>();
                // The default layout has no filter, so both A and B are listed.
                StartedApp.WaitFor(() => Box() == null && Names() == "A,B", "no panel and every row", 20);
                // The list shows its rows at once, as its view holds them.
                Assert.Equal(m_app.Invoke(() => ((GridView)((GridControl)control.ListControl).MainView).RowCount), m_app.Invoke(() => StartedApp.All((Control)control.ListControl).OfType<DataGridView>().Single().RowCount));
                Run<LoadListReportStateFromDbCommand>();
                StartedApp.WaitFor(() => Box() != null, "the filter panel back", 20);
                Filter("Zlrep panel B", "B");
            }
            finally
            {
                // The page's settings (kept by its id, which a later page takes) are left unfiltered.
                Run<LoadDefaultListReportStateCommand>();
                ListReportManager.Pages.Remove(page);
                m_app.Run(window.Close);
            }
        }

        [Fact]
        public void AReportPagesNameTypedIntoItsCell_IsKeptByEnter()
        {
            var dialog = m_app.Open(m_app.Command<Commands.General.AddListReportCommand>().Execute);
            var grid = dialog.Find<DataGridView>();
            // The row count before the Add is the index of the new row.
            var row = m_app.Invoke(() => grid.RowCount);
            m_app.Invoke(() => dialog.Find<DevExpress.XtraEditors.SimpleButton>(x => x.Text == "Add").PerformClick());
            StartedApp.WaitFor(() => m_app.Invoke(() => grid.CurrentRow?.Index) == row, "the new row highlighted", 10);

            // Real clicks into the new row's name cell open its editor; a name typed there, then Enter.
            var cell = m_app.Invoke(() => grid.RectangleToScreen(grid.GetCellDisplayRectangle(grid.Columns["Name"].Index, row, false)));
            // Clicks the new row's Name cell, waits a second, and clicks it again to open its
            // editor.
            System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {cell.X + cell.Width / 2} {cell.Y + cell.Height / 2} click 1 sleep 1 click 1").WaitForExit();
            StartedApp.WaitFor(() => m_app.Invoke(() => grid.IsCurrentCellInEditMode), "the name's editor", 10);
            // Ctrl+A selects the editor's text and the name replaces it.
            System.Diagnostics.Process.Start("xdotool", "key ctrl+a type --delay 20 \"Zlrep entered\"").WaitForExit();
            // Return ends the edit; the name must be kept.
            System.Diagnostics.Process.Start("xdotool", "key Return").WaitForExit();
            StartedApp.WaitFor(() => !m_app.Invoke(() => grid.IsCurrentCellInEditMode), "the name's editor closed", 10);
            dialog.Close();

            dialog = m_app.Open(m_app.Command<Commands.General.AddListReportCommand>().Execute);
            // In a newly opened dialog the same row holds the name typed.
            Assert.Equal("Zlrep entered", m_app.Rows(dialog.Form)[row]["Name"]);
            dialog.Close();
            // The page made in the dialog is removed by its name.
            ListReportManager.Pages.Remove(ListReportManager.Pages.Single(x => x.Nazwa == "Zlrep entered"));
        }

        /// <summary>
        /// A command's name window: its title and text, then the name typed into its box and the
        /// button pressed.
        /// </summary>
        private (string Title, string Text) Answer(AllarenAppCommand command, string name, string button)
        {
            var dialog = m_app.Open(command.Execute);
            var box = dialog.Find<TextBox>();
            // The title and the box's text as the window opened, before the name is typed.
            var shown = (dialog.Title, m_app.Invoke(() => box.Text));
            m_app.Invoke(() => box.Text = name);
            m_app.Invoke(() => dialog.Find<Button>(x => x.Text == button).PerformClick());
            // Returns only after the window has closed.
            StartedApp.WaitFor(() => m_app.Invoke(() => !dialog.Form.Visible), "the name window to close", 20);
            return shown;
        }

        [Fact]
        public void ATabCopiedUnderANameTyped_ShowsTheSameRows_RenamedReopenedKeepsItsName_AndCancelChangesNothing()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_klient (k_nazwa) VALUES ('Zlrep tab row')");
            var page = AddPage("Zlrep tab", "Tb_klient", out var window, out var commands);
            var desktop = m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop);
            // Null until the copy is made, so the finally block closes it only when it exists.
            AppDesktopWindow copy = null;
            List<Dictionary<string, string>> Rows(AppDesktopWindow w)
            {
                var list = m_app.Invoke(() => (Control)((ReportPageControl)w.Content).ListControl);
                // Waits until the list shows the inserted client before reading its rows.
                StartedApp.WaitFor(() => m_app.Rows(list).Any(x => x["K_nazwa"] == "Zlrep tab row"), "the page's rows", 20);
                return m_app.Rows(list);
            }
            // Closed, then opened again as the desktop offers it.
            AppDesktopWindow Reopen(AppDesktopWindow w)
            {
                m_app.Run(w.Close);
                return m_app.Invoke(() =>
                {
                    ((IAllarenAppWindowProviderRefreshSupport)desktop.WindowsProvider).Refresh();
                    // Finds the identity with the closed window's InstanceId and Address, so a
                    // copy reopens as itself and not as the page.
                    return desktop.AddWindow(desktop.WindowsProvider.GetIdentities().Single(x => x.InstanceId == w.Identity.InstanceId && x.Address == w.Identity.Address), true);
                });
            }
            try
            {
                // The copy's name window is titled Nazwa zakladki and offers the page's name with
                // " - Copy".
                Assert.Equal(("Nazwa zakladki", "Zlrep tab - Copy"), Answer(commands.OfType<CopyDocumentCommand>().Single(), "Zlrep tab copy", "OK"));
                copy = m_app.Invoke(() => desktop.ActiveWindow);
                Assert.NotSame(window, copy);
                Assert.Equal("Zlrep tab copy", copy.Caption);
                // The copy lists the same rows as the page.
                Assert.Equal(Rows(window), Rows(copy));

                // The copy reopened, renamed by its own commands (its tab on the main window's
                // bar shows the name), then Cancel pressed on another name.
                copy = Reopen(copy);
                // The page's commands are moved to the copy, so they act on it.
                foreach (var command in commands)
                    command.Owner = copy;
                var rename = commands.OfType<RenameDocumentCommand>().Single();
                // Renaming the copy shows a window titled Fold name with the copy's current name.
                Assert.Equal(("Fold name", "Zlrep tab copy"), Answer(rename, "Zlrep renamed", "OK"));
                StartedApp.WaitFor(() => m_app.Invoke(() => StartedApp.All(m_app.MainForm).OfType<ToolStrip>().SelectMany(x => x.Items.Cast<ToolStripItem>()).Any(x => x.Visible && x.Text == "Zlrep renamed")), "the tab renamed", 20);
                // Cancel leaves the name unchanged.
                Answer(rename, "Zlrep cancelled", "Cancel");
                Assert.Equal("Zlrep renamed", copy.Caption);
                copy = Reopen(copy);
                Assert.Equal("Zlrep renamed", copy.Caption);

                // The page's own tab renamed keeps its name once reopened too.
                foreach (var command in commands)
                    command.Owner = window;
                // For the page's own tab the rename window is titled Domyslna nazwa zakladki.
                Assert.Equal(("Domyslna nazwa zakladki", "Zlrep tab"), Answer(rename, "Zlrep own", "OK"));
                window = Reopen(window);
                Assert.Equal("Zlrep own", window.Caption);
            }
            finally
            {
                // Deletes the desktop's custom window rows, so the copy is no longer offered.
                DbManager.ExecuteNonQuery("DELETE FROM tb_appcustomwindows WHERE acw_destopid = {0}", desktop.Id.ToString());
                ListReportManager.Pages.Remove(page);
                m_app.Run(() => { copy?.Close(); window.Close(); });
            }
        }

        /// <summary>
        /// A clients page added in the report pages' list, and opened; the firms of the office
        /// switch that restarts the app (as the Account tests do).
        /// </summary>
        private AppDesktopWindow AddSavedPage(string name)
        {
            // The firms the office switch needs, inserted at most once because of ON CONFLICT DO
            // NOTHING.
            DbManager.ExecuteNonQuery("INSERT INTO tb_firma (fm_index, fm_idcentrali, fm_idindextab, fm_nazwaskr, fm_flagacentr) VALUES (11, 11, 2, 'CENTRALA2', 1), (12, 1, 1, 'ODDZIAL', 0) ON CONFLICT DO NOTHING");
            // Added through the list's view model, so the page is stored and kept across restarts.
            var list = new ReportPageListViewModel();
            list.Add();
            list.FocusedPage.ViewName = "Tb_klient";
            list.FocusedPage.Name = name;
            // Opens the page through the desktop's offer by its name.
            return OpenPage(name);
        }
        private static void DeleteSavedPage(string name)
        {
            var list = new ReportPageListViewModel();
            // Single throws unless exactly one page has the name.
            list.FocusedPage = list.Pages.Single(x => x.Page.Nazwa == name);
            list.Delete();
        }

        [Fact]
        public void AReportPageSavedAsTheOnlyWindow_ComesBackAtTheStart_WithOneViewPageHoldingEachGroupOnce()
        {
            var window = AddSavedPage("Zlrep start");
            try
            {
                // The page alone on the desktop, View › Save layout, and a restart: the page is the
                // active window as the app starts.
                m_app.Run(() => { foreach (var other in AllarenApp.MainWindow.ActiveDesktop.Windows.Where(x => x != window).ToList()) other.Close(); });
                m_app.Run(m_app.Command<Commands.View.Desktops.SaveDesktopStateCommand>().Execute);
                AccountTests.Restart<Commands.Menu.Account.SwitchCompanyOfficeCommand>(m_app, w => AccountTests.Click(m_app, w, "Zmień"));
                // After the restart the active window is the one restored.
                window = m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop.ActiveWindow);
                Assert.Equal("Zlrep start", window.Caption);

                // The tabs and buttons a person sees on the main window's ribbon.
                List<ToolStripItem> Shown() => m_app.Invoke(() => StartedApp.All(m_app.MainForm).OfType<ToolStrip>().Where(x => x.Visible)
                    .SelectMany(x => x.Items.Cast<ToolStripItem>()).Where(x => x.Visible).ToList());
                StartedApp.WaitFor(() => Shown().Any(x => x.Text == Zalledor.ResourcesClasses.Names.Fold), "the page's ribbon pages", 20);
                var view = Shown().Where(x => x.Text == Zalledor.ResourcesClasses.Names.View).ToList();
                Assert.Single(view);
                m_app.Run(view[0].PerformClick);
                // Group captions are the gray labels on the bars.
                var groups = Shown().OfType<ToolStripLabel>().Where(x => x.ForeColor == System.Drawing.SystemColors.GrayText).Select(x => x.Text).ToList();
                // Each group caption appears once on the View page.
                Assert.Equal(groups.Distinct(), groups);
                Assert.Contains(Shown(), x => x.Text == Zalledor.ResourcesClasses.Names.ListSettings);
            }
            finally
            {
                // The desktop as at first (no stored layout: its menu) after another restart.
                m_app.Run(window.Close);
                DeleteSavedPage("Zlrep start");
                // Removes every stored desktop layout before the last restart.
                DbManager.ExecuteNonQuery("DELETE FROM settings WHERE context = 'Desktops'");
                AccountTests.Restart<Commands.Menu.Account.SwitchCompanyOfficeCommand>(m_app, w => AccountTests.Click(m_app, w, "Zmień"));
            }
        }

        [Fact]
        public void AReportPageWithAFilterArgument_OpenedFirstAfterARestart_ShowsItsRowsAtOnce()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_klient (k_nazwa) VALUES ('Zlrep first')");
            var window = AddSavedPage("Zlrep first");
            try
            {
                // The same condition, kept as the page closes.
                AddNameFilterWithArgument(window);
                m_app.Run(window.Close);
                AccountTests.Restart<Commands.Menu.Account.SwitchCompanyOfficeCommand>(m_app, w => AccountTests.Click(m_app, w, "Zmień"));
                window = OpenPage("Zlrep first");

                // Its grid's panel takes the room beside the filter panel, and the grid is drawn
                // with its rows at once: its first row shows highlighted on the screen.
                var grid = m_app.Invoke(() => StartedApp.All((Control)((ReportPageControl)window.Content).ListControl).OfType<DataGridView>().Single());
                // Times from when the grid is found to when its first row is drawn.
                var time = System.Diagnostics.Stopwatch.StartNew();
                StartedApp.WaitFor(() => m_app.Invoke(() => grid.RowCount) > 0, "the page's rows", 20);
                // Walks up to the SplitContainerControl holding the grid.
                var split = m_app.Invoke(() => { Control c = grid; while (!(c is DevExpress.XtraEditors.SplitContainerControl)) c = c.Parent; return (DevExpress.XtraEditors.SplitContainerControl)c; });
                // Panel2, the grid's, has width and reaches the splitter's right edge.
                Assert.True(m_app.Invoke(() => split.Panel2.Width > 0 && split.Panel2.Right == split.ClientSize.Width), "the grid's panel beside the filter panel");
                StartedApp.WaitFor(() => m_app.Invoke(() =>
                {
                    // The screen rectangle of row 0, cut to its visible part.
                    var r = grid.RectangleToScreen(grid.GetRowDisplayRectangle(0, true));
                    using (var shot = new System.Drawing.Bitmap(r.Width, r.Height))
                    {
                        using (var g = System.Drawing.Graphics.FromImage(shot))
                            g.CopyFromScreen(r.Location, System.Drawing.Point.Empty, r.Size);
                        // The row counts as drawn when some pixel on its middle line has the
                        // grid's selection back color.
                        return Enumerable.Range(0, r.Width).Any(x => shot.GetPixel(x, r.Height / 2).ToArgb() == grid.DefaultCellStyle.SelectionBackColor.ToArgb());
                    }
                }), "the grid drawn with its rows", 60);
                // The first row must be drawn within 2.5 seconds.
                Assert.True(time.Elapsed.TotalSeconds < 2.5, "drawn after " + time.Elapsed);
            }
            finally
            {
                m_app.Run(window.Close);
                DeleteSavedPage("Zlrep first");
            }
        }

        [Fact]
        public void ATabCopiedAfterItsColumnWasWidened_ShowsTheWidth_AndTheCopyRenamedIsOfferedByItsNewName()
        {
            var page = AddPage("Zlrep widened", "Tb_klient", out var window, out var commands);
            var desktop = m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop);
            AppDesktopWindow copy = null;
            // The page's GridControl for the given window.
            GridControl List(AppDesktopWindow w) => m_app.Invoke(() => (GridControl)((ReportPageControl)w.Content).ListControl);
            try
            {
                // Widened since the page opened (the page stores its list only as it closes).
                m_app.Run(() => ((GridView)List(window).MainView).Columns["K_nazwa"].Width = 225);
                Answer(commands.OfType<CopyDocumentCommand>().Single(), "Zlrep wide copy", "OK");
                copy = m_app.Invoke(() => desktop.ActiveWindow);
                // The copy draws the name column 225 px wide.
                StartedApp.WaitFor(() => m_app.Invoke(() => StartedApp.All(List(copy)).OfType<DataGridView>().Single().Columns.Cast<DataGridViewColumn>().Single(x => ((GridColumn)x.Tag).FieldName == "K_nazwa").Width) == 225, "the copy's name column as wide", 20);

                foreach (var command in commands)
                    command.Owner = copy;
                // The copy is renamed to Zlrep renamed.
                Answer(commands.OfType<RenameDocumentCommand>().Single(), "Zlrep renamed", "OK");
                // Copying the renamed copy offers its new name with " - Copy"; Cancel makes no
                // copy.
                Assert.Equal("Zlrep renamed - Copy", Answer(commands.OfType<CopyDocumentCommand>().Single(), "Zlrep none", "Cancel").Text);
            }
            finally
            {
                // Deletes the desktop's custom window rows, so the copy is no longer offered.
                DbManager.ExecuteNonQuery("DELETE FROM tb_appcustomwindows WHERE acw_destopid = {0}", desktop.Id.ToString());
                ListReportManager.Pages.Remove(page);
                m_app.Run(() => { copy?.Close(); window.Close(); });
            }
        }
    }
}
