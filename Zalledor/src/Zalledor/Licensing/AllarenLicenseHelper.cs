using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Zalledor.Licensing
{
    public static class AllarenLicenseHelper
    {
        public const string MainProductId = "ALLAREN";

        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(AllarenLicense));

        /// <summary>
        /// The products a licence can be registered for.
        /// </summary>
        public static List<AllarenLicenseProductModel> GetLicenseProducts() => new List<AllarenLicenseProductModel>
        {
            new AllarenLicenseProductModel { ProductId = MainProductId, ProductName = ApplicationInfo.ProductName }
        };

        public static AllarenLicenseModel GetLicense(IEnumerable<AllarenLicenseModel> models, string productId) =>
            models?.FirstOrDefault(x => x.License?.Data?.ProductId == productId);

        /// <summary>
        /// The entry of a product with no licence.
        /// </summary>
        public static AllarenLicenseModel GetDefaultUnregisterLicense(AllarenLicenseProductModel product) => new AllarenLicenseModel
        {
            License = new AllarenLicense { Data = new AllarenLicenseData { ProductId = product.ProductId, ProductName = product.ProductName, Kind = AllarenLicenseKind.Demo } }
        };

        public static AllarenLicenseStatus LicenseStatus(AllarenLicenseModel model)
        {
            if (string.IsNullOrEmpty(model?.LicenseXmlSigned))
                return AllarenLicenseStatus.Unregistered;
            if (!IsSignatureValid(model.LicenseXmlSigned))
                return AllarenLicenseStatus.Invalid;
            return model.License.Data.ValidUntil < DateTime.Today ? AllarenLicenseStatus.Expired : AllarenLicenseStatus.Registered;
        }

        public static AllarenLicenseKind LicenseKind(AllarenLicenseModel model) => model?.License?.Data?.Kind ?? AllarenLicenseKind.Demo;

        /// <summary>
        /// The vendor signed the licence XML, and it is unchanged since.
        /// </summary>
        public static bool IsSignatureValid(string licenseXmlSigned) => AllarenVendorSignature.Verify(licenseXmlSigned);

        /// <summary>
        /// A request for a licence of the product: the licence data (unsigned) for the vendor to
        /// sign; null without a product.
        /// </summary>
        public static AllarenLicenseModel LicenseRequest(AllarenLicenseModel model)
        {
            if (model?.License?.Data == null)
                return null;
            return new AllarenLicenseModel { License = XmlToLicense(LicenseToXml(model.License)) };
        }

        public static string LicenseToXml(AllarenLicense license)
        {
            using (var writer = new StringWriter())
            {
                s_serializer.Serialize(writer, license);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads the licence from its XML; the signature is not checked here.
        /// </summary>
        public static AllarenLicense XmlToLicense(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                return (AllarenLicense)s_serializer.Deserialize(reader);
        }
    }
}
