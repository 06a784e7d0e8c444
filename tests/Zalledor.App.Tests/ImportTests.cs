/*
 * Drives the Import plug-in inside the started app through its windows. The first test sets the
 * plug-in's procedure list directly by reflection. The second builds the same kind of procedure
 * through the designer's ribbon, buttons and step grid. Both then call AssertImports, which writes
 * a three-row sheet with WriteXlsx, runs the import window, and checks the window's message grid
 * and the rows written to tb_zdarzenia. Other tests check the designer's layout, the import
 * window's layout, and the stage's steps buttons. UI access goes through m_app.Invoke or
 * m_app.Run, and the StartedApp of the App collection is shared by its tests, so data written to
 * the database stays for later tests.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using Newtonsoft.Json;
using Xunit;
using Zalledor.App.Commands.Menu.Settings;
using Zalledor.Data.DB;
using Zalledor.Services.Plugins;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Import plug-in, loaded by the started app from its modules/ folder, run by its command.
    /// </summary>
    [Collection("App")]
    public class ImportTests
    {
        /// <summary>
        /// The app every window, command and database check of these tests is reached through.
        /// </summary>
        private readonly StartedApp m_app;

        public ImportTests(StartedApp app) => m_app = app;

        [Fact]
        public void Import_OpensWithItsFileField_AndAddsAnEventPerRow_ARowWithABadNumberGivesItsError()
        {
            // A procedure of the plug-in (its settings): each row adds an event of a CRM procedure.
            var model = AppDomain.CurrentDomain.GetAssemblies().Single(x => x.GetName().Name == "ImportPlugin").GetType("ImportPlugin.Settings").GetProperty("Model");
            // The JSON maps the method's Temat and IDProcedury fields to the sheet's Temat and
            // Procedura columns. Deserialising into the property's own type lets it be assigned
            // with a null target, as a static property needs.
            model.SetValue(null, JsonConvert.DeserializeObject("[{ ID: 'zd', Name: 'Zdarzenia', Stages: [{ Number: 1, ControllerUrl: '/CRM/Zdarzenia', Steps: [{ Number: 1, "
                + "MethodUrl: '/CRM/Zdarzenia/Dodaj', ColumnNamesMap: { Temat: 'Temat', IDProcedury: 'Procedura' } }] }] }]", model.PropertyType));
            // The subject "Import" names the file and prefixes every row's Temat, so
            // AssertImports' LIKE query sees only this test's rows and not the designer test's
            // "Arkusz" ones.
            var picker = AssertImports("Zdarzenia", "Import");

            // The picker lists the sheets the field's UIFile names.
            Assert.Contains("*.xls; *.xlsx", picker.Texts);
        }

        [Fact]
        public void AProcedureMadeInTheDesigner_IsStored_AndImportsASheet()
        {
            // The designer as the plug-in list's Settings opens it.
            var list = m_app.Open(m_app.Command<ShowPluginManagerCommand>().Execute);
            // Reads the plug-in list's rows so the position of ImportPlugin.dll can be found;
            // FindIndex gives -1 if it is absent.
            var rows = m_app.Invoke(() => ((IList)list.Find<GridControl>().DataSource).Cast<PluginListViewModel.PluginRow>().ToList());
            // Settings below opens the designer of the focused row, so the plug-in's row is
            // focused first.
            m_app.Invoke(() => ((DevExpress.XtraGrid.Views.Base.ColumnView)list.Find<GridControl>().MainView).FocusedRowHandle = rows.FindIndex(x => x.Name == "ImportPlugin.dll"));
            var designer = m_app.Open(((SimpleButton)list.Find<Control>(x => x.Text == "Settings")).PerformClick);
            // Clicks the ribbon item with the caption; Single throws if no item or more than one
            // carries it.
            void Menu(StartedApp.OpenWindow w, string caption) => m_app.Invoke(() => w.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == caption).PerformClick());
            // The controls of the pages shown.
            T Shown<T>(Func<T, bool> match) where T : Control => designer.Find<T>(x => x.Visible && match(x));
            // Presses the one visible button with the caption, through the Shown filter above.
            void Press(string caption) => m_app.Invoke(() => Shown<SimpleButton>(x => x.Text == caption).PerformClick());

            // A procedure named, a stage of a controller, a step of its method whose fields take the sheet's columns.
            Menu(designer, "Dodaj procedurę");
            // LookUpEdit derives from TextEdit in DevExpress, so the exclusion keeps the
            // controller picker from matching as the name box.
            m_app.Invoke(() => Shown<TextEdit>(x => !(x is LookUpEdit)).EditValue = "Arkusz zdarzeń");
            Press("Dodaj etap");
            // The controller picker is told apart by its data source, a dictionary holding the
            // /CRM/Zdarzenia key; that key is then chosen.
            m_app.Invoke(() => Shown<LookUpEdit>(x => x.Properties.DataSource is IDictionary d && d.Contains("/CRM/Zdarzenia")).EditValue = "/CRM/Zdarzenia");
            // Dodaj krok opens the step's own window, which Open returns so its controls can be
            // found.
            var step = m_app.Open(Shown<SimpleButton>(x => x.Text == "Dodaj krok").PerformClick);
            m_app.Invoke(() => step.Find<LookUpEdit>().EditValue = "/CRM/Zdarzenia/Dodaj");
            var fields = step.Find<DataGridView>();
            void Map(string field, string column) => m_app.Invoke(() =>
            {
                // Column 0 of the map holds the method's field name and column 3 the sheet column
                // mapped to it; Single throws if the field is not listed exactly once.
                fields.CurrentCell = fields.Rows.Cast<DataGridViewRow>().Single(x => (string)x.Cells[0].Value == field).Cells[3];
                // The value goes in through the cell's editor, begun, typed into and ended, so it
                // reaches the cell as a typed edit.
                fields.BeginEdit(true);
                fields.EditingControl.Text = column;
                fields.EndEdit();
            });
            // Same mapping as the first test's JSON: Temat from Temat, IDProcedury from Procedura.
            Map("Temat", "Temat");
            Map("IDProcedury", "Procedura");
            Menu(step, "OK");
            // The stage's grid is read only after the step window has closed, so the step is
            // already listed.
            StartedApp.WaitFor(() => !m_app.Invoke(() => step.Form.Visible), "the step to close");
            // The stage lists its step; the designer's OK stores the procedure.
            Assert.Equal("Dodaj /CRM/Zdarzenia/Dodaj", string.Join(";", m_app.Rows(Shown<GridControl>(x => true)).Select(x => x["Name"] + " " + x["MethodUrl"])));
            // Edytuj krok opens the step with its map, whose context menu opens a field's preprocessing.
            step = m_app.Open(Shown<SimpleButton>(x => x.Text == "Edytuj krok").PerformClick);
            fields = step.Find<DataGridView>();
            // Only mapped rows (column 3 not null) are joined; the expected string lists them in
            // the grid's row order, IDProcedury before Temat.
            Assert.Equal("IDProcedury Procedura;Temat Temat", m_app.Invoke(() => string.Join(";", fields.Rows.Cast<DataGridViewRow>().Where(x => x.Cells[3].Value != null).Select(x => x.Cells[0].Value + " " + x.Cells[3].Value))));
            m_app.Invoke(() =>
            {
                // Row 0's map cell is focused before the right button goes down on it.
                fields.CurrentCell = fields.Rows[0].Cells[3];
                // The cell's rectangle in grid coordinates; the press lands 2 px inside its
                // top-left corner.
                var cell = fields.GetCellDisplayRectangle(3, 0, false);
                // OnMouseDown is protected, so it is called by reflection with a right-button
                // event instead of a real click.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fields, new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + 2, cell.Y + 2, 0) });
            });
            // Reads ToolStripManager's private static toolstrips list, takes the visible context
            // menus among its weak references, and finds the Przetwarzanie wstępne item; gives
            // null until that menu shows.
            ToolStripItem Preprocessing() => m_app.Invoke(() => ((IEnumerable)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Cast<WeakReference>()
                .Select(x => x.Target).OfType<ContextMenuStrip>().Where(x => x.Visible).SelectMany(x => x.Items.Cast<ToolStripItem>()).FirstOrDefault(x => x.Text == "Przetwarzanie wstępne"));
            // The menu appears asynchronously, so its item is polled for up to 20 seconds.
            StartedApp.WaitFor(() => Preprocessing() != null, "the field map's menu", 20);
            var preprocessing = m_app.Open(Preprocessing().PerformClick);
            // The preprocessing window lists the Wartość stała choice.
            Assert.Contains("Wartość stała", preprocessing.Texts);
            preprocessing.Close();
            step.Close();
            // The designer's OK stores the procedure; the settings row is checked only after the
            // designer has closed.
            Menu(designer, "OK");
            StartedApp.WaitFor(() => !m_app.Invoke(() => designer.Form.Visible), "the designer to close");
            list.Close();
            // The plug-in's procedures are stored as one value in the settings row named
            // ImportPlugin; its method URL shows the new step is in it.
            Assert.Contains("/CRM/Zdarzenia/Dodaj", DbManager.ExecuteScalar<string>("SELECT value FROM settings WHERE name = {0}", "ImportPlugin"));
            // Runs the same import through the designer-made procedure, named Arkusz zdarzeń.
            AssertImports("Arkusz zdarzeń", "Arkusz");
        }

        [Fact]
        public void TheDesignersStagePage_HoldsItsControllerEditor_AtTheDesignersSize()
        {
            var list = m_app.Open(m_app.Command<ShowPluginManagerCommand>().Execute);
            // The try/finally blocks close the designer and the list even when an assertion fails,
            // so later tests in the shared app do not find them open.
            try
            {
                var rows = m_app.Invoke(() => ((IList)list.Find<GridControl>().DataSource).Cast<PluginListViewModel.PluginRow>().ToList());
                m_app.Invoke(() => ((DevExpress.XtraGrid.Views.Base.ColumnView)list.Find<GridControl>().MainView).FocusedRowHandle = rows.FindIndex(x => x.Name == "ImportPlugin.dll"));
                var designer = m_app.Open(((SimpleButton)list.Find<Control>(x => x.Text == "Settings")).PerformClick);
                try
                {
                    T Shown<T>(Func<T, bool> match) where T : Control => designer.Find<T>(x => x.Visible && match(x));
                    m_app.Invoke(() => designer.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == "Dodaj procedurę").PerformClick());
                    m_app.Invoke(() => Shown<SimpleButton>(x => x.Text == "Dodaj etap").PerformClick());
                    // Found before the stage's page is looked up, since the page is reached by
                    // walking up from this editor.
                    var controller = Shown<LookUpEdit>(x => x.Properties.DataSource is IDictionary d && d.Contains("/CRM/Zdarzenia"));
                    // Walks up the parents to the XtraTabPage holding the editor; this throws if
                    // the editor has no such ancestor.
                    var page = m_app.Invoke(() => { Control c = controller; while (!(c is DevExpress.XtraTab.XtraTabPage)) c = c.Parent; return c; });
                    // At the designer's own size the controller editor (its drop-down button too) lies inside the stage's page.
                    Assert.Equal(new System.Drawing.Size(800, 600), m_app.Invoke(() => designer.Form.ClientSize));
                    // Both rectangles are turned into screen coordinates so they can be compared;
                    // the wait allows for the layout still settling.
                    StartedApp.WaitFor(() => m_app.Invoke(() => page.RectangleToScreen(page.ClientRectangle).Contains(controller.RectangleToScreen(controller.ClientRectangle))), "the controller editor inside its page", 20);
                    // So do its step buttons, whole.
                    foreach (var caption in new[] { "Dodaj krok", "Usuń krok" })
                    {
                        var button = Shown<SimpleButton>(x => x.Text == caption);
                        // Each button must lie entirely inside the page's client rectangle, not
                        // merely overlap it.
                        StartedApp.WaitFor(() => m_app.Invoke(() => page.RectangleToScreen(page.ClientRectangle).Contains(button.RectangleToScreen(button.ClientRectangle))), caption + " inside the page", 20);
                    }
                }
                finally
                {
                    designer.Close();
                }
            }
            finally
            {
                list.Close();
            }
        }

        [Fact]
        public void AStagesStepsListShowsItsMenu_WhoseAddAddsAStepAndRemoveRemovesIt()
        {
            var list = m_app.Open(m_app.Command<ShowPluginManagerCommand>().Execute);
            var rows = m_app.Invoke(() => ((IList)list.Find<GridControl>().DataSource).Cast<PluginListViewModel.PluginRow>().ToList());
            m_app.Invoke(() => ((DevExpress.XtraGrid.Views.Base.ColumnView)list.Find<GridControl>().MainView).FocusedRowHandle = rows.FindIndex(x => x.Name == "ImportPlugin.dll"));
            var designer = m_app.Open(((SimpleButton)list.Find<Control>(x => x.Text == "Settings")).PerformClick);
            T Shown<T>(Func<T, bool> match) where T : Control => designer.Find<T>(x => x.Visible && match(x));
            void Press(string caption) => m_app.Invoke(() => Shown<SimpleButton>(x => x.Text == caption).PerformClick());
            m_app.Invoke(() => designer.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == "Dodaj procedurę").PerformClick());
            Press("Dodaj etap");
            m_app.Invoke(() => Shown<LookUpEdit>(x => x.Properties.DataSource is IDictionary d && d.Contains("/CRM/Zdarzenia")).EditValue = "/CRM/Zdarzenia");
            // The MethodUrl of each row of the stage's visible grid, joined by ";"; an empty
            // string means no steps.
            string Steps() => string.Join(";", m_app.Rows(Shown<GridControl>(x => true)).Select(x => x["MethodUrl"]));

            // The steps' menu above them: Add opens a new step, Remove removes the step focused.
            var step = m_app.Open(Shown<SimpleButton>(x => x.Text == "Add").PerformClick);
            // A method is chosen before OK, so the new step has a MethodUrl to show in the list.
            m_app.Invoke(() => step.Find<LookUpEdit>().EditValue = "/CRM/Zdarzenia/Dodaj");
            m_app.Invoke(() => step.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == "OK").PerformClick());
            // The list is polled only after the step window has gone.
            StartedApp.WaitFor(() => !m_app.Invoke(() => step.Form.Visible), "the step to close");
            StartedApp.WaitFor(() => Steps() == "/CRM/Zdarzenia/Dodaj", "the step added", 20);
            // The steps' menu also holds Move up.
            Assert.NotNull(Shown<SimpleButton>(x => x.Text == "Move up"));
            // Remove acts on the focused step, here the only one, so the list becomes empty.
            Press("Remove");
            StartedApp.WaitFor(() => Steps() == "", "the step removed", 20);
            designer.Close();
            list.Close();
        }

        /// <summary>
        /// Imports a sheet of three rows through the procedure as the Import window does: the
        /// second's bad number is reported, the others are written. Gives the file picker.
        /// </summary>
        private StartedApp.OpenWindow AssertImports(string procedure, string subject)
        {
            // The sheet is written into the app's folder under the subject's name, for example
            // Import.xlsx.
            var file = Path.Combine(m_app.Folder, subject + ".xlsx");
            // A header row and three data rows; "siedem" is not a number, so it is written as
            // inline text and fails the IDProcedury field. The sheet's rows 2, 3 and 4 hold A, B
            // and C.
            WriteXlsx(file, new[] { "Temat", "Procedura" }, new[] { subject + " A", "7" }, new[] { subject + " B", "siedem" }, new[] { subject + " C", "8" });

            // Opens the import window through the command captioned Importuj obiekty.
            var window = m_app.Open(m_app.Commands.Single(x => x.Caption == "Importuj obiekty").Execute);
            var procedures = window.Find<LookUpEdit>();
            // The procedure picker's data source maps keys to procedure names; the key whose name
            // equals the given procedure is selected.
            m_app.Invoke(() => procedures.EditValue = ((System.Collections.Generic.IDictionary<string, string>)procedures.Properties.DataSource).Single(x => x.Value == procedure).Key);
            // The "..." button is taken only inside a DvFileEditControl, which is the file field's
            // browse button. It opens the file picker.
            var picker = m_app.Open(window.Find<Button>(x => x.Text == "..." && x.Parent.GetType().Name == "DvFileEditControl").PerformClick);
            picker.ChooseFile(file);
            // Starts the import from the window's ribbon.
            m_app.Invoke(() => window.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == "Importuj").PerformClick());
            // Each message row as its FileRowId, a space and its text; a message with no row id
            // starts with a space.
            string[] Messages() => m_app.Rows(window.Form).Select(x => x["FileRowId"] + " " + x["Message"]).ToArray();
            // The import has ended once its last message is Zakończono import.
            StartedApp.WaitFor(() => Messages().LastOrDefault() == " Zakończono import", "the import's end");
            var messages = Messages();
            window.Close();
            // The first message is skipped and the next four are checked. They report 3 rows read,
            // sheet rows 2 and 4 done, and row 3's number failing in stage 1.
            Assert.Equal(new[] { " Wczytano wierszy: 3", "2 Wykonano wiersz 2", "3 Etap 1: Input string was not in a correct format.", "4 Wykonano wiersz 4" }, messages.Skip(1).Take(4));
            // Rows of this subject are aggregated in zd_id order, so only A with 7 and C with 8
            // are in tb_zdarzenia. The B row with its bad number wrote nothing.
            Assert.Equal(subject + " A 7;" + subject + " C 8", DbManager.ExecuteScalar<string>("SELECT string_agg(zd_temat || ' ' || zd_idprocedury, ';' ORDER BY zd_id) FROM tb_zdarzenia WHERE zd_temat LIKE {0}", subject + " %"));
            // The picker is returned so a caller can check the file types it listed.
            return picker;
        }

        [Fact]
        public void Import_ItsMessagesFillTheRoomTheirWindowLeavesThem()
        {
            var window = m_app.Open(m_app.Commands.Single(x => x.Caption == "Importuj obiekty").Execute);
            // The message grid is the window's GridControl.
            var grid = window.Find<GridControl>();
            // As wide as the window but the margins, and as much higher as the window is made.
            StartedApp.WaitFor(() => m_app.Invoke(() => window.Form.ClientSize.Width - grid.Width <= 12), "the messages as wide as their window", 20);
            var height = m_app.Invoke(() => grid.Height);
            // Run, not Invoke, grows the form, since nothing is read back from it.
            m_app.Run(() => window.Form.Height += 100);
            // The grid must grow by exactly the 100 px the form grew.
            StartedApp.WaitFor(() => m_app.Invoke(() => grid.Height) == height + 100, "the messages to grow with their window", 20);
            // Procedury beside the procedure opens the procedures' designer.
            var designer = m_app.Open(window.Find<SimpleButton>(x => x.Text == "Procedury").PerformClick);
            // The Procedury button beside the procedure picker opens the window titled Procedury
            // importu.
            Assert.Equal("Procedury importu", designer.Title);
            designer.Close();
            window.Close();
        }

        // A minimal .xlsx: one sheet, numbers as numbers, other texts inline.
        private static void WriteXlsx(string path, params string[][] rows)
        {
            // A value that double.TryParse accepts becomes a numeric v cell, any other an
            // inlineStr cell. The reference is the letter 'A' + c and the row, so c = 1, r = 2
            // gives B2. Letters only go up to Z.
            string Cell(string v, int c, int r) => double.TryParse(v, out _) ? $"<c r=\"{(char)('A' + c)}{r}\"><v>{v}</v></c>" : $"<c r=\"{(char)('A' + c)}{r}\" t=\"inlineStr\"><is><t>{v}</t></is></c>";
            // Row numbers start at 1: rows[0], the header, becomes row 1.
            var data = string.Concat(rows.Select((row, r) => $"<row r=\"{r + 1}\">" + string.Concat(row.Select((v, c) => Cell(v, c, r + 1))) + "</row>"));
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main", rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            // Writes three parts to the zip: the workbook naming sheet Dane, its relationship rId1
            // pointing to worksheets/sheet1.xml, and that sheet with the rows.
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var part in new[]
                {
                    ("xl/workbook.xml", $"<workbook xmlns=\"{main}\" xmlns:r=\"{rel}\"><sheets><sheet name=\"Dane\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>"),
                    ("xl/_rels/workbook.xml.rels", $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>"),
                    ("xl/worksheets/sheet1.xml", $"<worksheet xmlns=\"{main}\"><sheetData>{data}</sheetData></worksheet>"),
                })
                    using (var writer = new StreamWriter(zip.CreateEntry(part.Item1).Open()))
                        writer.Write(part.Item2);
        }
    }
}
