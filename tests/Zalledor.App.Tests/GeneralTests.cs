using System.Linq;
using Xunit;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.UI.Reports;
using Zalledor.UI.Reports.ViewModels;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The report pages the "add list report" command edits.
    /// </summary>
    public class GeneralTests
    {
        [Fact]
        public void ReportPagesAddedTakeTheNextIdAndDeletedOnesLeaveTheWindows()
        {
            ListReportManager.Pages.Add(new ZakladkaRaportowa { ID = 41, Nazwa = "Towary" });
            var vm = new ReportPageListViewModel();

            vm.Add();
            vm.FocusedPage.ViewName = "Zlrep_towar";
            var page = ListReportManager.GetPage(42);
            Assert.Equal("Zlrep_towar", page.NazwaWidoku);
            Assert.NotNull(ReportPageIdentity.TryCreateFromUri(new ReportPageIdentity(page).Address, ListReportManager.GetPages()));

            vm.FocusedPage = vm.Pages.First(x => x.Page.ID == 41);
            vm.Delete();
            Assert.Equal(new[] { 42 }, ListReportManager.GetPages().Select(x => x.ID).Where(x => x >= 41));
        }
    }
}
