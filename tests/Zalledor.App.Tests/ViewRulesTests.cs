/*
 * Drives the running app's windows from xUnit to check that the Import plug-in's procedure
 * designer shows what its view models declare. It covers the buttons beside a stage, a controller
 * that locks once a step exists, green mapped fields, the output-field choices and step
 * renumbering. Every test reaches controls through the shared StartedApp. Open runs an action and
 * returns the window it brings up, Invoke touches controls on the UI thread, and WaitFor polls for
 * effects that arrive later. Several tests close the designer with its OK and then read the
 * settings row named ImportPlugin to confirm what was stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Xunit;
using Zalledor.App.Commands.Menu.Settings;
using Zalledor.Data.DB;
using Zalledor.Services.Plugins;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// What the view models declare for one member reaches the screen: its commands beside it,
    /// its CanWrite, Color and Icon rules and its drop-down's items, in the Import plug-in's windows.
    /// </summary>
    [Collection("App")]
    public class ViewRulesTests
    {
        /// <summary>
        /// The fixture shared by the "App" collection; every control access below goes through it
        /// rather than touching forms directly.
        /// </summary>
        private readonly StartedApp m_app;

        public ViewRulesTests(StartedApp app) => m_app = app;

        /// <summary>
        /// The procedures' designer as the plug-in list's Settings opens it, with its list.
        /// </summary>
        private (StartedApp.OpenWindow List, StartedApp.OpenWindow Designer) OpenDesigner()
        {
            var list = m_app.Open(m_app.Command<ShowPluginManagerCommand>().Execute);
            // The plug-in grid's data source must be an IList of PluginRow, otherwise the cast
            // fails here.
            var rows = m_app.Invoke(() => ((IList)list.Find<GridControl>().DataSource).Cast<PluginListViewModel.PluginRow>().ToList());
            // The row's index in the data source is used as its row handle, which makes the
            // ImportPlugin.dll row the one that Settings acts on.
            m_app.Invoke(() => ((DevExpress.XtraGrid.Views.Base.ColumnView)list.Find<GridControl>().MainView).FocusedRowHandle = rows.FindIndex(x => x.Name == "ImportPlugin.dll"));
            // The list window is returned with the designer so that callers can close both.
            return (list, m_app.Open(((SimpleButton)list.Find<Control>(x => x.Text == "Settings")).PerformClick));
        }
        /// <summary>
        /// Single throws unless exactly one ribbon item carries the caption, so a missing or
        /// duplicated menu entry fails the test at this point.
        /// </summary>
        private static void Menu(StartedApp app, StartedApp.OpenWindow w, string caption) => app.Invoke(() => w.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == caption).PerformClick());

        [Fact]
        public void Stage_ShowsItsScriptAndRefreshButtons_LocksItsControllerOnceAStepExists_ColoursMappedFields_AndTakesAnOutputField()
        {
            var (_, designer) = OpenDesigner();
            // Only visible controls match, so a hidden control with the same text or type
            // elsewhere in the window is never picked.
            T Shown<T>(Func<T, bool> match) where T : Control => designer.Find<T>(x => x.Visible && match(x));
            // The controller is told apart from the output-field look-up by its data source
            // holding the key "/CRM/Zdarzenia"; the look-up at the output step excludes that key.
            LookUpEdit Controller() => Shown<LookUpEdit>(x => x.Properties.DataSource is IDictionary d && d.Contains("/CRM/Zdarzenia"));
            Menu(m_app, designer, "Dodaj procedurę");
            // LookUpEdit derives from TextEdit, so it is excluded here to reach the plain name
            // box.
            m_app.Invoke(() => Shown<TextEdit>(x => !(x is LookUpEdit)).EditValue = "Reguły widoku");
            m_app.Invoke(() => Shown<SimpleButton>(x => x.Text == "Dodaj etap").PerformClick());
            // The stage's activation script (a CommandBar button beside Włączony) opens its editor; Odśwież stands beside the controller.
            var script = m_app.Open(Shown<SimpleButton>(x => x.Text == "" && x.Parent?.Parent?.Controls.Cast<Control>().Any(c => c.Text == "Włączony") == true).PerformClick);
            // Finding "Kod" among the window's texts is taken as proof that the script editor
            // opened.
            Assert.Contains("Kod", script.Texts);
            script.Close();
            // Odśwież is searched among all descendants of the controller's grandparent, which
            // places it in the same container as the controller.
            Assert.True(m_app.Invoke(() => StartedApp.All(Controller().Parent.Parent).Any(x => x is SimpleButton && x.Text == "Odśwież")));
            // With no step yet, the controller can still be changed.
            Assert.False(m_app.Invoke(() => Controller().ReadOnly));
            m_app.Invoke(() => Controller().EditValue = "/CRM/Zdarzenia");

            var step = m_app.Open(Shown<SimpleButton>(x => x.Text == "Dodaj krok").PerformClick);
            // The step's path lies under the controller chosen just above.
            m_app.Invoke(() => step.Find<LookUpEdit>().EditValue = "/CRM/Zdarzenia/Dodaj");
            var fields = step.Find<DataGridView>();
            m_app.Invoke(() =>
            {
                // The fourth cell (index 3) of the Temat row takes the mapping. BeginEdit,
                // EditingControl and EndEdit type the value the way a user would, so the grid
                // commits it.
                fields.CurrentCell = fields.Rows.Cast<DataGridViewRow>().Single(x => (string)x.Cells[0].Value == "Temat").Cells[3];
                fields.BeginEdit(true);
                fields.EditingControl.Text = "Temat";
                fields.EndEdit();
            });
            // A mapped field's cells are green, an unmapped one's keep the grid's colour.
            Color Fore(string field) => m_app.Invoke(() =>
            {
                var row = fields.Rows.Cast<DataGridViewRow>().Single(x => (string)x.Cells[0].Value == field);
                // A fresh cell style is handed to the grid. Whatever ForeColor the formatting
                // handlers leave in it is the colour that painting would use, and Color.Empty
                // means no handler set one.
                var e = new DataGridViewCellFormattingEventArgs(0, row.Index, row.Cells[0].Value, typeof(string), new DataGridViewCellStyle());
                // OnCellFormatting is protected, so it is called through reflection to raise
                // CellFormatting without painting.
                typeof(DataGridView).GetMethod("OnCellFormatting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { typeof(DataGridViewCellFormattingEventArgs) }, null).Invoke(fields, new object[] { e });
                return e.CellStyle.ForeColor;
            });
            // The colours are compared by ToArgb because Color equality also compares whether a
            // colour is named.
            Assert.Equal(Color.FromArgb(76, 175, 80).ToArgb(), Fore("Temat").ToArgb());
            Assert.True(Fore("IDProcedury").IsEmpty);
            // OK closes the step window; the wait below keeps later lookups from racing its close.
            Menu(m_app, step, "OK");
            StartedApp.WaitFor(() => !m_app.Invoke(() => step.Form.Visible), "the step to close");

            // With a step the controller is locked and Pole wynikowe offers the step's fields (a dictionary: keys as values).
            StartedApp.WaitFor(() => m_app.Invoke(() => Controller().ReadOnly), "the controller to lock", 20);
            // The output field's look-up is the string dictionary without the controller's key;
            // its keys are offered as the values.
            var output = Shown<LookUpEdit>(x => x.Properties.DataSource is IDictionary<string, string> d && !d.ContainsKey("/CRM/Zdarzenia"));
            var field = m_app.Invoke(() => ((IDictionary<string, string>)output.Properties.DataSource).First());
            m_app.Invoke(() => output.EditValue = field.Key);
            Menu(m_app, designer, "OK");
            StartedApp.WaitFor(() => !m_app.Invoke(() => designer.Form.Visible), "the designer to close");
            // Spaces are stripped so that the stored JSON matches whether or not it is written
            // with spaces after colons.
            Assert.Contains("\"OutputFieldPath\":\"" + field.Key + "\"", DbManager.ExecuteScalar<string>("SELECT value FROM settings WHERE name = {0}", "ImportPlugin").Replace(" ", ""));
        }

        [Fact]
        public void Import_OffersAProcedureMadeThroughProcedury_AtOnce()
        {
            // The import command is found by its caption; Single requires exactly one such
            // command.
            var window = m_app.Open(m_app.Commands.Single(x => x.Caption == "Importuj obiekty").Execute);
            var procedures = window.Find<LookUpEdit>();
            // Procedury opens the same designer from inside the import window.
            var designer = m_app.Open(window.Find<SimpleButton>(x => x.Text == "Procedury").PerformClick);
            Menu(m_app, designer, "Dodaj procedurę");
            m_app.Invoke(() => designer.Find<TextEdit>(x => x.Visible && !(x is LookUpEdit)).EditValue = "Z Procedur");
            Menu(m_app, designer, "OK");
            StartedApp.WaitFor(() => !m_app.Invoke(() => designer.Form.Visible), "the designer to close");
            // The new name has to reach the import window's look-up values without reopening that
            // window; the last argument gives it a longer wait of 20.
            StartedApp.WaitFor(() => m_app.Invoke(() => ((IDictionary<string, string>)procedures.Properties.DataSource).Values.Contains("Z Procedur")), "the procedure to be offered", 20);
            window.Close();
        }

        [Fact]
        public void StagesScriptButton_ShowsWhole_AndItsEditorsOkKeepsTheScript()
        {
            var (list, designer) = OpenDesigner();
            T Shown<T>(Func<T, bool> match) where T : Control => designer.Find<T>(x => x.Visible && match(x));
            Menu(m_app, designer, "Dodaj procedurę");
            m_app.Invoke(() => Shown<SimpleButton>(x => x.Text == "Dodaj etap").PerformClick());
            // The button beside Włączony lies whole in its bar (it was cut to the check box's height).
            var button = Shown<SimpleButton>(x => x.Text == "" && x.Parent?.Parent?.Controls.Cast<Control>().Any(c => c.Text == "Włączony") == true);
            // The button counts as whole when its bounds lie inside its parent's client rectangle.
            StartedApp.WaitFor(() => m_app.Invoke(() => button.Parent.ClientRectangle.Contains(button.Bounds)), "the script button whole", 20);
            // Its editor's OK keeps the script written there; the designer's OK stores it.
            var script = m_app.Open(button.PerformClick);
            m_app.Invoke(() => script.Find<MemoEdit>().EditValue = "return 1 == 1;");
            // The editor's OK has to hand the script back to the designer before the designer's
            // own OK stores it.
            Menu(m_app, script, "OK");
            StartedApp.WaitFor(() => !m_app.Invoke(() => script.Form.Visible), "the editor to close");
            Menu(m_app, designer, "OK");
            StartedApp.WaitFor(() => !m_app.Invoke(() => designer.Form.Visible), "the designer to close");
            list.Close();
            // The raw stored value is checked for the script text, without parsing it.
            Assert.Contains("return 1 == 1;", DbManager.ExecuteScalar<string>("SELECT value FROM settings WHERE name = {0}", "ImportPlugin"));
        }

        [Fact]
        public void StagesRefresh_RenumbersItsSteps_AndTheirListShowsTheNewNumbers()
        {
            var (list, designer) = OpenDesigner();
            T Shown<T>(Func<T, bool> match) where T : Control => designer.Find<T>(x => x.Visible && match(x));
            LookUpEdit Controller() => Shown<LookUpEdit>(x => x.Properties.DataSource is IDictionary d && d.Contains("/CRM/Zdarzenia"));
            // The steps grid is the GridControl whose main view has a column named Number.
            ColumnView Steps() => (ColumnView)Shown<GridControl>(x => ((ColumnView)x.MainView).Columns.Cast<GridColumn>().Any(c => c.FieldName == "Number")).MainView;
            // The finally block closes both windows even when an assertion fails, so no open
            // windows are left behind in the shared app.
            try
            {
                Menu(m_app, designer, "Dodaj procedurę");
                m_app.Invoke(() => Shown<SimpleButton>(x => x.Text == "Dodaj etap").PerformClick());
                m_app.Invoke(() => Controller().EditValue = "/CRM/Zdarzenia");
                // Two steps are added with the same path; they take the numbers 1 and 2.
                for (var i = 0; i < 2; i++)
                {
                    var step = m_app.Open(Shown<SimpleButton>(x => x.Text == "Dodaj krok").PerformClick);
                    m_app.Invoke(() => step.Find<LookUpEdit>().EditValue = "/CRM/Zdarzenia/Dodaj");
                    Menu(m_app, step, "OK");
                    StartedApp.WaitFor(() => !m_app.Invoke(() => step.Form.Visible), "the step to close");
                }
                // The first step removed, the second keeps its number 2 until Odśwież renumbers it.
                StartedApp.WaitFor(() => m_app.Invoke(() => Steps().RowCount) == 2, "the steps");
                m_app.Invoke(() => Steps().FocusedRowHandle = 0);
                m_app.Invoke(() => Shown<SimpleButton>(x => x.Text == "Usuń krok").PerformClick());
                // Right after the removal, the remaining step still shows 2.
                StartedApp.WaitFor(() => m_app.Invoke(() => Steps().RowCount == 1 && Steps().GetRowCellDisplayText(0, Steps().Columns["Number"]) == "2"), "the step removed");
                // The number the grid draws (its cells are read as they are painted).
                var painted = "";
                m_app.Invoke(() =>
                {
                    // The DataGridView drawing the steps sits somewhere among the GridControl's
                    // descendants, and exactly one must exist there.
                    var grid = StartedApp.All(Steps().GridControl).OfType<DataGridView>().Single();
                    // Each column carries its GridColumn in Tag, which lets the handler record the
                    // value drawn in the Number column.
                    grid.CellFormatting += (s, e) => { if ((grid.Columns[e.ColumnIndex].Tag as GridColumn)?.FieldName == "Number") painted = Convert.ToString(e.Value); };
                });
                m_app.Invoke(() => StartedApp.All(Controller().Parent.Parent).OfType<SimpleButton>().Single(x => x.Text == "Odśwież").PerformClick());
                // Renumbering shows as the painted number changing from 2 to 1.
                StartedApp.WaitFor(() => m_app.Invoke(() => painted) == "1", "the step renumbered", 20);
            }
            finally
            {
                // Closed in the reverse order from how they were opened.
                designer.Close();
                list.Close();
            }
        }
    }
}
