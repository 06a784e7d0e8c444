using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalledor.App.Commands.Menu.Help;
using Zalledor.App.Core.Resources;
using Zalledor.Licensing;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The licence registration screen of Help › Register: a licence without the vendor's
    /// signature is refused and nothing is stored.
    /// </summary>
    [Collection("App")]
    public class RegistrationTests
    {
        private readonly StartedApp m_app;

        public RegistrationTests(StartedApp app) => m_app = app;

        [Fact]
        public void Register_RefusesALicenceFileWithoutTheVendorsSignature_AndStoresNothing()
        {
            var license = new AllarenLicense
            {
                Data = new AllarenLicenseData
                {
                    ProductId = AllarenLicenseHelper.MainProductId,
                    ProductName = "Allaren",
                    Kind = AllarenLicenseKind.Paid,
                    ValidUntil = DateTime.Today.AddYears(1),
                    Elements = { new AllarenLicenseDataElementModel { ElementId = "CRM", Name = "CRM", Enable = true, Active = true } }
                }
            };
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".vlic");
            File.WriteAllText(file, AllarenLicenseHelper.LicenseToXml(license));
            try
            {
                m_app.Begin(m_app.Command<RegisterProgramCommand>().Execute);
                var screen = m_app.Dialog();
                Assert.Contains("Unregistered", screen.Texts);

                var fromFile = m_app.Invoke(() => screen.Find<ToolStrip>(x => x.Items.Cast<ToolStripItem>().Any(i => i.Text == Models.AllarenLicenseRegistrationController_FromFile))
                    .Items.Cast<ToolStripItem>().First(i => i.Text == Models.AllarenLicenseRegistrationController_FromFile));
                m_app.Begin(fromFile.PerformClick);
                CommunicationTests.ChooseFile(m_app.Dialog(), file);
                var refusal = m_app.Dialog();
                refusal.Close();
                screen.Close();

                Assert.Contains("brak ważnego podpisu producenta", refusal.Texts.Last());
                Assert.Empty(m_app.Invoke(() => AllarenLicenseManager.AllarenLicenses));
                Assert.False(ApplicationInfo.License.IsValid);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
