using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ELMEVEX.App.Windows;
using ELMEVEX.App.Windows.Toolboxes;
using Xunit;
using Zalledor.App.Attributes;
using Zalledor.App.Commands;
using Zalledor.App.Commands.View.Lists;
using Zalledor.App.Providers;
using Zalledor.App.Windows;
using Zalledor.App.Windows.Documents;
using Zalledor.Data.DB;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.UI.Reports;
using Zalledor.UI.Reports.Controls;
using FenraNix.Reports.UI;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// A favourite (a copied tab, a row of tb_appcustomwindows) in the started app: stored, listed
    /// by the desktop's windows provider and its navigation menu, opened from the menu and removed
    /// by the tab's delete command.
    /// </summary>
    [Collection("App")]
    public class FavouritesTests
    {
        private readonly StartedApp m_app;

        public FavouritesTests(StartedApp app) => m_app = app;

        private static object Scalar(string sql, object value) => DbManager.ExecuteScalar<object>(sql, value.ToString());

        [Fact]
        public void ACopiedTabIsStored_ListedInTheNavigationMenu_OpenedFromIt_AndRemoved()
        {
            var desktop = m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop);
            var provider = (IAllarenAppWindowProviderRefreshSupport)desktop.WindowsProvider;
            var page = new ZakladkaRaportowa { ID = ListReportManager.Pages.Select(x => x.ID).DefaultIfEmpty(0).Max() + 100, Nazwa = "Zlfav settings", NazwaWidoku = "Settings" };
            ListReportManager.Pages.Add(page);
            AppDesktopWindow window = null, copy = null;
            try
            {
                // The copy tab command's steps after its name dialog: the window's favourite is
                // registered, takes the page's settings as they are now and opens as a new tab.
                m_app.Run(() =>
                {
                    provider.Refresh();
                    window = desktop.AddWindow(desktop.WindowsProvider.GetIdentities().Single(x => x.Definition.Caption == page.Nazwa), true);
                    ((ReportPageControl)window.Content).SettingsContext.Save();
                    var identity = AllarenAppDocumentManager.RegisterUserInstance(desktop, new AppWindowIdentity(window.Identity.Definition, window.Identity.Address, Guid.NewGuid(), "Zlfav copy"));
                    ((AllarenAppWindowDefinitionBase)window.Identity.Definition).CopyContentState(window, identity);
                    copy = desktop.AddWindow(identity, true);
                });
                Assert.Equal("Zlfav copy", Scalar("SELECT acw_caption FROM tb_appcustomwindows WHERE acw_ownerid = 1 AND acw_destopid = {0}", desktop.Id));
                Assert.Equal(2L, Scalar("SELECT count(*) FROM settings WHERE context = 'ReportPages' AND name LIKE {0}", page.ID + "/%"));

                // Listed: the provider offers it with the two navigation menus (documents now
                // exist), and the desktop's menu shows it; its item opens (activates) the tab.
                Assert.Equal(2, m_app.Invoke(() => desktop.WindowsProvider.GetIdentities().Count(x => x.Definition is NavMenuToolbarDefinition)));
                var menu = m_app.Invoke(() => ((NavMenuToolbar)desktop.Windows.Single(x => x.Identity.Definition is NavMenuToolbarDefinition).Content).Control);
                m_app.Run(window.Activate);
                Assert.Same(window, m_app.Invoke(() => desktop.ActiveWindow));
                LinkLabel item = null;
                StartedApp.WaitFor(() => (item = m_app.Invoke(() =>
                {
                    foreach (var group in menu.Groups)
                        group.Expanded = true;
                    return Find((Control)menu);
                })) != null, "the favourite in the navigation menu", 30);
                m_app.Run(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { new LinkLabelLinkClickedEventArgs(item.Links[0]) }));
                Assert.Same(copy, m_app.Invoke(() => desktop.ActiveWindow));

                // Removed by the tab's delete command (Yes): the row goes, the tab closes and
                // the provider no longer lists it.
                var remove = new AllarenAppCommandProvider(AllarenAppElementExportAttribute.GetContractNames(typeof(ReportPage), null).ToArray()).GetCommands().Select(x => x.Command).OfType<RemoveDocumentCommand>().Single();
                remove.Owner = copy;
                m_app.Open(remove.Execute).Close(DialogResult.Yes);
                StartedApp.WaitFor(() => copy.IsClosed, "the copy to close", 30);
                Assert.Equal(0L, Scalar("SELECT count(*) FROM tb_appcustomwindows WHERE acw_destopid = {0}", desktop.Id));
                Assert.DoesNotContain(m_app.Invoke(() => desktop.WindowsProvider.GetIdentities()), x => x.CustomCaption == "Zlfav copy");
            }
            finally
            {
                // Left as found: no favourite, no page, the provider rebuilt (it caches its list).
                DbManager.ExecuteNonQuery("DELETE FROM tb_appcustomwindows WHERE acw_destopid = {0}", desktop.Id.ToString());
                DbManager.ExecuteNonQuery("DELETE FROM settings WHERE context = 'ReportPages' AND name LIKE {0}", page.ID + "/%");
                ListReportManager.Pages.Remove(page);
                m_app.Run(() =>
                {
                    if (copy?.IsClosed == false)
                        copy.Close();
                    window?.Close();
                    provider.Refresh();
                });
            }
        }

        private static LinkLabel Find(Control root) =>
            root is LinkLabel l && l.Text == "Zlfav copy" ? l : root.Controls.Cast<Control>().Select(Find).FirstOrDefault(x => x != null);
    }
}
