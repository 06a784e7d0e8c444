/*
 * Writes a licence for the main product to a file and feeds it to the registration screen's
 * From-file command. It then checks that the refusal dialog names the missing signature, that the
 * licence manager holds no licences and that the app's licence is still invalid. The file is
 * written into the app's folder and deleted in the finally block, whether the asserts pass or not.
 */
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
            // Only the licence's Data is filled in here; no signature is set on it, and that is
            // the case the registration must refuse.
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
            var file = Path.Combine(m_app.Folder, "licence.vlic");
            // The XML goes into a real file because the From-file command reads its licence
            // through a file chooser.
            File.WriteAllText(file, AllarenLicenseHelper.LicenseToXml(license));
            try
            {
                var screen = m_app.Open(m_app.Command<RegisterProgramCommand>().Execute);
                Assert.Contains("Unregistered", screen.Texts);

                // The button is found by the same resource caption the screen shows, so a change
                // to that caption does not break the lookup.
                var fromFile = m_app.Invoke(() => screen.Find<ToolStrip>(x => x.Items.Cast<ToolStripItem>().Any(i => i.Text == Models.AllarenLicenseRegistrationController_FromFile))
                    .Items.Cast<ToolStripItem>().First(i => i.Text == Models.AllarenLicenseRegistrationController_FromFile));
                m_app.Open(fromFile.PerformClick).ChooseFile(file);
                var refusal = m_app.Dialog();
                // Both windows are closed before any assert, so a failing assert leaves neither
                // open for the next tests of the App collection.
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
