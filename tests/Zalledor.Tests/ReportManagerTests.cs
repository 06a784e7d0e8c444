/*
 * Checks that a report page bound to a view name resolves through ListReportManager to the company
 * unit, loads its rows, and rebuilds its identity from its URI. TestUnitManager cuts the base
 * model down to views whose names start with "Zlrep_", so only the table made by the test is
 * visible. The test recreates schema zlrep with three rows, installs that manager, and registers
 * page 7 before resolving anything.
 */
using System;
using System.Linq;
using FenraNix.DB;
using FenraNix.DB.Postgres;
using FenraNix.Reports.Models;
using Xunit;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.UI.Reports;
using Zalledor.UI.Reports.Controls;

namespace Zalledor.Tests
{
    /// <summary>
    /// A report page of the company unit over a table made here (default PostgreSQL, PG* variables).
    /// </summary>
    public class ReportManagerTests
    {
        private class TestUnitManager : CompanyReportUnitManager
        {
            public TestUnitManager(IDbLinkProvider provider) : base(provider) { }

            protected override ReportUnitModel CreateModel()
            {
                var model = base.CreateModel();
                // ToList copies the matching views first, so removing them does not change the
                // collection while it is being enumerated.
                foreach (var view in model.Views.Where(x => !x.Name.StartsWith("Zlrep_")).ToList())
                    model.Views.Remove(view);
                return model;
            }
        }

        [Fact]
        public void ReportPage_ListsThePageViewOfTheCompanyUnit()
        {
            var provider = new PgSqlLinkProvider();
            using (var link = provider.CreateLink())
                link.ExecuteNonQuery(@"DROP SCHEMA IF EXISTS zlrep CASCADE; CREATE SCHEMA zlrep;
                    CREATE TABLE zlrep.towar (id int PRIMARY KEY, nazwa text, ilosc int);
                    INSERT INTO zlrep.towar VALUES (1, 'A', 2), (2, 'B', 3), (3, 'C', 5)");
            ListReportManager.CompanyUnitManager = new TestUnitManager(provider);
            var page = new ZakladkaRaportowa { ID = 7, Nazwa = "Towary", NazwaWidoku = "Zlrep_towar" };
            ListReportManager.Pages.Add(page);

            var identity = ReportPageIdentity.TryCreateFromUri(new ReportPageIdentity(page).Address, ListReportManager.GetPages());
            Assert.Equal("Towary", identity.Caption);
            // Id 8 is not a registered page, so no identity is built from it.
            Assert.Null(ReportPageIdentity.TryCreateFromUri(new Uri("allaren://windows/reportpage?id=8"), ListReportManager.GetPages()));

            var control = new ReportPageControl(ListReportManager.GetPage(identity.Id), null);
            Assert.Equal("Zlrep_towar", control.GridContext.ViewName);
            control.ForceLoad();
            // ForceLoad reads the view at once, and the count must match the three rows inserted
            // above.
            Assert.Equal(3, control.RecordCount);

            var manager = ListReportManager.GetUnitManager(control.Context).Manager;
            Assert.Same(ListReportManager.CompanyUnitManager, manager);
            Assert.True(ListReportManager.HasPermission(new ListReportUnitManagerInfo(manager), "Zlrep_towar"));
            var report = ReportIdentity.TryCreateFromUri(new ReportIdentity(new ListReportUnitManagerInfo(manager), "Zlrep_towar").Address);
            Assert.Equal("Zlrep_towar", report.ViewName);
            Assert.Equal("Zlrep_towar", ListReportManager.CreateListReportView("Zlrep_towar").Context.ViewName);
        }
    }
}
