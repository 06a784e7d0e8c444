using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Zalledor.Settings;

namespace Zalledor.Licensing
{
    /// <summary>
    /// The stored licences (each product's signed XML in the settings, Global, context
    /// "Licenses") and their usage (setting "LicenseUses": who takes each counted seat).
    /// </summary>
    public static class AllarenLicenseManager
    {
        private static readonly SettingLocation s_licenses = new SettingLocation(string.Empty, "Licenses", string.Empty, SettingOwnerType.Global, null);
        private static readonly SettingLocation s_uses = new SettingLocation(string.Empty, "Licenses", "LicenseUses", SettingOwnerType.Global, null);

        /// <summary>
        /// The stored licences of the known products, signed or not (their status tells).
        /// </summary>
        public static List<AllarenLicenseModel> AllarenLicenses =>
            AllarenLicenseHelper.GetLicenseProducts().Select(x => Load(x.ProductId)).Where(x => x != null).ToList();

        /// <summary>
        /// The product's stored licence when it carries the vendor's valid signature, else null.
        /// </summary>
        public static AllarenLicenseModel GetVerifiedLicense(string productId)
        {
            var model = Load(productId);
            return model != null && AllarenLicenseHelper.IsSignatureValid(model.LicenseXmlSigned) ? model : null;
        }

        public static int ElementQuantity(string productId, string elementId) =>
            GetVerifiedLicense(productId)?.License.Data.Elements?.FirstOrDefault(x => x.ElementId == elementId)?.Quantity ?? 0;

        public static int? ElementQuantityUsed(string productId, string elementId) => ElementUsed().Count(x => x.ProductId == productId && x.ElementId == elementId);

        public static List<AllarenLicenseQuantityUsedModel> ElementUsed() => SettingsManager.GetValue<List<AllarenLicenseQuantityUsedModel>>(s_uses) ?? new List<AllarenLicenseQuantityUsedModel>();

        internal static void Save(AllarenLicenseModel model) => SettingsManager.SetValue(s_licenses.GetChild(model.License.Data.ProductId), model.LicenseXmlSigned);

        private static AllarenLicenseModel Load(string productId)
        {
            var xml = SettingsManager.GetValue<string>(s_licenses.GetChild(productId));
            return string.IsNullOrEmpty(xml) ? null : new AllarenLicenseModel { License = AllarenLicenseHelper.XmlToLicense(xml), LicenseXmlSigned = xml };
        }
    }

    /// <summary>
    /// Registering licences from a file: load, validate, save.
    /// </summary>
    public class AllarenLicenseManagerLogic
    {
        /// <summary>
        /// The licences of a .vlic file (signed licence XML) or of the .vlic files in a .zip.
        /// </summary>
        public List<AllarenLicenseModel> LoadFromFile(string fileName)
        {
            var xmls = new List<string>();
            if (string.Equals(Path.GetExtension(fileName), ".zip", StringComparison.OrdinalIgnoreCase))
            {
                using (var zip = ZipFile.OpenRead(fileName))
                    foreach (var entry in zip.Entries.Where(x => x.FullName.EndsWith(".vlic", StringComparison.OrdinalIgnoreCase)))
                        using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
                            xmls.Add(reader.ReadToEnd());
            }
            else
                xmls.Add(File.ReadAllText(fileName, Encoding.UTF8));

            return xmls.Select(x => new AllarenLicenseModel { License = AllarenLicenseHelper.XmlToLicense(x), LicenseXmlSigned = x }).ToList();
        }

        /// <summary>
        /// Why each licence cannot be registered (no vendor signature, unknown product, expired);
        /// empty when all can.
        /// </summary>
        public List<string> ValidateLicense(List<AllarenLicenseModel> licenses)
        {
            var errors = new List<string>();
            if (licenses == null || licenses.Count == 0)
            {
                errors.Add("Plik nie zawiera licencji.");
                return errors;
            }

            var products = AllarenLicenseHelper.GetLicenseProducts();
            foreach (var license in licenses)
            {
                var data = license.License?.Data;
                var name = data?.ProductName ?? data?.ProductId;
                if (!AllarenLicenseHelper.IsSignatureValid(license.LicenseXmlSigned))
                    errors.Add($"Licencja {name}: brak ważnego podpisu producenta.");
                else if (products.All(x => x.ProductId != data?.ProductId))
                    errors.Add($"Licencja {name}: nieznany produkt.");
                else if (data.ValidUntil < DateTime.Today)
                    errors.Add($"Licencja {name}: wygasła {data.ValidUntil:d}.");
            }
            return errors;
        }

        /// <summary>
        /// Stores a licence that passed ValidateLicense; a licence without the vendor's valid
        /// signature is refused.
        /// </summary>
        public void SaveToDb(AllarenLicenseModel license)
        {
            if (!AllarenLicenseHelper.IsSignatureValid(license?.LicenseXmlSigned))
                throw new InvalidOperationException("Licencja nie ma ważnego podpisu producenta.");
            AllarenLicenseManager.Save(license);
        }

        /// <summary>
        /// Reads the program's licence from the database again.
        /// </summary>
        public void ReloadFromDb() => ApplicationInfo.License.LoadFromDatabase();
    }
}
