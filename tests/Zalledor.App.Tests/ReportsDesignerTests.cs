/*
 * Drives the reports designer inside the shared started app, opened through
 * ShowReportsDesignerCommand. It checks views, layouts, dictionaries, templates, views made from
 * SQL and table synchronizing through the controls a user would use. Controls are found by
 * caption, tab text or type name, UI changes go through m_app.Invoke or m_app.Run, and each
 * outcome is polled with StartedApp.WaitFor instead of being assumed at once. Changes left on the
 * company unit's model, such as layouts, dictionaries, templates, display names and report pages,
 * are undone in finally blocks, because the App collection shares one started app across its test
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using Xunit;
using Zalledor.App.Commands.Diagnostics;
using Zalledor.App.Providers;
using Zalledor.App.Windows.Documents;
using Zalledor.Data.DB;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.UI.Reports;
using Zalledor.UI.Reports.Controls;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The reports unit designer through the started app: service mode takes the vendor's signed
    /// code, so its command stays hidden; run as the ribbon runs it, it opens on the company unit,
    /// and what it commits becomes the unit the app's lists use.
    /// </summary>
    [Collection("App")]
    public class ReportsDesignerTests
    {
        /// <summary>
        /// The app started for the App collection; every test here opens the designer on it and
        /// reads or changes its company unit.
        /// </summary>
        private readonly StartedApp m_app;

        public ReportsDesignerTests(StartedApp app) => m_app = app;

        /// <summary>
        /// Finds the window's ribbon now but clicks later: the returned action looks up the item
        /// whose Caption matches exactly only when it runs, and Single throws if none or more than
        /// one item has that caption. It is passed to m_app.Run or m_app.Open, which decide where
        /// and when the click happens.
        /// </summary>
        private Action Button(StartedApp.OpenWindow window, string caption)
        {
            var ribbon = window.Find<RibbonControl>();
            return () => ribbon.Items.Cast<BarItem>().Single(x => x.Caption == caption).PerformClick();
        }

        /// <summary>
        /// Apply must swap in a new unit while the designer stays open, and Save must swap it again
        /// and close the designer.
        /// </summary>
        [Fact]
        public void TheDesignersApply_RebuildsTheAppsUnit_AndItsOkAppliesAndCloses()
        {
            // Kept to be compared by reference: Apply is expected to replace the unit object, not
            // to change it in place.
            var before = ListReportManager.CompanyUnitManager.Unit;
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                m_app.Run(Button(window, "Apply"));
                var applied = ListReportManager.CompanyUnitManager.Unit;
                Assert.NotSame(before, applied);
                // The new unit still has to define the view over the clients table, so Apply
                // rebuilt it rather than emptying it.
                Assert.NotNull(applied.ViewDefinitionProvider["Tb_klient"]);

                m_app.Run(Button(window, "Save"));
                StartedApp.WaitFor(() => !m_app.Invoke(() => window.Form.Visible), "the designer to close");
                // A second new object shows that Save applied again before the designer closed.
                Assert.NotSame(applied, ListReportManager.CompanyUnitManager.Unit);
            }
            finally
            {
                // Runs whether the asserts passed or not, so no designer is left open for the next
                // test.
                window.Close();
            }
        }

        /// <summary>
        /// A table added to the database after the unit exists reaches the app's lists only through
        /// Synchronize, Include, Ok and Save.
        /// </summary>
        [Fact]
        public void Synchronize_IncludesANewTable_AndAfterOkAReportPageOverItListsItsRows()
        {
            // The app's unit is made before the table is.
            Assert.NotNull(ListReportManager.CompanyUnitManager.Unit);
            // The table is created straight in the database with one row, so the report page later
            // has to list exactly one row.
            DbManager.ExecuteNonQuery("CREATE TABLE zl_synch (id serial PRIMARY KEY, name text); INSERT INTO zl_synch (name) VALUES ('Zlrow')");
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                var sync = m_app.Open(Button(window, "SynchronizeAsync"));
                // Synchronize can first show a progress screen; each one is passed over by taking
                // the next dialog until the table list itself is the window in hand.
                while (sync.Form.GetType().Name == "ProgressScreen")
                    sync = m_app.Dialog();
                // The database's tables; the new one focused shows its details, where it is included.
                var row = m_app.Rows(sync.Form).FindIndex(x => x["TableFullName"] == "public.zl_synch");
                // Focusing the table's row is what brings up its details, the panel that holds the
                // Include box.
                m_app.Run(() => ((GridView)sync.Find<GridControl>().MainView).FocusedRowHandle = row);
                StartedApp.WaitFor(() => sync.Find<CheckBox>(x => x.Text == "Include") != null, "the table's details");
                // Only Include is ticked; the table's other columns stay unticked, which is why
                // the page below lists just the key.
                m_app.Invoke(() => sync.Find<CheckBox>(x => x.Text == "Include").CheckState = CheckState.Checked);
                m_app.Run(Button(sync, "Ok"));
                StartedApp.WaitFor(() => !m_app.Invoke(() => sync.Form.Visible), "the synchronizing to close");
                // The table reaches the app's unit only after both the synchronizing window's Ok
                // and the designer's Save have closed them.
                m_app.Run(Button(window, "Save"));
                StartedApp.WaitFor(() => !m_app.Invoke(() => window.Form.Visible), "the designer to close");
            }
            finally
            {
                window.Close();
            }

            var desktop = m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop);
            // The page is added in memory with the next free ID: with page IDs 3 and 5 it gets 6,
            // and with no pages DefaultIfEmpty makes it 1. NazwaWidoku names the view that the
            // synchronized table became.
            var added = new ZakladkaRaportowa { ID = ListReportManager.Pages.Select(x => x.ID).DefaultIfEmpty(0).Max() + 1, Nazwa = "Zlrep synch", NazwaWidoku = "Zl_synch" };
            ListReportManager.Pages.Add(added);
            // Refresh makes the windows provider list the new page, and AddWindow opens it on the
            // active desktop; both run inside one Invoke on the UI thread.
            var page = m_app.Invoke(() =>
            {
                ((IAllarenAppWindowProviderRefreshSupport)desktop.WindowsProvider).Refresh();
                return desktop.AddWindow(desktop.WindowsProvider.GetIdentities().Single(x => x.Definition is ReportPageWindowDefinition && x.Definition.Caption == "Zlrep synch"), true);
            });
            var control = m_app.Invoke(() => (Control)((ReportPageControl)page.Content).ListControl);
            // The page's rows load after it opens, so the count is polled until it reaches the
            // single inserted row.
            StartedApp.WaitFor(() => m_app.Rows(control).Count == 1, "the page's rows");
            var rows = m_app.Rows(control);
            // The page is closed and removed and the provider refreshed before the assert, so the
            // desktop no longer offers it even if the assert fails.
            m_app.Run(page.Close);
            ListReportManager.Pages.Remove(added);
            m_app.Run(((IAllarenAppWindowProviderRefreshSupport)desktop.WindowsProvider).Refresh);
            // The table's key (its other columns are not included unless ticked).
            Assert.Equal(DbManager.ExecuteScalar<int>("SELECT id FROM zl_synch").ToString(), Assert.Single(rows[0].Values));
        }

        /// <summary>
        /// A dictionary made in the designer is written to a file from its details and read back
        /// through the ribbon's import.
        /// </summary>
        [Fact]
        public void ADictionary_ExportedFromItsDetails_IsImportedBack()
        {
            // The same path in the app's folder is used for the export and for the import.
            var file = System.IO.Path.Combine(m_app.Folder, "ZlDict.model");
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                // The Dictionaries tab: a dictionary added is focused and its details are shown,
                // with its own commands.
                var page = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Dictionaries"));
                // The Dictionaries page is made the selected page of its own tab control before
                // its Add is clicked.
                m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabControl>().Single(x => x.TabPages.Contains(page)).SelectedTabPage = page);
                // Add creates one dictionary and focuses it, which brings up its details with the
                // export button polled for next.
                m_app.Invoke(StartedApp.All(page).OfType<Button>().First(x => x.Text == "Add").PerformClick);
                StartedApp.WaitFor(() => m_app.Invoke(() => StartedApp.All(page).OfType<Button>().Any(x => x.Text == "ExportDictionaryToFile")), "the dictionary's details");
                // The first DvTextEdit on the page is taken as the name box; ZlDict is the name
                // both rows must carry at the end.
                m_app.Invoke(() => StartedApp.All(page).First(x => x.GetType().Name == "DvTextEdit").Text = "ZlDict");
                var export = m_app.Invoke(() => StartedApp.All(page).OfType<Button>().Single(x => x.Text == "ExportDictionaryToFile"));
                // The details take the room the list leaves on the page: the button is in sight.
                StartedApp.WaitFor(() => m_app.Invoke(() =>
                {
                    // Walks up from the button's parent to the page itself, stopping at the page's
                    // parent, and fails as soon as one container's client area does not wholly
                    // hold the button's screen rectangle, that is, as soon as the button is cut
                    // off anywhere on the way.
                    var shown = export.RectangleToScreen(export.ClientRectangle);
                    for (var c = export.Parent; c != page.Parent; c = c.Parent)
                        if (!c.RectangleToScreen(c.ClientRectangle).Contains(shown))
                            return false;
                    return true;
                }), "the details in sight");
                // ChooseFile answers the file dialog that the export opens; the file's existence
                // is then polled, as the write may end after the dialog closes.
                m_app.Open(export.PerformClick).ChooseFile(file);
                StartedApp.WaitFor(() => System.IO.File.Exists(file), "the exported dictionary");

                // Import is a command of the designer's ribbon, not of the details; reading the
                // same file adds a second dictionary.
                m_app.Open(Button(window, "ImportDictionaryFromFile")).ChooseFile(file);
                StartedApp.WaitFor(() => m_app.Rows(page).Count == 2, "the imported dictionary");
                // Both the original and the imported row must show the name ZlDict.
                Assert.All(m_app.Rows(page), x => Assert.Contains("ZlDict", x.Values));
            }
            finally
            {
                window.Close();
                // The dictionaries are cleared straight on the unit's model, so none are left for
                // the next tests.
                m_app.Invoke(ListReportManager.CompanyUnitManager.Model.Dictionaries.Clear);
            }
        }

        /// <summary>
        /// Adds a layout to the view Klienci and removes it again, checking the Layouts list each
        /// time.
        /// </summary>
        [Fact]
        public void AViewsDetails_ShowItsLayouts()
        {
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                var views = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Views"));
                var row = m_app.Rows(views).FindIndex(x => x.Values.Contains("Klienci"));
                // Focusing the Klienci row brings up its details, and with them the Layouts tab.
                m_app.Run(() => ((GridView)StartedApp.All(views).OfType<GridControl>().First().MainView).FocusedRowHandle = row);
                XtraTabPage page = null;
                // The Layouts tab exists only once the view's details are shown, so it is polled
                // for and kept in page.
                StartedApp.WaitFor(() => (page = m_app.Invoke(() => StartedApp.All(views).OfType<XtraTabPage>().FirstOrDefault(x => x.Text == "Layouts"))) != null, "the view's layouts");
                m_app.Invoke(() => StartedApp.All(views).OfType<XtraTabControl>().Single(x => x.TabPages.Contains(page)).SelectedTabPage = page);
                m_app.Invoke(StartedApp.All(page).OfType<Button>().Single(x => x.Text == "Add").PerformClick);
                // The wait expects exactly one row, so the view must start with no layouts; the
                // layout tests clear them in their finally blocks.
                StartedApp.WaitFor(() => m_app.Rows(page).Count == 1, "the layout added");
                // Remove asks first; closing its question with OK removes the layout, so this test
                // leaves none behind.
                m_app.Open(m_app.Invoke(() => StartedApp.All(page).OfType<Button>().Single(x => x.Text == "Remove")).PerformClick).Close(DialogResult.OK);
                StartedApp.WaitFor(() => m_app.Rows(page).Count == 0, "the layout removed");
            }
            finally
            {
                window.Close();
            }
        }

        /// <summary>
        /// A view built from an SQL query in the designer has to list, after Apply, as many rows as
        /// the table it selects from.
        /// </summary>
        [Fact]
        public void AViewFromSql_IsCreatedInTheDesigner_AndAfterApplyListsItsRows()
        {
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                // The query window comes from the designer's ribbon; its name and SQL boxes are
                // then found by their control types.
                var query = m_app.Open(Button(window, "InsertOrUpdateReportUsingQuery"));
                // Its name follows the display name; the query's columns are read as it validates
                // itself (which changes them, and so its view, once).
                m_app.Invoke(() => query.Find<Control>(x => x.GetType().Name == "DvTextEdit").Text = "Zl query");
                m_app.Invoke(() => query.Find<Control>(x => x.GetType().Name == "DvTextAreaEditControl").Text = "SELECT k_idklienta, k_nazwa FROM tb_klient");
                // Two rows mean both selected columns were read back from the query.
                StartedApp.WaitFor(() => m_app.Rows(query.Form).Count == 2, "the query's columns");
                m_app.Run(Button(query, "Create"));
                StartedApp.WaitFor(() => !m_app.Invoke(() => query.Form.Visible), "the query's window to close");

                m_app.Run(Button(window, "Apply"));
                // The view is asked for as ZlQuery, the name that follows from the display name Zl
                // query.
                var rows = ListReportManager.CreateListReportView("ZlQuery").DataSource;
                // ForceLoad fills the data source, so RowCount is the whole count to compare with
                // tb_klient.
                rows.ForceLoad();
                Assert.Equal(DbManager.ExecuteScalar<int>("SELECT count(*) FROM tb_klient"), rows.RowCount);
            }
            finally
            {
                window.Close();
            }
        }

        /// <summary>
        /// After a view is moved out of the sorted order and Apply sorts the views, the focus and
        /// the details must both still be on that view.
        /// </summary>
        [Fact]
        public void AfterApplySortsTheViews_TheViewFocusedIsTheOneItsDetailsShow()
        {
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                var views = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Views"));
                // The grid view is kept so its focused row handle can be read again after each
                // step.
                var grid = m_app.Invoke(() => (GridView)StartedApp.All(views).OfType<GridControl>().First().MainView);
                var row = m_app.Rows(views).FindIndex(x => x.Values.Contains("Klienci"));
                m_app.Run(() => grid.FocusedRowHandle = row);
                StartedApp.WaitFor(() => m_app.Invoke(() => StartedApp.All(views).Any(x => x.GetType().Name == "DvTextEdit" && x.Text == "Klienci")), "the view's details");
                // Moved up out of the order that Apply sorts the views in.
                m_app.Invoke(StartedApp.All(views).OfType<Button>().First(x => x.Text == "Move up").PerformClick);
                // The focus follows the moved row, so one row up is the handle row - 1.
                StartedApp.WaitFor(() => m_app.Invoke(() => grid.FocusedRowHandle) == row - 1, "the view moved up");
                m_app.Run(Button(window, "Apply"));
                // The focused handle is read anew on each poll, and the row there must be Klienci
                // wherever the sort put it; the wait allows 20.
                StartedApp.WaitFor(() => m_app.Rows(views)[m_app.Invoke(() => grid.FocusedRowHandle)].Values.Contains("Klienci"), "the view focused where it is sorted to", 20);
                // The details must still be those of Klienci, not of the view that now sits at its
                // old position.
                Assert.Contains("Klienci", m_app.Invoke(() => StartedApp.All(views).Where(x => x.GetType().Name == "DvTextEdit").Select(x => x.Text).ToList()));
            }
            finally
            {
                window.Close();
            }
        }

        /// <summary>
        /// On opening, the designer focuses a view by itself, and that view's details must show
        /// without any click.
        /// </summary>
        [Fact]
        public void TheDesignerOpens_ShowingTheDetailsOfTheViewItFocuses()
        {
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                var views = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Views"));
                var grid = m_app.Invoke(() => (GridView)StartedApp.All(views).OfType<GridControl>().First().MainView);
                // The display name of whichever row the designer focused; the test focuses nothing
                // itself.
                var focused = m_app.Rows(views)[m_app.Invoke(() => grid.FocusedRowHandle)]["ListDisplayName"];
                StartedApp.WaitFor(() => m_app.Invoke(() => StartedApp.All(views).Any(x => x.GetType().Name == "DvTextEdit" && x.Text == focused)), "the focused view's details", 20);
            }
            finally
            {
                window.Close();
            }
        }

        /// <summary>
        /// A template saved in the view's editor has to survive Apply and give a report page over
        /// that view the template's row order.
        /// </summary>
        [Fact]
        public void ATemplateSavedInTheEditor_IsKeptAfterApply_AndTheReportPageOverTheViewShowsIt()
        {
            // The two clients go in in reverse alphabetical order, so ordering by name shows as a
            // swap.
            DbManager.ExecuteNonQuery("INSERT INTO tb_klient (k_nazwa) VALUES ('Zltpl B'), ('Zltpl A')");
            // The two clients' names in the order a list shows them.
            string Names(Control list) => string.Join(",", m_app.Rows(list).Select(x => x["Nazwa"]).Where(x => x.StartsWith("Zltpl")));
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            // The view's model is held so the saved template can be watched for and reset to null
            // in the finally block.
            var view = ListReportManager.CompanyUnitManager.Model.Views.OfType<FenraNix.Reports.Models.ReportSourceViewModel>().Single(x => x.Name == "Klienci");
            try
            {
                var views = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Views"));
                var row = m_app.Rows(views).FindIndex(x => x.Values.Contains("Klienci"));
                m_app.Run(() => ((GridView)StartedApp.All(views).OfType<GridControl>().First().MainView).FocusedRowHandle = row);
                StartedApp.WaitFor(() => m_app.Invoke(() => StartedApp.All(views).OfType<Button>().Any(x => x.Text == "EditTemplate")), "the view's details");
                var editor = m_app.Open(m_app.Invoke(() => StartedApp.All(views).OfType<Button>().Single(x => x.Text == "EditTemplate")).PerformClick);
                string asked = null;
                try
                {
                    // Before any order is set, the preview shows B before A, the order they were
                    // inserted in.
                    StartedApp.WaitFor(() => Names(editor.Form) == "Zltpl B,Zltpl A", "the preview's rows");
                    // The report's settings: on their Order tab the name is added from the column chooser.
                    var settings = m_app.Open(editor.Find<Button>(x => x.Text == "Settings").PerformClick);
                    try
                    {
                        var order = m_app.Invoke(() => StartedApp.All(settings.Form).OfType<XtraTabPage>().Single(x => x.Text == "Order"));
                        // The Order tab is selected before its AddColumn button is clicked.
                        m_app.Invoke(() => StartedApp.All(settings.Form).OfType<XtraTabControl>().Single(x => x.TabPages.Contains(order)).SelectedTabPage = order);
                        var chooser = m_app.Open(m_app.Invoke(() => StartedApp.All(order).OfType<Button>().Single(x => x.Text == "AddColumn")).PerformClick);
                        try
                        {
                            // The Nazwa column is found by its display name, focused in the
                            // chooser and added, so the Order list holds that one column.
                            var column = m_app.Rows(chooser.Form).FindIndex(x => x["DisplayName"] == "Nazwa");
                            m_app.Run(() => ((GridView)chooser.Find<GridControl>().MainView).FocusedRowHandle = column);
                            m_app.Invoke(chooser.Find<Button>(x => x.Text == "Add").PerformClick);
                            StartedApp.WaitFor(() => m_app.Rows(order).Count == 1, "the order's column");
                        }
                        finally
                        {
                            chooser.Close();
                        }
                    }
                    finally
                    {
                        settings.Close();
                    }
                    // Once ordered by Nazwa, the preview swaps to A before B.
                    StartedApp.WaitFor(() => Names(editor.Form) == "Zltpl A,Zltpl B", "the preview in the new order");
                }
                finally
                {
                    // Closing asks whether to save; its Yes saves the template into the view.
                    var question = m_app.Open(() => editor.Form.Close());
                    // The question's text is only kept here; it is asserted after the editor has
                    // closed, so a failing assert cannot leave the editor open.
                    asked = question.Texts.Last();
                    // Yes is matched with any & taken out, the mark a button's text may carry for
                    // its access key.
                    m_app.Invoke(question.Find<Button>(x => x.Text.Replace("&", "") == "Yes").PerformClick);
                    StartedApp.WaitFor(() => !m_app.Invoke(() => editor.Form.Visible), "the editor to close");
                }
                Assert.Equal("Save changes?", asked);
                // The template reaches the view's model after the editor closes, so it is polled
                // for.
                StartedApp.WaitFor(() => view.Template != null, "the saved template");
                m_app.Run(Button(window, "Apply"));
            }
            finally
            {
                window.Close();
                // The template is cleared on the model here; the unit applied above still has to
                // give it to the report page opened below.
                m_app.Invoke(() => view.Template = null);
            }

            // The app's report page over the view, made from the applied unit, lists in the template's order.
            var desktop = m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop);
            // A report page over Klienci gets the next free ID, worked out as in the synchronizing
            // test.
            var added = new ZakladkaRaportowa { ID = ListReportManager.Pages.Select(x => x.ID).DefaultIfEmpty(0).Max() + 1, Nazwa = "Zlrep tpl", NazwaWidoku = "Klienci" };
            ListReportManager.Pages.Add(added);
            var page = m_app.Invoke(() =>
            {
                ((IAllarenAppWindowProviderRefreshSupport)desktop.WindowsProvider).Refresh();
                return desktop.AddWindow(desktop.WindowsProvider.GetIdentities().Single(x => x.Definition is ReportPageWindowDefinition && x.Definition.Caption == "Zlrep tpl"), true);
            });
            try
            {
                var control = m_app.Invoke(() => (Control)((ReportPageControl)page.Content).ListControl);
                // Polls until both clients are listed, which Names shows by a comma, and only then
                // checks their order.
                StartedApp.WaitFor(() => Names(control).Contains(","), "the page's rows");
                Assert.Equal("Zltpl A,Zltpl B", Names(control));
            }
            finally
            {
                // The page is closed, removed and the provider refreshed, whether the assert
                // passed or not.
                m_app.Run(page.Close);
                ListReportManager.Pages.Remove(added);
                m_app.Run(((IAllarenAppWindowProviderRefreshSupport)desktop.WindowsProvider).Refresh);
            }
        }

        /// <summary>
        /// The template of a new layout, edited in its own designer with one row added, has to be
        /// there when that designer is opened again.
        /// </summary>
        [Fact]
        public void ALayoutsTemplate_EditedFromItsDetails_IsKeptByTheLayout()
        {
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                var views = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Views"));
                var row = m_app.Rows(views).FindIndex(x => x.Values.Contains("Klienci"));
                m_app.Run(() => ((GridView)StartedApp.All(views).OfType<GridControl>().First().MainView).FocusedRowHandle = row);
                XtraTabPage page = null;
                StartedApp.WaitFor(() => (page = m_app.Invoke(() => StartedApp.All(views).OfType<XtraTabPage>().FirstOrDefault(x => x.Text == "Layouts"))) != null, "the view's layouts");
                m_app.Invoke(() => StartedApp.All(views).OfType<XtraTabControl>().Single(x => x.TabPages.Contains(page)).SelectedTabPage = page);
                m_app.Invoke(StartedApp.All(page).OfType<Button>().Single(x => x.Text == "Add").PerformClick);
                // The layout added is focused: its details show its own commands.
                StartedApp.WaitFor(() => m_app.Invoke(() => StartedApp.All(page).OfType<Button>().Any(x => x.Text == "EditLayoutTemplate")), "the layout's details");
                // Kept as an action so the same button can open the layout designer twice.
                Action edit = () => StartedApp.All(page).OfType<Button>().Single(x => x.Text == "EditLayoutTemplate").PerformClick();
                var designer = m_app.Open(edit);
                // Its Children list, the lowest, is in sight under Rows and Columns.
                var children = m_app.Invoke(() => designer.Form.RectangleToClient(StartedApp.All(designer.Form).OfType<GridControl>()
                    .Select(x => x.RectangleToScreen(x.ClientRectangle)).OrderBy(x => x.Top).Last()));
                // The lowest grid on the form, by the top of its screen rectangle, is the Children
                // list; it must be over 100 pixels high and lie wholly in the form's client area.
                Assert.True(children.Height > 100 && m_app.Invoke(() => designer.Form.ClientRectangle).Contains(children), children.ToString());
                // A row added (the first list), then OK.
                m_app.Invoke(StartedApp.All(designer.Form).OfType<Button>().First(x => x.Text == "Add").PerformClick);
                // The first Add on the form belongs to the first list, Rows, which must then hold
                // one row.
                StartedApp.WaitFor(() => m_app.Rows(designer.Form).Count == 1, "the row added");
                m_app.Run(Button(designer, "Ok"));
                StartedApp.WaitFor(() => !m_app.Invoke(() => designer.Form.Visible), "the layout designer to close");

                // Opened again, the designer shows the layout kept.
                designer = m_app.Open(edit);
                // Single shows the row was kept once, neither lost nor doubled.
                Assert.Single(m_app.Rows(designer.Form));
                designer.Close();
            }
            finally
            {
                window.Close();
                // Layouts is not public, so it is read by reflection and cleared as an IList,
                // leaving Klienci with no layouts for the tests that expect to add the first one.
                var view = m_app.Invoke(() => ListReportManager.CompanyUnitManager.Model.Views.Single(x => x.Name == "Klienci"));
                m_app.Invoke(((System.Collections.IList)view.GetType().GetProperty("Layouts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view)).Clear);
            }
        }

        /// <summary>
        /// A chart and a pivot added in the editor's Components window, then the chart removed,
        /// must be what the window shows when opened again.
        /// </summary>
        [Fact]
        public void TheTemplateEditorsComponents_AddAChartAndAPivot_RemoveOneAnswered_AndOpenWithThem()
        {
            // Clicks the first visible button with this caption, with & marks taken out of the
            // button texts before they are compared.
            Action Click(StartedApp.OpenWindow w, string caption) => () => StartedApp.All(w.Form).OfType<Button>().First(x => x.Text.Replace("&", "") == caption && x.Visible).PerformClick();
            // Finds the item by text among the visible ContextMenuStrips, read from the weak
            // references in ToolStripManager's private static toolstrips list; a reference whose
            // Target is gone gives null, which OfType drops.
            ToolStripItem Item(string text) => m_app.Invoke(() => ((System.Collections.IEnumerable)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Cast<WeakReference>()
                .Select(x => x.Target).OfType<ContextMenuStrip>().Where(x => x.Visible).SelectMany(x => x.Items.Cast<ToolStripItem>()).FirstOrDefault(x => x.Text == text));
            List<string> Names(StartedApp.OpenWindow w) => m_app.Rows(w.Form).Select(x => x["Name"]).ToList();
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            // Declared outside the try so the finally block can close whichever was opened; null
            // means that step was not reached.
            StartedApp.OpenWindow editor = null, components = null;
            try
            {
                // A view made from SQL, focused, shows its details with its template's editor (the
                // template saved as it closes is the view's own).
                var query = m_app.Open(Button(window, "InsertOrUpdateReportUsingQuery"));
                // The view gets its own display name so its row and the editor's title can be told
                // apart from the other views.
                m_app.Invoke(() => query.Find<Control>(x => x.GetType().Name == "DvTextEdit").Text = "Zl components");
                m_app.Invoke(() => query.Find<Control>(x => x.GetType().Name == "DvTextAreaEditControl").Text = "SELECT k_idklienta, k_nazwa FROM tb_klient");
                StartedApp.WaitFor(() => m_app.Rows(query.Form).Count == 2, "the query's columns");
                m_app.Run(Button(query, "Create"));
                StartedApp.WaitFor(() => !m_app.Invoke(() => query.Form.Visible), "the query's window to close");
                var views = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Views"));
                var row = m_app.Rows(views).FindIndex(x => x.Values.Contains("Zl components"));
                m_app.Run(() => ((GridView)StartedApp.All(views).OfType<GridControl>().First().MainView).FocusedRowHandle = row);
                StartedApp.WaitFor(() => window.Find<Control>(x => x.GetType().Name == "DvTextEdit" && x.Text == "Zl components") != null, "the view's details");
                // Opening the template editor needs the view's details, polled for above, to be
                // shown.
                editor = m_app.Open(Click(window, "EditTemplate"));
                // The editor's title is the display name of the view it edits.
                Assert.Equal("Zl components", editor.Title);
                components = m_app.Open(Click(editor, "Components"));
                foreach (var type in new[] { "Chart", "Pivot" })
                {
                    m_app.Run(Click(components, "Add"));
                    // Add opens a context menu; its item is polled for until the menu shows.
                    StartedApp.WaitFor(() => Item(type) != null, "the Add menu");
                    var template = m_app.Open(Item(type).PerformClick);
                    // A new chart is set up by its wizard first.
                    if (type == "Chart")
                        template = m_app.Open(Click(template, "OK"));
                    // Each template window must host a control named Dv plus the type,
                    // DvChartControl for Chart and DvPivotControl for Pivot.
                    Assert.NotNull(template.Find<Control>(x => x.GetType().Name == "Dv" + type + "Control"));
                    template.Close();
                }
                // Each name is numbered within its type: one of each gives Chart 1 and Pivot 1.
                Assert.Equal(new[] { "Chart 1", "Pivot 1" }, Names(components));

                // The chart focused is removed once its question is answered.
                m_app.Run(() => ((DevExpress.XtraGrid.Views.Base.ColumnView)components.Find<GridControl>().MainView).FocusedRowHandle = 0);
                // The chart is the focused row, handle 0, when Remove is clicked.
                var question = m_app.Open(Click(components, "Remove"));
                Assert.Contains("wykres", question.Texts.Last());
                m_app.Run(Click(question, "OK"));
                StartedApp.WaitFor(() => m_app.Rows(components.Form).Count == 1, "the chart removed");
                components.Close();
                // Opened again, the list must hold only the pivot, so the removal was kept by the
                // editor and not only by the window's list.
                components = m_app.Open(Click(editor, "Components"));
                Assert.Equal(new[] { "Pivot 1" }, Names(components));
            }
            finally
            {
                // Closed in the reverse order of opening: components, then the editor, then the
                // designer.
                components?.Close();
                if (editor != null)
                {
                    // Its closing asks whether to save: No closes it unsaved.
                    m_app.Run(Click(m_app.Open(() => editor.Form.Close()), "No"));
                    StartedApp.WaitFor(() => !m_app.Invoke(() => editor.Form.Visible), "the editor to close");
                }
                window.Close();
            }
        }

        /// <summary>
        /// The tabs of a view's details are exactly the groups it puts something in, in this order.
        /// </summary>
        [Fact]
        public void AViewsDetails_ShowTheTabsOfTheGroupsItUses_CaptionedByTheirTexts()
        {
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                var views = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Views"));
                XtraTabControl tabs = null;
                // The details' tab control is the one holding a Columns page; it is polled for for
                // up to 20 while the designer shows the focused view.
                StartedApp.WaitFor(() => (tabs = m_app.Invoke(() => StartedApp.All(views).OfType<XtraTabControl>().FirstOrDefault(x => x.TabPages.Any(p => p.Text == "Columns")))) != null, "the focused view's details", 20);
                // The groups the view declares but puts nothing in (relations, arguments...) are not shown.
                Assert.Equal(new[] { "Columns", "SQL", "Variants", "Layouts", "Style", "Settings" }, m_app.Invoke(() => tabs.TabPages.Cast<XtraTabPage>().Select(x => x.Text).ToList()));
            }
            finally
            {
                window.Close();
            }
        }

        [Fact]
        public void AViewRenamedInItsDetails_ShowsItsNewNameInTheList()
        {
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            // The view model is held so its display name can be put back in the finally block.
            var view = m_app.Invoke(() => ListReportManager.CompanyUnitManager.Model.Views.Single(x => x.DisplayName == "Klienci"));
            try
            {
                var views = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Views"));
                var grid = m_app.Invoke(() => (GridView)StartedApp.All(views).OfType<GridControl>().First().MainView);
                var row = m_app.Rows(views).FindIndex(x => x.Values.Contains("Klienci"));
                m_app.Run(() => grid.FocusedRowHandle = row);
                Control name = null;
                // The name box is the DvTextEdit that shows Klienci once the details are up.
                StartedApp.WaitFor(() => (name = m_app.Invoke(() => StartedApp.All(views).FirstOrDefault(x => x.GetType().Name == "DvTextEdit" && x.Text == "Klienci"))) != null, "the view's details");
                // The text the list draws (its cells are read as they are painted).
                var painted = false;
                // The handler goes on the grid's inner DataGridView before the rename, so the
                // repaint the rename causes is not missed; |= keeps painted true once any cell is
                // formatted with the new name.
                m_app.Invoke(() =>
                {
                    var cells = StartedApp.All(grid.GridControl).OfType<DataGridView>().Single();
                    cells.CellFormatting += (s, e) => painted |= Equals(e.Value, "Klienci Zl");
                });
                // Renaming only through the box: the list must show the new name with no other
                // step.
                m_app.Invoke(() => name.Text = "Klienci Zl");
                StartedApp.WaitFor(() => m_app.Invoke(() => painted), "the renamed view's row", 20);
            }
            finally
            {
                window.Close();
                // The display name is put back on the model whether the wait succeeded or not.
                m_app.Invoke(() => view.DisplayName = "Klienci");
            }
        }

        /// <summary>
        /// When a second table is focused in the synchronizing window, its details must be laid out
        /// whole inside their Settings group.
        /// </summary>
        [Fact]
        public void Synchronize_ASecondTablesDetails_AreWholeInTheirGroup()
        {
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            StartedApp.OpenWindow sync = null;
            try
            {
                sync = m_app.Open(Button(window, "SynchronizeAsync"));
                while (sync.Form.GetType().Name == "ProgressScreen")
                    sync = m_app.Dialog();
                // The first table's details are shown on opening; tb_klient is then focused as the
                // second table.
                StartedApp.WaitFor(() => sync.Find<CheckBox>(x => x.Text == "Include") != null, "the first table's details");
                var row = m_app.Rows(sync.Form).FindIndex(x => x["TableFullName"] == "public.tb_klient");
                m_app.Run(() => ((GridView)sync.Find<GridControl>().MainView).FocusedRowHandle = row);
                // Its key's editor lies inside its Settings group, as wide as the group.
                StartedApp.WaitFor(() => m_app.Invoke(() =>
                {
                    var key = StartedApp.All(sync.Form).FirstOrDefault(x => x.GetType().Name == "DvTextEdit" && x.Text == "k_idklienta");
                    var group = StartedApp.All(sync.Form).OfType<GroupBox>().Single(x => x.Text == "Settings");
                    // True only when the box showing k_idklienta lies wholly in the Settings
                    // group's client area and is wider than half the group: a 400-pixel group
                    // needs a box over 200 pixels.
                    return key != null && group.RectangleToScreen(group.ClientRectangle).Contains(key.RectangleToScreen(key.ClientRectangle)) && key.Width > group.Width / 2;
                }), "the second table's details whole", 20);
            }
            finally
            {
                // sync is null if opening the synchronizing window threw, so it is closed only
                // when it was opened.
                sync?.Close();
                window.Close();
            }
        }

        /// <summary>
        /// A view whose SQL selects from a table that does not exist must keep its window open with
        /// the error in a tooltip and add no view.
        /// </summary>
        [Fact]
        public void AViewFromSqlOverAMissingTable_StaysOpenWithItsError_AndAddsNoView()
        {
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                var query = m_app.Open(Button(window, "InsertOrUpdateReportUsingQuery"));
                m_app.Invoke(() => query.Find<Control>(x => x.GetType().Name == "DvTextEdit").Text = "Zl missing");
                var sql = query.Find<Control>(x => x.GetType().Name == "DvTextAreaEditControl");
                // zl_missing is never created, so the query's validation fails.
                m_app.Invoke(() => sql.Text = "SELECT id FROM zl_missing");
                m_app.Run(Button(query, "Create"));
                // What Create posted (a closing) has run.
                m_app.Run(() => { });
                // Whatever Create posted has run by now, and the window must still be open.
                Assert.True(m_app.Invoke(() => query.Form.Visible));
                // The query's error is the tooltip its box shows as the pointer rests on it (the
                // tooltip that the pointer entering it shows).
                var tip = m_app.Invoke(() =>
                {
                    // The tooltip is reached through the box's MouseEnter handlers: Component's
                    // private Events list gives the MouseEnter delegate, whose ToolTip target
                    // holds its private tooltip_window form.
                    var events = (System.ComponentModel.EventHandlerList)typeof(System.ComponentModel.Component).GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sql);
                    var entered = events[typeof(Control).GetField("MouseEnterEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)];
                    return (Control)typeof(ToolTip).GetField("tooltip_window", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(entered?.GetInvocationList().Select(x => x.Target).OfType<ToolTip>().First());
                });
                var box = m_app.Invoke(() => sql.RectangleToScreen(sql.ClientRectangle));
                // xdotool moves the real pointer to the box's centre and then 2 pixels further, a
                // move inside the box after entering it: a box at (100, 200) of 300 by 80 pixels
                // gets the pointer at (250, 240), then (252, 242).
                System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {box.X + box.Width / 2} {box.Y + box.Height / 2} mousemove_relative --sync 2 2").WaitForExit();
                StartedApp.WaitFor(() => m_app.Invoke(() => tip.Visible && tip.Text.Contains("zl_missing")), "the query's error shown at its box", 20);
                query.Close();
                StartedApp.WaitFor(() => !m_app.Invoke(() => query.Form.Visible), "the query's window to close");
                // Its caller has read the answer.
                m_app.Run(() => { });
                // ZlMissing, the name that follows from Zl missing, must not be among the model's
                // views.
                Assert.DoesNotContain(m_app.Invoke(() => ListReportManager.CompanyUnitManager.Model.Views.Select(x => x.Name).ToList()), x => x == "ZlMissing");
            }
            finally
            {
                window.Close();
            }
        }

        /// <summary>
        /// A child of a layout, given a content and two styles through its cells' drop-downs, has
        /// to keep them after Ok.
        /// </summary>
        [Fact]
        public void ALayoutsChild_GivenAContentAndStylesInItsCells_IsKeptByOk()
        {
            // Real clicks and keys, where the control draws the area.
            void Click(Control c, System.Drawing.Rectangle area)
            {
                // The area is turned into screen coordinates on the UI thread, and xdotool then
                // clicks its centre with button 1.
                var r = m_app.Invoke(() => c.RectangleToScreen(area));
                System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {r.X + r.Width / 2} {r.Y + r.Height / 2} click 1").WaitForExit();
            }
            // xdotool sends the named key, such as F2 or Return, to the window that has the focus.
            void Key(string key) => System.Diagnostics.Process.Start("xdotool", "key " + key).WaitForExit();
            // The first visible DevExpress popup form, or null when none is open; the waits below
            // use both cases.
            Form Popup() => m_app.Invoke(() => Application.OpenForms.OfType<DevExpress.XtraEditors.PopupBaseForm>().FirstOrDefault(x => x.Visible));
            // The lowest grid of the form by screen top, the Children list both times the designer
            // is opened.
            GridControl Lowest(Form form) => m_app.Invoke(() => StartedApp.All(form).OfType<GridControl>().OrderBy(x => x.RectangleToScreen(x.ClientRectangle).Top).Last());
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                var views = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Views"));
                var row = m_app.Rows(views).FindIndex(x => x.Values.Contains("Klienci"));
                m_app.Run(() => ((GridView)StartedApp.All(views).OfType<GridControl>().First().MainView).FocusedRowHandle = row);
                XtraTabPage page = null;
                StartedApp.WaitFor(() => (page = m_app.Invoke(() => StartedApp.All(views).OfType<XtraTabPage>().FirstOrDefault(x => x.Text == "Layouts"))) != null, "the view's layouts");
                m_app.Invoke(() => StartedApp.All(views).OfType<XtraTabControl>().Single(x => x.TabPages.Contains(page)).SelectedTabPage = page);
                m_app.Invoke(StartedApp.All(page).OfType<Button>().Single(x => x.Text == "Add").PerformClick);
                StartedApp.WaitFor(() => m_app.Invoke(() => StartedApp.All(page).OfType<Button>().Any(x => x.Text == "EditLayoutTemplate")), "the layout's details");
                Action edit = () => StartedApp.All(page).OfType<Button>().Single(x => x.Text == "EditLayoutTemplate").PerformClick();
                var designer = m_app.Open(edit);
                // A child added by the Add of the Children list (the lowest).
                var children = Lowest(designer.Form);
                // The Add found in the Children list's parent is that list's own, not the first
                // list's.
                m_app.Invoke(StartedApp.All(children.Parent).OfType<Button>().First(x => x.Text == "Add").PerformClick);
                StartedApp.WaitFor(() => m_app.Rows(children).Count == 1, "the child added");
                // Its cells' drop-downs opened as a user opens them: the cell clicked, then F2.
                var grid = m_app.Invoke(() => StartedApp.All(children).OfType<DataGridView>().Single());
                // The cell is clicked, then F2 opens its drop-down; the wait allows 20 for the
                // popup to show.
                void Edit(string column)
                {
                    Click(grid, m_app.Invoke(() => grid.GetCellDisplayRectangle(grid.Columns[column].Index, 0, false)));
                    Key("F2");
                    StartedApp.WaitFor(() => Popup() != null, column + "'s drop-down", 20);
                }
                // The Content: a column of the view's tree, its node clicked, then Enter.
                Edit("Content");
                var tree = m_app.Invoke(() => StartedApp.All(Popup()).OfType<DataGridView>().Single());
                // Single throws unless exactly one node's first cell shows Nazwa.
                var node = m_app.Invoke(() => Enumerable.Range(0, tree.RowCount).Single(i => Convert.ToString(tree.Rows[i].Cells[0].FormattedValue) == "Nazwa"));
                Click(tree, m_app.Invoke(() => tree.GetCellDisplayRectangle(0, node, false)));
                // Return picks the focused node, and the popup's closing shows the content was
                // taken.
                Key("Return");
                StartedApp.WaitFor(() => Popup() == null, "the content chosen", 20);
                // The styles: an item of their lists clicked.
                foreach (var (column, item) in new[] { ("FontStyle", "Body 1"), ("TextColorStyle", "Primary") })
                {
                    // Each style column is opened the same way, and a click on the item in its
                    // list picks it and closes the popup.
                    Edit(column);
                    var list = m_app.Invoke(() => StartedApp.All(Popup()).OfType<DataGridView>().Single());
                    var index = m_app.Rows(Popup()).FindIndex(x => x.Values.Contains(item));
                    Click(list, m_app.Invoke(() => list.GetCellDisplayRectangle(0, index, false)));
                    StartedApp.WaitFor(() => Popup() == null, item + " chosen", 20);
                }
                m_app.Run(Button(designer, "Ok"));
                StartedApp.WaitFor(() => !m_app.Invoke(() => designer.Form.Visible), "the layout designer to close");

                // Opened again, the designer shows the child kept.
                designer = m_app.Open(edit);
                // Single: the child must be the one row kept in the Children list.
                var kept = m_app.Rows(Lowest(designer.Form)).Single();
                designer.Close();
                // The three cells are joined so that one assert shows them all when it fails.
                Assert.Equal("Nazwa,Body 1,Primary", kept["Content"] + "," + kept["FontStyle"] + "," + kept["TextColorStyle"]);
            }
            finally
            {
                window.Close();
                // The layouts of Klienci are cleared by reflection, as in the first layout test,
                // so the next tests find none.
                var view = m_app.Invoke(() => ListReportManager.CompanyUnitManager.Model.Views.Single(x => x.Name == "Klienci"));
                m_app.Invoke(((System.Collections.IList)view.GetType().GetProperty("Layouts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view)).Clear);
            }
        }

        /// <summary>
        /// The tabs of a view's details must stretch with the room they get.
        /// </summary>
        [Fact]
        public void AViewsDetailsTabs_FillTheRoomTheDetailsHave()
        {
            var window = m_app.Open(m_app.Command<ShowReportsDesignerCommand>().Execute);
            try
            {
                var views = m_app.Invoke(() => StartedApp.All(window.Form).OfType<XtraTabPage>().Single(x => x.Text == "Views"));
                XtraTabPage columns = null;
                StartedApp.WaitFor(() => (columns = m_app.Invoke(() => StartedApp.All(views).OfType<XtraTabPage>().FirstOrDefault(x => x.Text == "Columns"))) != null, "the focused view's details", 20);
                // The Columns tab's list takes its page, and grows as the window does.
                var list = m_app.Invoke(() => StartedApp.All(columns).OfType<GridControl>().Single());
                // The list's height is read before the form grows by 100 pixels; it must grow by
                // exactly those 100, so each container between the form and the list has to
                // stretch with it.
                var height = m_app.Invoke(() => list.Height);
                m_app.Run(() => window.Form.Height += 100);
                StartedApp.WaitFor(() => m_app.Invoke(() => list.Height) == height + 100, "the view's columns to grow with the window", 20);
            }
            finally
            {
                window.Close();
            }
        }
    }
}
