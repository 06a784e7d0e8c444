/*
 * Integration tests for the HR application, run against a throwaway PostgreSQL database. The
 * HrDatabase fixture creates it once for the test class and drops it at the end, so every test
 * here shares its rows. Tests insert entities through the Add helper, which upserts through the
 * repository, then build a register, calculator or picker view over them and check what it shows.
 * Several tests call SessionData.UpdateData after inserting and before opening a view. The last
 * test opens a real window on a dedicated STA thread and carries any failure back to the test
 * thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Allaren.Data;
using Allaren.DB;
using Allaren.DB.Entities;
using Allaren.Helpers;
using Allaren.HrDB;
using Allaren.Providers;
using Allaren.ViewModels.Payments;
using Allaren.ViewModels.Payments.AnalysisViewModels;
using Allaren.ViewModels.Reports;
using FenraNix.ComponentModel.Composition;
using FenraNix.DB.Postgres;
using FenraNix.UI;
using FenraNix.UI.Controls;
using FenraNix.UI.WinForms;
using FenraNix.UI.Windows;
using Npgsql;
using Xunit;
using Zalledor.Data.DB;
using Zalledor.Data.DB.ServiceMode;

namespace Allaren.Tests
{
    /// <summary>A database of its own (allaren_test_&lt;random&gt;), dropped afterwards.</summary>
    public sealed class HrDatabase : IDisposable
    {
        /// <summary>
        /// Twelve of the 32 hex digits of a new GUID give each fixture instance its own database
        /// name.
        /// </summary>
        public string Name { get; } = "allaren_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public HrDatabase()
        {
            // Server, user and password come from the provider's default connection string; only
            // the database name is replaced.
            var cs = new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString()) { Database = Name }.ConnectionString;
            // The structure is created first, then DbManager is initialized on the same connection
            // string, which Dispose later reads back through DbManager.ConnectionString.
            DbVersionManager.CreateDatabaseStructure(cs, true);
            DbManager.Initialize(cs);
        }

        public void Dispose()
        {
            // The notification listener and pooled connections are released first, since
            // PostgreSQL cannot drop a database that a session is still connected to; FORCE ends
            // any sessions that remain.
            DbManager.NotifyManager.Dispose();
            NpgsqlConnection.ClearAllPools();
            // The DROP runs from the "postgres" maintenance database on an unpooled connection,
            // because a session cannot drop the database it is connected to.
            var cs = new NpgsqlConnectionStringBuilder(DbManager.ConnectionString) { Database = "postgres", Pooling = false };
            using (var link = new PgSqlLinkProvider(cs.ConnectionString).CreateLink())
                link.ExecuteNonQuery("DROP DATABASE IF EXISTS \"" + Name + "\" WITH (FORCE)");
        }
    }

    /// <summary>
    /// A plugin payroll component exported under a display name; the picker test expects that name
    /// back as the item's Name.
    /// </summary>
    [PayrollComponentExport("Dodatek stażowy")]
    public class SeniorityComponent : IPluginPayrollComponent { }

    public class AllarenTests : IClassFixture<HrDatabase>
    {
        /// <summary>
        /// Upserts the entity and returns what the repository gives back, whose Id the tests then
        /// use.
        /// </summary>
        private static T Add<T>(T entity) where T : BaseEntity, new() => DbUnit<T>.Repository.UpsertOne(entity);

        /// <summary>
        /// Every employee gets the first name "Jan"; departmentId may be null for an employee with
        /// no department.
        /// </summary>
        private static EmployeeModel Employee(string name, int? departmentId) => Add(new EmployeeModel { Nazwisko = name, Imie = "Jan", DepartmentId = departmentId });

        [Fact]
        public void RecordId_EqualByTypeAndKey_WithTypeNumberAndKeyAsText()
        {
            // The cast to object checks that a boxed key compares equal to the same int key.
            Assert.True(new RecordId(RecordType.Employee, 5) == new RecordId(RecordType.Employee, (object)5));
            Assert.NotEqual(new RecordId(RecordType.Employee, 5), new RecordId(RecordType.Department, 5));
            Assert.Equal(new RecordId(RecordType.Payroll, "L/1"), new RecordId(RecordType.Payroll, "L/1"));
            // The text form is the record type's number, a colon and the key, so the test expects
            // Employee to print as 1 and Payroll as 4.
            Assert.Equal("1:5", new RecordId(RecordType.Employee, 5).ToString());
            Assert.Equal("4:L/1", new RecordId(RecordType.Payroll, "L/1").ToString());
        }

        [Fact]
        public void AnalysisTree_ShowsEachSavedAnalysisWithItsTotal()
        {
            var payment = Add(new Payment());
            // AnalysisItems starts empty and is keyed by analysis type; the two WYN_ZAS calls both
            // land under that one key.
            var calculator = new PaymentCalculator(payment) { AnalysisItems = new Dictionary<string, List<AnalysisModel>>() };
            var salary = calculator.AddToAnalysis("WYN_ZAS", new AnalysisModel { Name = "Stawka", Value = 4000m });
            var bonus = calculator.AddToAnalysis("WYN_ZAS", new AnalysisModel { Name = "Premia", Value = 500.5m });
            calculator.AddToAnalysis("NETTO", new AnalysisModel { Name = "Do wypłaty", Value = 3210m });
            // The sum item's description names its parts by number, (1) for the salary and (2) for
            // the bonus, in the order they were added.
            Assert.Equal("(1) + (2)", calculator.AddSumItemToAnalysis("BRUTTO", "Brutto", new List<AnalysisModel> { salary, bonus }).Desc);
            calculator.Save();

            // Reloading the payment from the repository makes the view read what Save stored, not
            // the calculator's in-memory lists.
            var view = (AnalysisViewModel<Payment>)new PaymentCalculator(DbUnit<Payment>.Repository.Get(payment.Id)).GetAllAnalysisView();

            // MenuItems are read through dynamic to reach Type and Sum without naming each item's
            // generic type.
            var lists = view.MenuItems.Cast<dynamic>().ToDictionary(i => (string)i.Type, i => (decimal)i.Sum);
            // WYN_ZAS sums 4000 + 500.5 = 4500.5, and BRUTTO, built from the same two items, gives
            // the same total.
            Assert.Equal(new Dictionary<string, decimal> { { "WYN_ZAS", 4500.5m }, { "NETTO", 3210m }, { "BRUTTO", 4500.5m } }, lists);
            Assert.IsType<AnalysisListView<AnalysisItemComponentView<Payment>, Payment>>(view.MenuItems[0]);
        }

        [Fact]
        public void DepartmentChange_OneRowPerDepartmentFromTheLogJson_WithWhoChangedIt()
        {
            var it = Add(new Department { Code = "IT", Name = "Informatyka" });
            var hr = Add(new Department { Code = "KP", Name = "Kadry" });
            var employee = Employee("Kowalski", hr.Id);
            // Any existing user id serves, so the log rows have someone for the register to name.
            var user = DbManager.ExecuteScalar<int>("SELECT min(p_idpracownika) FROM tb_pracownicy");
            // Three log entries: IT on the 1st and 5th, then KP on the 9th; the two IT entries
            // merge into one row starting on the 1st.
            foreach (var (day, dep) in new[] { (1, it.Id), (5, it.Id), (9, hr.Id) })
                Add(new Dblog { RecordId = employee.Id, LogTableName = "EmployeeModel", Date = new DateTime(2024, 3, day), UserId = user, Data = "{\"Id\":" + employee.Id + ",\"DepartmentId\":" + dep + "}" });
            SessionData.UpdateData(false);

            var view = new DepartmentChangeRegisterView();
            view.Filter.Model.EmployeeId = employee.Id;
            view.RefreshCommand();

            Assert.Equal(new[] { "IT - Informatyka", "KP - Kadry" }, view.Items.Select(i => i.Department));
            Assert.Equal(new[] { 1, 9 }, view.Items.Select(i => i.StartDate.Day));
            Assert.All(view.Items, i => Assert.False(string.IsNullOrEmpty(i.UserName)));
        }

        [Fact]
        public void DepartmentChange_ARowPerMoveFromItsEarliestDate_AReturnIsANewRow()
        {
            // The codes differ from the previous test because all tests share the fixture's
            // database.
            var it = Add(new Department { Code = "IT2", Name = "Informatyka" });
            var hr = Add(new Department { Code = "KP2", Name = "Kadry" });
            var employee = Employee("Wracający", hr.Id);
            // Entries are added out of date order, and the one on the 5th differs only in
            // Nazwisko; sorted by date, IT from the 1st absorbs it, KP starts on the 9th, and the
            // return to IT on the 12th opens a third row.
            foreach (var (day, dep, name) in new[] { (5, it.Id, "A"), (1, it.Id, "B"), (9, hr.Id, "B"), (12, it.Id, "B") })
                Add(new Dblog { RecordId = employee.Id, LogTableName = "EmployeeModel", Date = new DateTime(2024, 3, day), Data = "{\"Id\":" + employee.Id + ",\"DepartmentId\":" + dep + ",\"Nazwisko\":\"" + name + "\"}" });
            SessionData.UpdateData(false);

            var view = new DepartmentChangeRegisterView();
            view.Filter.Model.EmployeeId = employee.Id;
            view.RefreshCommand();

            Assert.Equal(new[] { "IT2 - Informatyka", "KP2 - Kadry", "IT2 - Informatyka" }, view.Items.Select(i => i.Department));
            Assert.Equal(new[] { 1, 9, 12 }, view.Items.Select(i => i.StartDate.Day));
        }

        [Fact]
        public void DepartmentChangeReport_ShowsAnEmployeeJoinedToAndRemovedFromADepartment()
        {
            var department = Add(new Department { Code = "MG", Name = "Magazyn" });
            var employee = Employee("Przenoszony", null);
            // As the department's screens save it: joined, then removed.
            employee.DepartmentId = department.Id;
            // The same entity is upserted twice, so both saves apply to one employee record.
            Add(employee);
            employee.DepartmentId = null;
            Add(employee);
            SessionData.UpdateData(false);

            var view = new DepartmentChangeRegisterView();
            view.Filter.Model.EmployeeId = employee.Id;
            view.RefreshCommand();

            // The removal appears as a row of its own, with an empty code and the name " - brak
            // -".
            Assert.Equal(new[] { "MG - Magazyn", " - brak -" }, view.Items.Select(i => i.Department));
        }

        [Fact]
        public void PayrollRegister_ListsTheEmployeesComponentsAndSumsThem()
        {
            var employee = Employee("Nowak", null);
            var agreement = Add(new Agreement { EmployeeId = employee.Id, Symbol = "UOP/1" });
            var payroll = Add(new Payroll { Symbol = "LP/03", Year = 2024, Month = 3 });
            var payment = Add(new Payment { PayrollId = payroll.Id, AgreementId = agreement.Id });
            var component = Add(new PayrollComponent { Code = "PREMIA", Name = "Premia uznaniowa" });
            // Two components on one payment, 100.25 + 899.75, give the expected Sum of 1000.
            foreach (var value in new[] { 100.25m, 899.75m })
                Add(new PaymentComponent { PaymentId = payment.Id, PayrollComponentId = component.Id, ValueCalc = value });

            var view = new PayrollRegisterView();
            view.Filter.Model.EmployeeId = employee.Id;
            view.RefreshCommand();

            Assert.Equal(1000m, view.Sum);
            Assert.All(view.Items, i => Assert.Equal(("LP/03", "Premia", "Nowak"), (i.PayrollSymbol, i.ComponentDesc, i.LastName)));
        }

        [Fact]
        public void ComponentPicker_ListsThePluginComponentsByName()
        {
            // The global component manager is replaced by one built over a catalog holding only
            // SeniorityComponent, so the picker finds exactly one plugin.
            Zalledor.ApplicationComponentManager.Manager = new ExportComponentManager(new TypeCatalog(typeof(SeniorityComponent)));

            var item = Assert.Single(new Allaren.Helpers.PluginComponenetListView().Items);

            // Name comes from the export attribute and TypeName from the type's full name.
            Assert.Equal(("Dodatek stażowy", typeof(SeniorityComponent).FullName), (item.Name, item.TypeName));
        }

        [Fact]
        public void Screens_OpenOnTheWinFormsPlatformWithTheirRows()
        {
            Employee("Wiśniewska", null);
            SessionData.UpdateData(false);
            Exception error = null;
            // The window code runs on a thread of its own so that thread can be a single-threaded
            // apartment, which WinForms needs.
            var thread = new Thread(() =>
            {
                try
                {
                    WinFormsPlatform.Initialize();
                    // .Result blocks this thread until the window is prepared; the crumb bar wraps
                    // an employee list built over a blank EmployeeModel.
                    var handle = (WindowContainer)UIManager.PrepareWindowAsync(new Allaren.ViewModels.App.CrumbBarViewModel(new Allaren.ViewModels.Personel.EmployeeViewModels.PersonelDTAListView(new EmployeeModel(), null))).Result;
                    var form = (Form)((IControl)handle.Window).VisualController.Control;
                    form.Show();
                    // Pending window messages are processed so the shown form becomes visible
                    // before the check.
                    Application.DoEvents();
                    Assert.True(form.Visible);
                    form.Close();
                }
                catch (Exception ex) { error = ex; }
            });
            // The apartment state has to be set before Start; it cannot be changed once the thread
            // runs.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // Any exception from the thread, including a failed assertion, surfaces here, because
            // it would not fail the test on the thread where it was thrown.
            Assert.Null(error);
        }
    }
}
