/*
 * Exercises the started app with its plug-ins through the shared "App" fixture: one test checks
 * the home banking formats and the loaded-assemblies panel, one goes from the plug-in manager into
 * the leased-cars plug-in's settings and then runs that plug-in's posting macro on a fake
 * document, and one checks where an HR module window's menu page places its buttons. Controls and
 * their data are read through m_app.Invoke, and each panel or window opened is hidden or closed
 * before the checks that follow. Rows written to the shared database stay for later tests.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraGrid;
using Xunit;
using Zalledor.App.Commands.Diagnostics;
using Zalledor.App.Commands.Menu.Settings;
using Zalledor.Data.DB;
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DT;
using Zalledor.Data.Scripts.Interfaces.HomeBanking;
using Zalledor.Data.Scripts.Interfaces.KHWzorce;
using Zalledor.Services.Plugins;
using static Zalledor.ApplicationComponentManager;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The app with its plug-ins (modules/) and the assemblies beside it, some of whose types
    /// cannot load on Mono (WebView2's WPF control).
    /// </summary>
    [Collection("App")]
    public class PluginsTests
    {
        /// <summary>
        /// Injected by xUnit and shared across the "App" collection, so rows and settings one test
        /// writes stay visible to the others.
        /// </summary>
        private readonly StartedApp m_app;

        public PluginsTests(StartedApp app) => m_app = app;

        [Fact]
        public void HomeBankingFormats_AndLoadedAssemblies_PassOverAnAssemblyWhoseTypesCannotLoad()
        {
            // Null entries from the factory are dropped and the names sorted, so the check does
            // not depend on the factory's order.
            Assert.Equal(new[] { "Elixir PLI (15 pól)", "Elixir PLI (16 pól)", "Simple Home Banking" },
                m_app.Invoke(() => HomeBankingClassFactory.ClassFactory().Where(x => x != null).Select(x => x.FormatName).OrderBy(x => x).ToList()));

            m_app.Run(m_app.Command<ShowLoadedAssembliesCommand>().Execute);
            // The loaded-assemblies command shows its panel as the main form's first control.
            var panel = m_app.Invoke(() => (Panel)m_app.MainForm.Controls[0]);
            // Keyed by the Name column; a repeated assembly name would make ToDictionary throw.
            var rows = m_app.Rows(panel).ToDictionary(x => x["Name"]);
            m_app.Invoke(() => panel.Visible = false);
            // Listed, though its attributes cannot be read (they name WPF's assemblies): no product.
            Assert.Equal("", rows["Microsoft.Web.WebView2.Wpf"]["Product"]);
            // A plug-in loaded is in use.
            Assert.Equal(("True", "True"), (rows["SamochodyLeasingKsiegowanieKHPlugin"]["IsPlugin"], rows["SamochodyLeasingKsiegowanieKHPlugin"]["IsInUse"]));
        }

        [Fact]
        public void PluginList_OpensTheLeasedCarsSettingsOnANewDatabase_WhoseLimitsThePostingMacroUses()
        {
            // The list of the plug-ins loaded, with their state.
            var list = m_app.Open(m_app.Command<ShowPluginManagerCommand>().Execute);
            var grid = list.Find<GridControl>();
            // Rows are copied into a list so they can be searched and indexed outside the app's
            // Invoke.
            var rows = m_app.Invoke(() => ((IList)grid.DataSource).Cast<PluginListViewModel.PluginRow>().ToList());
            Assert.Contains(rows, x => x.Name == "ImportPlugin.dll" && x.Status == "Loaded");
            m_app.Invoke(() => ((DevExpress.XtraGrid.Views.Base.ColumnView)grid.MainView).FocusedRowHandle = rows.FindIndex(x => x.Name == "SamochodyLeasingKsiegowanieKHPlugin.dll"));
            // Its settings, opened by the list's Settings, show the defaults; OK saves them.
            var settings = m_app.Open(((DevExpress.XtraEditors.SimpleButton)list.Find<Control>(x => x.Text == "Settings")).PerformClick);
            Assert.Contains(settings.Texts, x => x.Trim() == "150 000,00 PLN");
            m_app.Invoke(() => settings.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == "OK").PerformClick());
            // Polls until the settings form is hidden, so the count below sees the saved row.
            StartedApp.WaitFor(() => !m_app.Invoke(() => settings.Form.Visible), "the settings to close");
            list.Close();
            // Exactly one settings row for the plug-in under the Models context; a second save
            // would fail this count.
            Assert.Equal(1, DbManager.ExecuteScalar<int>("SELECT count(*) FROM settings WHERE context = 'Models' AND name = {0}", "SamochodyLeasingKsiegowanieKHPlugin"));

            // The posting macro splits a car's cost by the saved limit (150 000 of a 300 000 lease).
            var car = new Fake { TowarID = DbManager.ExecuteScalar<int>("INSERT INTO tg_towary (_ttw_leassamos, _ttw_leassamos_prv, ttw_leassamos_typ, ttw_wartosc_leasingu, ttw_kontokh1, ttw_kontokh2) VALUES (true, true, 1, 300000, 'A', 'B') RETURNING ttw_idtowaru"), WartoscNettoWalutaDok = 1000, WartoscVatWalutaDok = 230 };
            // Declared outside the lambda because the macro fills it through its out parameter.
            List<IOutZapisElem> lines = null;
            // Single throws unless exactly one export has the value type named SamochodyLeasing;
            // the outer Fake is the document whose only line is the car.
            m_app.Run(() => GetExports<IKHWzorzecPozycjaProcessor<IDokument>>().Single(x => x.ValueType.Name == "SamochodyLeasing").Instance.ProcessIt(out lines, new Fake { Items = new[] { car } }));
            // The descriptions start with the fake document's PelnyNumer "FA/1", and A and B are
            // the accounts inserted with the car.
            Assert.Equal(new[] { ("A", 557.50m, "FA/1 Koszt KUP"), ("B", 557.50m, "FA/1 Koszt NKUP") }, lines.Select(x => (x.KontoWn, x.WartoscPLN, x.Opis)));
        }

        [Fact]
        public void HrModuleWindow_ItsMenuPageShowsItsButtonsWithinThePage()
        {
            m_app.Run(() => Zalledor.App.Windows.AllarenAppWindowManager.ShowModuleWindow("6c0b1d5e-3f2a-4b8e-9d71-2a4e5f8c9b10"));
            var window = m_app.Dialog();
            // The page opened by its link in the window's menu.
            var link = window.Find<LinkLabel>(x => x.Text == "UnaHr menu");
            // Calls LinkLabel's non-public OnLinkClicked with its first link, raising the click as
            // a user's would.
            m_app.Invoke(() => typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
            Control page = null;
            // The assignment inside the condition keeps the control found: one that is not the
            // link, has the link's text and holds at least one Button.
            StartedApp.WaitFor(() => (page = window.Find<Control>(x => !(x is LinkLabel) && x.Text == "UnaHr menu" && StartedApp.All(x).OfType<Button>().Any())) != null, "the menu page");
            var area = m_app.Invoke(() => page.ClientRectangle);
            // Each button's bounds are mapped from its parent to the screen and back into the
            // page's client coordinates, so buttons nested in inner containers compare against the
            // page's area.
            var bounds = m_app.Invoke(() => StartedApp.All(page).OfType<Button>().Select(x => page.RectangleToClient(x.Parent.RectangleToScreen(x.Bounds))).ToList());
            window.Close();

            Assert.Equal(16, bounds.Count);
            Assert.All(bounds, x => Assert.True(area.Contains(x), x.ToString()));
            // Sixteen distinct locations mean no two buttons share an origin.
            Assert.Equal(16, bounds.Select(x => x.Location).Distinct().Count());
        }

        /// <summary>
        /// Serves as both the document and its line; members the test does not use return null.
        /// </summary>
        private sealed class Fake : IDokument, ITranselem
        {
            public Fake[] Items;
            public int TowarID { get; set; } public decimal WartoscNettoWalutaDok { get; set; } public decimal WartoscVatWalutaDok { get; set; }
            /// <summary>
            /// TranselemyDlaDokument returns Items, which is null on the car line itself.
            /// </summary>
            public int ID => 1; public RecordTID TID => null; public string PelnyNumer => "FA/1"; public IEnumerable<ITranselem> TranselemyDlaDokument => Items;
            public string Nazwa => null; public IDokument Dokument => null; public IPartia Partia => null; public ITranselem Skojlog => null;
            public IEnumerable<ITranselem> TranselemyDlaSkojlog => null; public IEnumerable<IRuchFifo> RuchyFifoDlaPozycjaDokumentu => null;
        }
    }
}
