/*
 * Tests the HR module's screens in the started app. Each test inserts its own rows through Sql,
 * which first makes the module's tables. It then opens the module window and its menu page through
 * OpenModule and clicks a menu button to open one screen. The screen is driven by protected
 * handlers called through reflection or by real mouse input sent with xdotool, and the test checks
 * the grid's rows, a cell's style or the database. Every test closes its screen and then the
 * module in a finally block. The inserted rows are never deleted, so tests find their rows by
 * names, codes or symbols that no other test uses.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Xunit;
using Zalledor.Data.DB;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The HR module (Allaren, a module of the app) in its window, opened as the app opens it.
    /// </summary>
    [Collection("App")]
    public class HrTests
    {
        /// <summary>
        /// The app shared by every test of the "App" collection, so the module window, its screens
        /// and the database stay open between tests.
        /// </summary>
        private readonly StartedApp m_app;

        public HrTests(StartedApp app) => m_app = app;

        /// <summary>
        /// Runs the SQL on the module's tables (made first, as its first query makes them) and
        /// returns its result.
        /// </summary>
        private static int Sql(string sql, params object[] args)
        {
            // The tables are made by the loaded Allaren assembly's static HrDb.EnsureTables, found
            // by reflection. First throws if that assembly is not yet loaded in the domain. This
            // runs before every query, so the first test to run does not depend on the module
            // having been opened.
            AppDomain.CurrentDomain.GetAssemblies().First(x => x.GetName().Name == "Allaren").GetType("Allaren.HrDB.HrDb").GetMethod("EnsureTables").Invoke(null, null);
            // The inserts and updates end in RETURNING id, so the scalar read back is the row's
            // id. The tests pass that id as a {0} or {1} argument to the next insert, chaining
            // employee, agreement and payment.
            return DbManager.ExecuteScalar<int>(sql, args);
        }

        /// <summary>
        /// The module's window with its menu page, whose buttons open the module's screens.
        /// </summary>
        private StartedApp.OpenWindow OpenModule()
        {
            // The module's window is asked for by its identifier. The window it shows is then
            // taken as the open dialog.
            m_app.Run(() => Zalledor.App.Windows.AllarenAppWindowManager.ShowModuleWindow("6c0b1d5e-3f2a-4b8e-9d71-2a4e5f8c9b10"));
            var window = m_app.Dialog();
            // The link is clicked by calling LinkLabel's protected OnLinkClicked with its first
            // link. This raises LinkClicked as a mouse click would, without the window needing
            // focus or a visible cursor.
            var link = window.Find<LinkLabel>(x => x.Text == "UnaHr menu");
            m_app.Invoke(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
            // The Płace button is the sign that the menu page has loaded. The Kadry, Ustawienia
            // and Zestawienia buttons used by the tests are on the same page.
            StartedApp.WaitFor(() => window.Find<Button>(x => x.Text == "Płace") != null, "the menu page");
            return window;
        }

        /// <summary>
        /// Calls Control's protected OnKeyDown with Return, so the control's KeyDown handlers run
        /// as for a pressed Enter key. The tests use this on the DataGridView inside a GridControl
        /// or TreeList, which is where the key is handled.
        /// </summary>
        private static void PressEnter(Control control) =>
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(Keys.Return) });

        /// <summary>
        /// Focuses the row of the grid's view whose column shows the text.
        /// </summary>
        private static DevExpress.XtraGrid.Views.Base.ColumnView FocusRow(DevExpress.XtraGrid.GridControl grid, string field, string text)
        {
            // The grid's MainView is the column view whose rows and columns the row is picked
            // from.
            var view = (DevExpress.XtraGrid.Views.Base.ColumnView)grid.MainView;
            // Rows are matched by the text the column displays, not by the cell's value. Single
            // throws if no row shows the text or if more than one does, so a leftover duplicate
            // fails the test here. For example, FocusRow(grid, "Code", "DZ") focuses the one
            // department row showing DZ.
            view.FocusedRowHandle = Enumerable.Range(0, view.RowCount).Single(i => view.GetRowCellDisplayText(i, view.Columns[field]) == text);
            return view;
        }

        [Fact]
        public void Employees_TheFindBoxKeepsTheRowsThatContainItsText()
        {
            // Only Szukany contains "szuk" once case is ignored. The other row, Inny, is there to
            // show that the filter drops rows.
            Sql("INSERT INTO hr_employeemodel (nazwisko, imie) VALUES ('Szukany', 'Adam'), ('Inny', 'Ewa') RETURNING id");
            var module = OpenModule();
            var employees = m_app.Open(module.Find<Button>(x => x.Text == "Kadry").PerformClick);
            try
            {
                // The find box is the TextBox hosted directly inside the GridControl.
                var box = employees.Find<TextBox>(x => x.Parent is DevExpress.XtraGrid.GridControl);
                Assert.True(m_app.Invoke(() => box.Visible));
                // Setting the text is enough to filter the rows. No key or button is needed, and
                // the lower-case text still keeps Szukany.
                m_app.Invoke(() => box.Text = "szuk");
                Assert.Equal(new[] { "Szukany" }, m_app.Rows(employees.Form).Select(x => x["LastName"]));
            }
            finally
            {
                employees.Close();
                module.Close();
            }
        }

        [Fact]
        public void DepartmentEmployees_AnEmployeeSelectedAndJoined_IsInTheDepartment()
        {
            // Both ids are kept: the department's to compare with the employee's departmentid at
            // the end, and the employee's to read that departmentid.
            var department = Sql("INSERT INTO hr_department (code, name) VALUES ('DZ', 'Dział') RETURNING id");
            var employee = Sql("INSERT INTO hr_employeemodel (nazwisko, imie) VALUES ('Dołączany', 'Piotr') RETURNING id");
            var module = OpenModule();
            var settings = m_app.Open(module.Find<Button>(x => x.Text == "Ustawienia").PerformClick);
            try
            {
                // The department's row entered shows its employees, whose Dodaj picks more.
                var grid = settings.Find<DevExpress.XtraGrid.GridControl>();
                // Focusing the DZ row and pressing Enter in the grid's inner DataGridView enters
                // the department.
                m_app.Invoke(() => { FocusRow(grid, "Code", "DZ"); PressEnter(grid.Controls.OfType<DataGridView>().Single()); });
                // The visible Dodaj button shows that the department's employees are listed.
                StartedApp.WaitFor(() => settings.Find<Control>(x => x.Text == "Dodaj" && x.Visible) != null, "the department's employees");
                var form = m_app.Open(() => ((Button)settings.Find<Control>(x => x.Text == "Dodaj" && x.Visible)).PerformClick());
                var list = form.Find<DevExpress.XtraGrid.GridControl>();
                // In the picker, the Code column shows the employee's surname, so the row is found
                // by Dołączany. SelectRow marks the focused row as selected, which is what enables
                // OK.
                m_app.Invoke(() => { var view = FocusRow(list, "Code", "Dołączany"); view.SelectRow(view.FocusedRowHandle); });
                // The selection enables OK (and Dołącz zaznaczone), which joins the selected.
                var ok = form.Find<Control>(x => x.Text == "OK");
                StartedApp.WaitFor(() => m_app.Invoke(() => ok.Enabled), "OK enabled");
                m_app.Invoke(() => ((Button)ok).PerformClick());
                // The picker is hidden, not disposed, once OK has joined the selected employee.
                // The database is read only after that.
                StartedApp.WaitFor(() => !m_app.Invoke(() => form.Form.Visible), "the picker to close");
                Assert.Equal(department, DbManager.ExecuteScalar<int>("SELECT departmentid FROM hr_employeemodel WHERE id = {0}", employee));
            }
            finally
            {
                settings.Close();
                module.Close();
            }
        }

        [Fact]
        public void DepartmentChangeReport_ShowsAJoinAndARemoval_UnderTheEmployeesGroupRow()
        {
            var department = Sql("INSERT INTO hr_department (code, name) VALUES ('GR', 'Grupa') RETURNING id");
            var employee = Sql("INSERT INTO hr_employeemodel (nazwisko, imie) VALUES ('Grupowany', 'Jan') RETURNING id");
            // Joining the employee to the department and then clearing the department again gives
            // the change report one join and one removal for this employee.
            Sql("UPDATE hr_employeemodel SET departmentid = {0} WHERE id = {1} RETURNING id", department, employee);
            Sql("UPDATE hr_employeemodel SET departmentid = NULL WHERE id = {0} RETURNING id", employee);
            var module = OpenModule();
            var reports = m_app.Open(module.Find<Button>(x => x.Text == "Zestawienia").PerformClick);
            try
            {
                m_app.Invoke(() => ((Button)reports.Find<Control>(x => x.Text == "Zmiany jednostki organizacyjnej")).PerformClick());
                StartedApp.WaitFor(() => reports.Find<Control>(x => x.Text == "Odśwież" && x.Visible) != null, "the change report");
                m_app.Invoke(() => ((Button)reports.Find<Control>(x => x.Text == "Odśwież" && x.Visible)).PerformClick());
                // The grid's rows as shown: a group row's text, or a row's department.
                var grid = reports.Find<DataGridView>();
                System.Collections.Generic.List<string> rows = null;
                // Each row is read as its first cell and its Department cell joined by "|". The
                // group row has an empty Department cell, so it reads "Osoba: Grupowany Jan|". The
                // wait lasts until the report has loaded that row.
                StartedApp.WaitFor(() => (rows = m_app.Invoke(() => grid.Rows.Cast<DataGridViewRow>().Select(x => Convert.ToString(x.Cells[0].Value) + "|" + Convert.ToString(x.Cells[grid.Columns["Department"].Index].Value)).ToList())).Contains("Osoba: Grupowany Jan|"), "the employee's group");
                var group = rows.IndexOf("Osoba: Grupowany Jan|");
                // The two rows under the group are the join, showing "GR - Grupa", and then the
                // removal, where no department shows as " - brak -".
                Assert.Equal(new[] { "GR - Grupa", " - brak -" }, rows.Skip(group + 1).Take(2).Select(x => x.Split('|')[1]));
            }
            finally
            {
                reports.Close();
                module.Close();
            }
        }

        [Fact]
        public void WorkTimeSums_ACellOverItsLimitIsBoldRed_AsItsRowStylesIt()
        {
            var employee = Sql("INSERT INTO hr_employeemodel (nazwisko, imie) VALUES ('Nadgodzinowy', 'Jan') RETURNING id");
            var agreement = Sql("INSERT INTO hr_agreement (employeeid, symbol) VALUES ({0}, 'UOP/C') RETURNING id", employee);
            // March 2024 with nominal and nominal job time at 168 hours, and norm and real worked
            // at 160.
            Sql("INSERT INTO hr_worktimesummodel (agreementid, year, month, nominalhourssum, nominaljobtimehourssum, normhourssum, realworkedsum) VALUES ({0}, 2024, 3, 168, 168, 160, 160) RETURNING id", agreement);
            var module = OpenModule();
            var reports = m_app.Open(module.Find<Button>(x => x.Text == "Zestawienia").PerformClick);
            try
            {
                m_app.Invoke(() => ((Button)reports.Find<Control>(x => x.Text == "Czas pracy - sumy")).PerformClick());
                StartedApp.WaitFor(() => reports.Find<Control>(x => x.Text == "Odśwież" && x.Visible) != null, "the work-time sums");
                m_app.Invoke(() => ((Button)reports.Find<Control>(x => x.Text == "Odśwież" && x.Visible)).PerformClick());
                var grid = reports.Find<DataGridView>();
                StartedApp.WaitFor(() => m_app.Invoke(() => grid.Rows.Count) > 0, "the employee's row");
                // The style the grid gives a cell as it formats it: the norm (160 of 168) is over
                // its limit, the nominal hours are not.
                DataGridViewCellStyle Style(string column) => m_app.Invoke(() =>
                {
                    // The formatting arguments start each cell in black with the grid's own font.
                    // Any red or bold in the result was therefore set by the grid's handlers. The
                    // row index is 0, the first row the report shows.
                    var e = new DataGridViewCellFormattingEventArgs(grid.Columns[column].Index, 0, null, typeof(string), new DataGridViewCellStyle { ForeColor = Color.Black, Font = grid.Font });
                    // OnCellFormatting is protected, so it is called through reflection. It raises
                    // CellFormatting, and the handlers change e.CellStyle in place.
                    typeof(DataGridView).GetMethod("OnCellFormatting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { e });
                    return e.CellStyle;
                });
                var (norm, nominal) = (Style("NormHoursSum"), Style("NominalHoursSum"));
                // The norm cell comes back in the red (244, 67, 54) with a bold font. Colours are
                // compared through ToArgb because a named Color and an ARGB Color with the same
                // channels are not equal.
                Assert.Equal((Color.FromArgb(244, 67, 54).ToArgb(), true), (norm.ForeColor.ToArgb(), norm.Font.Bold));
                Assert.Equal((Color.Black.ToArgb(), false), (nominal.ForeColor.ToArgb(), nominal.Font.Bold));
            }
            finally
            {
                reports.Close();
                module.Close();
            }
        }

        [Fact]
        public void PaymentAnalysis_TreeShowsTheAnalysesColumns_AndEnterOpensOne()
        {
            var employee = Sql("INSERT INTO hr_employeemodel (nazwisko, imie) VALUES ('Analizowany', 'Jan') RETURNING id");
            var agreement = Sql("INSERT INTO hr_agreement (employeeid, symbol) VALUES ({0}, 'UOP/A') RETURNING id", employee);
            // The analysis is JSON holding one NETTO group with one line, Do wypłaty, worth 3210.
            // The tree should therefore have one node, and the analysis one row.
            Sql("INSERT INTO hr_payment (agreementid, analysis) VALUES ({0}, {1}) RETURNING id", agreement, "[{\"Key\":\"NETTO\",\"Value\":[{\"Lp\":1,\"Name\":\"Do wypłaty\",\"Value\":3210}]}]");
            var module = OpenModule();
            var payroll = m_app.Open(module.Find<Button>(x => x.Text == "Płace").PerformClick);
            try
            {
                // The payment's row entered runs the list's Analiza: the analyses' tree.
                var grid = payroll.Find<DevExpress.XtraGrid.GridControl>();
                // Enter on the UOP/A payment row runs the list's Analiza, which replaces the list
                // with the analyses' tree.
                m_app.Invoke(() => { FocusRow(grid, "Agreement", "UOP/A"); PressEnter(grid.Controls.OfType<DataGridView>().Single()); });
                TreeList tree = null;
                // Find can return null before the tree exists. The node count is checked only once
                // it is found.
                StartedApp.WaitFor(() => (tree = payroll.Find<TreeList>()) != null && m_app.Invoke(() => tree.Nodes.Count) == 1, "the analyses' tree");
                // Only visible columns count, and they are taken in display order by VisibleIndex
                // rather than in the collection's order.
                Assert.Equal(new[] { "Analiza", "Suma" }, m_app.Invoke(() => tree.Columns.Cast<DevExpress.XtraTreeList.Columns.TreeListColumn>().Where(x => x.Visible).OrderBy(x => x.VisibleIndex).Select(x => x.Caption).ToList()));

                // Focusing the first node and pressing Enter in the tree's inner DataGridView
                // opens the analysis in a window of its own.
                var analysis = m_app.Open(() => { tree.FocusedNode = tree.Nodes[0]; PressEnter(tree.Controls.OfType<DataGridView>().Single()); });
                var row = Assert.Single(m_app.Rows(analysis.Form));
                analysis.Close();
                Assert.Equal("Do wypłaty", row["Name"]);
            }
            finally
            {
                payroll.Close();
                module.Close();
            }
        }

        [Fact]
        public void PaymentAnalysis_TreeShowsTheSumUnderItsCaption_AndADoubleClickOnARowsIndicatorOpensTheAnalysis()
        {
            var employee = Sql("INSERT INTO hr_employeemodel (nazwisko, imie) VALUES ('Wskazany', 'Jan') RETURNING id");
            var agreement = Sql("INSERT INTO hr_agreement (employeeid, symbol) VALUES ({0}, 'UOP/W') RETURNING id", employee);
            // A value of 12.5 shows how the Suma column formats decimals.
            Sql("INSERT INTO hr_payment (agreementid, analysis) VALUES ({0}, {1}) RETURNING id", agreement, "[{\"Key\":\"NETTO\",\"Value\":[{\"Lp\":1,\"Name\":\"Na konto\",\"Value\":12.5}]}]");
            var module = OpenModule();
            var payroll = m_app.Open(module.Find<Button>(x => x.Text == "Płace").PerformClick);
            try
            {
                var grid = payroll.Find<DevExpress.XtraGrid.GridControl>();
                m_app.Invoke(() => { FocusRow(grid, "Agreement", "UOP/W"); PressEnter(grid.Controls.OfType<DataGridView>().Single()); });
                DataGridView rows = null;
                // The tree's rows are read from the DataGridView it hosts. The wait lasts until
                // that grid exists and holds the one analysis row.
                StartedApp.WaitFor(() => (rows = payroll.Find<TreeList>()?.Controls.OfType<DataGridView>().Single()) != null && m_app.Invoke(() => rows.RowCount) == 1, "the analyses' tree");
                // What the tree shows: each column's caption over the analysis' cell.
                var shown = m_app.Invoke(() => string.Join(" | ", rows.Columns.Cast<DataGridViewColumn>().Select(x => x.HeaderText + ": " + rows.Rows[0].Cells[x.Index].FormattedValue)));
                // Each header is paired with the cell's FormattedValue. 12.5 shows as 12,50, with
                // a decimal comma and two decimal places.
                Assert.Equal("Analiza: Do wypłaty | Suma: 12,50", shown);

                // Column index -1 is the row header, the indicator, and its rectangle is turned
                // into screen coordinates for the mouse.
                var indicator = m_app.Invoke(() => rows.RectangleToScreen(rows.GetCellDisplayRectangle(-1, 0, false)));
                // The mouse moves to the indicator's centre and waits for the move (--sync), then
                // clicks button 1 twice, 80 ms apart, as a real double click.
                System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {indicator.X + indicator.Width / 2} {indicator.Y + indicator.Height / 2} click --repeat 2 --delay 80 1").WaitForExit();
                // The double click is real input rather than a method call, so the analysis window
                // is taken as the dialog that opens.
                var analysis = m_app.Dialog();
                var row = Assert.Single(m_app.Rows(analysis.Form));
                analysis.Close();
                Assert.Equal("Na konto", row["Name"]);
            }
            finally
            {
                payroll.Close();
                module.Close();
            }
        }

        [Fact]
        public void DepartmentEmployees_TwoEmployeesSelectedByCtrlClick_AreBothJoined()
        {
            var department = Sql("INSERT INTO hr_department (code, name) VALUES ('DW', 'Dwaj') RETURNING id");
            var first = Sql("INSERT INTO hr_employeemodel (nazwisko, imie) VALUES ('Pierwszy', 'Jan') RETURNING id");
            var second = Sql("INSERT INTO hr_employeemodel (nazwisko, imie) VALUES ('Drugi', 'Jan') RETURNING id");
            var module = OpenModule();
            var settings = m_app.Open(module.Find<Button>(x => x.Text == "Ustawienia").PerformClick);
            try
            {
                var grid = settings.Find<DevExpress.XtraGrid.GridControl>();
                m_app.Invoke(() => { FocusRow(grid, "Code", "DW"); PressEnter(grid.Controls.OfType<DataGridView>().Single()); });
                StartedApp.WaitFor(() => settings.Find<Control>(x => x.Text == "Dodaj" && x.Visible) != null, "the department's employees");
                var form = m_app.Open(() => ((Button)settings.Find<Control>(x => x.Text == "Dodaj" && x.Visible)).PerformClick());
                // Real clicks on the two employees' rows: the first, then the second with Ctrl held.
                var rows = form.Find<DataGridView>();
                void Click(string name, string keys)
                {
                    // The target is the first cell of the row whose first cell is the surname, in
                    // screen coordinates.
                    var cell = m_app.Invoke(() => rows.RectangleToScreen(rows.GetCellDisplayRectangle(0, rows.Rows.Cast<DataGridViewRow>().Single(x => Equals(x.Cells[0].Value, name)).Index, false)));
                    // Replace turns "keydown ctrl" into "keyup ctrl", so Ctrl is pressed before
                    // the click and released after it. With empty keys, the click is plain.
                    System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {cell.X + cell.Width / 2} {cell.Y + cell.Height / 2} {keys} click 1 {keys.Replace("down", "up")}").WaitForExit();
                    System.Threading.Thread.Sleep(500);
                }
                Click("Pierwszy", "");
                Click("Drugi", "keydown ctrl");
                var ok = form.Find<Control>(x => x.Text == "OK");
                StartedApp.WaitFor(() => m_app.Invoke(() => ok.Enabled), "OK enabled");
                m_app.Invoke(() => ((Button)ok).PerformClick());
                StartedApp.WaitFor(() => !m_app.Invoke(() => form.Form.Visible), "the picker to close");
                // PostgreSQL's count(*) is a bigint, so it is cast to int for ExecuteScalar<int>.
                // A count of 2 means both selected employees were joined, not only the one clicked
                // last.
                Assert.Equal(2, DbManager.ExecuteScalar<int>("SELECT count(*)::int FROM hr_employeemodel WHERE departmentid = {0} AND id IN ({1}, {2})", department, first, second));
            }
            finally
            {
                settings.Close();
                module.Close();
            }
        }

        [Fact]
        public void PayrollRegister_ADateOnlyColumnShowsTheDateOnly()
        {
            var definition = Sql("INSERT INTO hr_payrolldef (name) VALUES ('Etat') RETURNING id");
            // Payment date 2026-11-28. The payment, component and payment component below link to
            // this payroll, so it has a row in the register.
            var payroll = Sql("INSERT INTO hr_payroll (payrolldefid, symbol, year, month, paymentdate) VALUES ({0}, 'LP/D', 2026, 11, '2026-11-28') RETURNING id", definition);
            var employee = Sql("INSERT INTO hr_employeemodel (nazwisko, imie) VALUES ('Wypłacany', 'Jan') RETURNING id");
            var agreement = Sql("INSERT INTO hr_agreement (employeeid, symbol) VALUES ({0}, 'UOP/D') RETURNING id", employee);
            var payment = Sql("INSERT INTO hr_payment (payrollid, agreementid) VALUES ({0}, {1}) RETURNING id", payroll, agreement);
            var component = Sql("INSERT INTO hr_payrollcomponent (code, name) VALUES ('WYN', 'Wynagrodzenie') RETURNING id");
            Sql("INSERT INTO hr_paymentcomponent (paymentid, payrollcomponentid, valuecalc) VALUES ({0}, {1}, 100) RETURNING id", payment, component);
            var module = OpenModule();
            var reports = m_app.Open(module.Find<Button>(x => x.Text == "Zestawienia").PerformClick);
            try
            {
                m_app.Invoke(() => ((Button)reports.Find<Control>(x => x.Text == "Rejestr wypłat")).PerformClick());
                StartedApp.WaitFor(() => reports.Find<Control>(x => x.Text == "Odśwież" && x.Visible) != null, "the payroll register");
                m_app.Invoke(() => ((Button)reports.Find<Control>(x => x.Text == "Odśwież" && x.Visible)).PerformClick());
                // The payment date as the grid shows it: the date, as the app writes dates.
                var grid = reports.Find<DataGridView>();
                string date = null;
                // The register's row is found by its payroll symbol LP/D. The wait lasts until
                // that row shows, and its PaymentDate cell is then read as text.
                StartedApp.WaitFor(() => (date = m_app.Invoke(() => grid.Rows.Cast<DataGridViewRow>().Where(x => Equals(x.Cells[grid.Columns["PayrollSymbol"].Index].Value, "LP/D")).Select(x => Convert.ToString(x.Cells[grid.Columns["PaymentDate"].Index].Value)).FirstOrDefault())) != null, "the payment's row");
                // The expected text is the short date, with no time of day, made from a DateTime
                // inside m_app.Invoke so that it follows the app's date format.
                Assert.Equal(m_app.Invoke(() => new DateTime(2026, 11, 28).ToShortDateString()), date);
            }
            finally
            {
                reports.Close();
                module.Close();
            }
        }
    }
}
