using System.IO;
using System.Linq;
using FenraNix.DB;
using FenraNix.DB.Postgres;
using FenraNix.Reports.Models;
using Xunit;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.Services.Printing;
using Zalledor.Services.Reports;
using Zalledor.UI.Reports;
using Zalledor.UI.Reports.Commands;
using Zalledor.UI.Reports.Controls;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The tab's export commands over a report page listing a table made here (default
    /// PostgreSQL, PG* variables).
    /// </summary>
    public class PagesTests
    {
        private class TestUnitManager : CompanyReportUnitManager
        {
            public TestUnitManager(IDbLinkProvider provider) : base(provider) { }

            protected override ReportUnitModel CreateModel()
            {
                var model = base.CreateModel();
                foreach (var view in model.Views.Where(x => !x.Name.StartsWith("Zlprint_")).ToList())
                    model.Views.Remove(view);
                return model;
            }
        }

        [Fact]
        public void PrintSourceOfAListHoldsItsColumnsAndEveryRow()
        {
            var provider = new PgSqlLinkProvider();
            using (var link = provider.CreateLink())
                link.ExecuteNonQuery(@"DROP SCHEMA IF EXISTS zlprint CASCADE; CREATE SCHEMA zlprint;
                    CREATE TABLE zlprint.towar (id int PRIMARY KEY, nazwa text);
                    INSERT INTO zlprint.towar VALUES (1, 'Alfa'), (2, 'Beta'), (3, 'Gamma')");
            ListReportManager.CompanyUnitManager = new TestUnitManager(provider);
            var control = new ReportPageControl(new ZakladkaRaportowa { ID = 1, Nazwa = "Towary", NazwaWidoku = "Zlprint_towar" }, null);

            var file = Path.Combine(Path.GetTempPath(), "zlprint_" + System.Guid.NewGuid().ToString("N") + ".txt");
            using (var document = ListReportPrintingManager.CreatePrintSourceFromControl(new ListReportControlInfo(control, control)))
                document.Export(PrintDocumentExportFormat.Txt, file);
            var text = File.ReadAllText(file);
            File.Delete(file);

            Assert.Contains("nazwa", text, System.StringComparison.OrdinalIgnoreCase);
            foreach (var name in new[] { "Alfa", "Beta", "Gamma" })
                Assert.Contains(name, text);
            Assert.Equal(3, ListReportPrintingManager.CreateTemplatePrintSource(control.GridContext).Count);
        }
    }
}
