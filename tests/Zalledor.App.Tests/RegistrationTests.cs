using System;
using System.Drawing;
using System.Linq;
using Xunit;
using Zalledor.App.Registration.ViewModels;
using Zalledor.Licensing;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The licence registration screens: a licence shows as registered only with the vendor's
    /// signature.
    /// </summary>
    public class RegistrationTests
    {
        [Fact]
        public void LicenseScreen_ShowsALicenseWithoutTheVendorsSignatureAsNotRegistered()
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

            var screen = new AllarenLicenseRegistrationVM(AllarenLicenseHelper.LicenseToXml(license));

            var product = screen.Products.Single();
            Assert.Equal(AllarenLicenseHelper.MainProductId, product.ProductId);
            Assert.Equal(Color.Red, product.LicenseStatusColor);
            Assert.Equal("CRM", product.Elements.Single().ElementId);
        }
    }
}
