using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalledor.App.Commands.Diagnostics;
using Zalledor.Data.Scripts.Interfaces.HomeBanking;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The app with its plug-ins (modules/) and the assemblies beside it, some of whose types
    /// cannot load on Mono (WebView2's WPF control).
    /// </summary>
    [Collection("App")]
    public class PluginsTests
    {
        private readonly StartedApp m_app;

        public PluginsTests(StartedApp app) => m_app = app;

        private static object Get(object o, string name) => o.GetType().GetProperty(name).GetValue(o);

        [Fact]
        public void HomeBankingFormats_AndLoadedAssemblies_PassOverAnAssemblyWhoseTypesCannotLoad()
        {
            Assert.Equal(new[] { "Elixir PLI (15 pól)", "Elixir PLI (16 pól)", "Simple Home Banking" },
                m_app.Invoke(() => HomeBankingClassFactory.ClassFactory().Where(x => x != null).Select(x => x.FormatName).OrderBy(x => x).ToList()));

            m_app.Run(m_app.Command<ShowLoadedAssembliesCommand>().Execute);
            var panel = m_app.Invoke(() => (Panel)m_app.MainForm.Controls[0]);
            var rows = ((IEnumerable)Get(Get(panel.Controls[0], "Source"), "List")).Cast<object>().ToDictionary(x => (string)Get(x, "Name"));
            m_app.Invoke(() => panel.Visible = false);
            Assert.Contains("PresentationFramework", (string)Get(rows["Microsoft.Web.WebView2.Wpf"], "Title"));
            Assert.True((bool)Get(rows["SamochodyLeasingKsiegowanieKHPlugin"], "IsPlugin"));
        }
    }
}
