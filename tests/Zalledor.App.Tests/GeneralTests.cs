using System.Linq;
using Xunit;
using Zalledor.App.Commands.General;
using Zalledor.App.Commands.Other;
using Zalledor.App.Commands.QuickAccess;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.Settings;
using Zalledor.UI.Reports;
using Zalledor.UI.Reports.ViewModels;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The general and quick access commands of the started app.
    /// </summary>
    [Collection("App")]
    public class GeneralTests
    {
        private readonly StartedApp m_app;

        public GeneralTests(StartedApp app) => m_app = app;

        [Fact]
        public void ReportPagesAddedInTheCommandsListTakeTheNextId_AndScreensNotHereSaySo()
        {
            // Add list report: the report pages listed in a window of their own.
            var page = new ZakladkaRaportowa { ID = ListReportManager.Pages.Select(x => x.ID).DefaultIfEmpty(0).Max() + 1, Nazwa = "Zlrep towary" };
            ListReportManager.Pages.Insert(0, page);

            // Its add takes the id after the highest one; its delete drops the page.
            var vm = new ReportPageListViewModel();
            vm.Add();
            Assert.Equal(page.ID + 1, vm.FocusedPage.Page.ID);
            Assert.Same(vm.FocusedPage.Page, ListReportManager.GetPage(page.ID + 1));
            vm.Delete();

            // Opened, its first page is the one focused: Delete drops it from the list shown, and
            // Add shows the page added.
            var dialog = m_app.Open(m_app.Command<AddListReportCommand>().Execute);
            string[] Names() => m_app.Rows(dialog.Form).Select(x => x["Name"]).ToArray();
            void Press(string caption) => m_app.Invoke(() => dialog.Find<DevExpress.XtraEditors.SimpleButton>(x => x.Text == caption).PerformClick());
            var names = Names();
            Assert.Equal("Zlrep towary", names[0]);
            Press("Delete");
            Assert.Equal(names.Skip(1), Names());
            Press("Add");
            Assert.Equal(names.Skip(1).Concat(new[] { "Report page" }), Names());
            Press("Delete");
            dialog.Close();
            Assert.Empty(ListReportManager.Pages.Where(x => x.ID >= page.ID));

            // The history (also in quick access) and the reminder (shown only with its module on)
            // are screens of the old core: their message says they are not here.
            foreach (var command in new Commands.AllarenAppCommand[] { m_app.Command<ShowOpenDocumentsHistoryQuickCommand>(), m_app.Command<ShowReminderCommand>() })
                Assert.Contains("is not available", m_app.Message(command.Execute));
            var reminder = new SettingLocation(string.Empty, "General", "ModPrzypominacz", SettingOwnerType.Global, null);
            Assert.False(m_app.Invoke(() => m_app.Command<ShowReminderCommand>().Status.IsVisible));
            SettingsManager.SetValue(reminder, true);
            Assert.True(m_app.Invoke(() => m_app.Command<ShowReminderCommand>().Status.IsVisible));
            SettingsManager.SetValue(reminder, false);

            // Quick access: API settings and plug-ins belong to the service mode, the work timer
            // to its licence feature (none here).
            foreach (var command in new Commands.AllarenAppCommand[] { m_app.Command<ApiQuickCommand>(), m_app.Command<ShowPluginsCommand>(), m_app.Command<StartWorkQuickCommand>(), m_app.Command<StopWorkQuickCommand>() })
                Assert.False(m_app.Invoke(() => command.Status.IsVisible));
        }
    }
}
