/*
 * Integration tests of core services against PostgreSQL. They cover settings per owner type,
 * DbSettingsContext and SettingModelCache, permission rules read from an employees table, string
 * encryption and MD5, and the refusal of licences and service codes not signed by the vendor's
 * key. Reads depend on the user and company ids in AllarenAppContext, which each test sets. Every
 * test writes under one random Context name, and Dispose removes those rows and clears the
 * settings cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;
using Zalledor;
using Zalledor.Data.Settings;
using Zalledor.Internal;
using Zalledor.Internal.Enums;
using Zalledor.Licensing;
using Zalledor.Security;
using Zalledor.Security.Cryptography;
using Zalledor.Settings;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalledor.Tests
{
    /// <summary>
    /// Runs against the PostgreSQL named by PGHOST/PGPORT/PGUSER/PGPASSWORD/PGDATABASE
    /// (default 127.0.0.1:5432 postgres/postgres apps_test).
    /// </summary>
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// The field is static, so every test in the run shares this name, and cleanup after each
        /// test finds its rows by it.
        /// </summary>
        private static readonly string Context = "ZalledorTests-" + Guid.NewGuid().ToString("N");

        static CoreTests()
        {
            // The static constructor runs once, before the first test, so the settings table
            // exists before any read or write.
            using (var link = CoreDb.CreateLink())
                link.ExecuteNonQuery(SettingsManager.CreateTableSql);
        }

        public void Dispose()
        {
            using (var link = CoreDb.CreateLink())
                link.ExecuteNonQuery("DELETE FROM settings WHERE context = {0} OR name = {1}", "Tests/" + Context, Context);
            // Without clearing, the next test could read cached values of the rows just deleted.
            SettingsManager.ClearCache();
        }

        private static void SetContext(int userId, int companyId)
        {
            AllarenAppContext.UserID = userId;
            AllarenAppContext.CompanyID = companyId;
        }

        [Fact]
        public void Settings_RoundTripPerOwnerType()
        {
            // The same context, name and value are used throughout, and only the owner type and
            // owner id change.
            SettingLocation At(SettingOwnerType type, string ownerId = null) => new SettingLocation("Tests", Context, "Value", type, ownerId);

            SetContext(1, 10);
            SettingsManager.SetValue(At(SettingOwnerType.User), "user 1");
            // Only this value is written GZip-compressed. The count at the end expects exactly one
            // compressed row.
            SettingsManager.SetValue(At(SettingOwnerType.Corporate), new List<int> { 1, 2 }, SettingCompression.GZip);
            SettingsManager.SetValue(At(SettingOwnerType.Global), DayOfWeek.Friday);
            SettingsManager.SetValue(At(SettingOwnerType.Custom, "startup"), "custom");
            SettingsManager.SetValue(At(SettingOwnerType.User).GetChild("Gone"), "x");
            // After storing null, a read returns the caller's default, as the read of "Gone" below
            // shows.
            SettingsManager.SetValue(At(SettingOwnerType.User).GetChild("Gone"), null);
            // Clearing the cache makes the reads below come from the database.
            SettingsManager.ClearCache();

            Assert.Equal("user 1", SettingsManager.GetValue<string>(At(SettingOwnerType.User)));
            Assert.Equal(new List<int> { 1, 2 }, SettingsManager.GetValue<List<int>>(At(SettingOwnerType.Corporate)));
            Assert.Equal("default", SettingsManager.GetValue(At(SettingOwnerType.User).GetChild("Gone"), "default"));

            // Another user of another company sees only the shared and the named owner's values.
            SetContext(2, 20);
            // User and Corporate values belong to user 1 and company 10, so user 2 in company 20
            // gets null for both.
            Assert.Null(SettingsManager.GetValue<string>(At(SettingOwnerType.User)));
            Assert.Null(SettingsManager.GetValue<List<int>>(At(SettingOwnerType.Corporate)));
            Assert.Equal(DayOfWeek.Friday, SettingsManager.GetValue(At(SettingOwnerType.Global), DayOfWeek.Monday));
            Assert.Equal("custom", SettingsManager.GetValue<string>(At(SettingOwnerType.Custom, "startup")));
            // Same context, name and owner id, but another owner type.
            Assert.Null(SettingsManager.GetValue<string>(At(SettingOwnerType.ApplicationStartupUserLocation, "startup")));

            using (var link = CoreDb.CreateLink())
                Assert.Equal(1, link.ExecuteScalar<int>("SELECT count(*) FROM settings WHERE context = {0} AND compressed", "Tests/" + Context));
        }

        [Fact]
        public void Settings_ContextsAndModelCache()
        {
            SetContext(3, 30);
            // The context is stored under one location. Save writes the indexer values set before
            // it.
            var context = new DbSettingsContext(new SettingLocation("Tests", Context, "Desktop", SettingOwnerType.Def, null));
            context["AutoSaveState"] = true;
            context["Count"] = 5;
            context.Save();
            SettingsManager.ClearCache();

            var read = new DbSettingsContext(context.Location);
            Assert.True(read.TryGetValueDefault("AutoSaveState", false));
            // The int 5 reads back as a long.
            Assert.Equal(5L, read["Count"]);
            Assert.Equal("none", read.TryGetValueDefault("Missing", "none"));

            var cache = new SettingModelCache<List<string>>(Context, SettingOwnerType.User);
            // With nothing stored the model is an empty list. Setting Model stores it, since it
            // survives the cache clear below.
            Assert.Empty(cache.Model);
            cache.Model = new List<string> { "a" };
            SetContext(4, 30);
            // User 4 in the same company does not see user 3's model.
            Assert.Empty(new SettingModelCache<List<string>>(Context, SettingOwnerType.User).Model);
            SetContext(3, 30);
            SettingsManager.ClearCache();
            Assert.Equal(new[] { "a" }, new SettingModelCache<List<string>>(Context, SettingOwnerType.User).Model);
        }

        [Fact]
        public void Permissions_RulesFollowTheUsersRights()
        {
            SetContext(7, 1);
            using (var link = CoreDb.CreateLink())
            {
                // A temporary table of this connection stands in for the employees table.
                link.ExecuteNonQuery("DROP TABLE IF EXISTS pg_temp.tb_pracownicy; CREATE TEMP TABLE tb_pracownicy (p_idpracownika int, p_uprawnieniapriv bigint, p_uprawnienia int[])");
                // User 7 has a private-rights bitmask with the bit at that enum value set, plus an
                // array holding SerwisSrT. User 8 has neither.
                link.ExecuteNonQuery("INSERT INTO tb_pracownicy VALUES (7, {0}, {1}), (8, 0, {2})", 1L << (int)ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_28_OPCJE_BLOKADY_POPRAWIANIE_BLEDOW, new[] { (int)eUPRAWNIENIA.SerwisSrT }, new int[0]);
                // Cached rights are dropped so the rows just inserted are read.
                UserInfo.ClearCache();

                Assert.True(UserInfo.HasPermission(ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_28_OPCJE_BLOKADY_POPRAWIANIE_BLEDOW));
                Assert.False(UserInfo.HasPermission(ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_0_UZYTKOWNIKI_I_UPRAWNIENIA));
                Assert.True(UserInfo.HasPermission(eUPRAWNIENIA.SerwisSrT));
                Assert.False(UserInfo.HasPermission(eUPRAWNIENIA.ZAMYKANIE_MIESIAC));

                // Both rights are held by user 7, so Has is true and Demand does not throw.
                PermissionRule both = (PermissionRule)eUPRAWNIENIA.SerwisSrT | ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_28_OPCJE_BLOKADY_POPRAWIANIE_BLEDOW;
                Assert.True(both.Has());
                both.Demand();
                // Rules joined with | are all required: service mode is off.
                var withServiceMode = AllarenPermissionRules.ServiceMode | ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_28_OPCJE_BLOKADY_POPRAWIANIE_BLEDOW;
                Assert.False(withServiceMode.Has());
                Assert.Throws<SecurityException>(() => withServiceMode.Demand());

                // Another user: the rights are read again.
                SetContext(8, 1);
                Assert.False(both.Has());
            }
        }

        [Fact]
        public void Cryptography_EncryptDecryptRoundTrip()
        {
            // Covers an empty string, non-ASCII text and 500 characters. Each result has no
            // spaces, does not contain the plain text, and decrypts back to it. Null round-trips
            // to null.
            foreach (var text in new[] { "", "hasło Żółć 123", new string('x', 500) })
            {
                var encrypted = CryptographyHelper.Encrypt(text);
                Assert.DoesNotContain(" ", encrypted);
                if (text.Length > 0)
                    Assert.DoesNotContain(text, encrypted);
                Assert.Equal(text, CryptographyHelper.Decrypt(encrypted));
            }
            Assert.Null(CryptographyHelper.Decrypt(CryptographyHelper.Encrypt(null)));
            // This is the standard MD5 digest of "abc". Upper-casing makes the hex comparison
            // independent of case.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", CryptographyHelper.ToMD5("abc").ToUpper());
        }

        /// <summary>
        /// An unsigned licence for the main product, valid one year, with the Magazyn element
        /// enabled and active.
        /// </summary>
        private static string LicenseXml() => AllarenLicenseHelper.LicenseToXml(new AllarenLicense
        {
            Data = new AllarenLicenseData
            {
                ProductId = AllarenLicenseHelper.MainProductId,
                ProductName = "Allaren",
                ValidUntil = DateTime.Today.AddYears(1),
                Elements = { new AllarenLicenseDataElementModel { ElementId = "Magazyn", Enable = true, Active = true } }
            }
        });

        /// <summary>
        /// Signed with a key made here, which is not the vendor's.
        /// </summary>
        private static string SelfSigned(string xml)
        {
            // Whitespace is kept so the document is not reformatted between signing and
            // verification.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                var signed = new SignedXml(document) { SigningKey = rsa };
                // An empty URI with the enveloped transform signs the whole document except the
                // Signature element. RSAKeyValue embeds this key's public part, so only this key
                // verifies the signature.
                var reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signed.AddReference(reference);
                signed.KeyInfo.AddClause(new RSAKeyValue(rsa));
                signed.ComputeSignature();
                document.DocumentElement.AppendChild(document.ImportNode(signed.GetXml(), true));
            }
            return document.OuterXml;
        }

        [Fact]
        public void Licensing_UnsignedSelfSignedOrTamperedLicenceIsRefused()
        {
            var selfSigned = SelfSigned(LicenseXml());
            // Four candidates: unsigned, self-signed, self-signed with Active flipped after
            // signing, and truncated XML. The truncated one is only checked by IsSignatureValid.
            var candidates = new[] { LicenseXml(), selfSigned, selfSigned.Replace("<Active>true</Active>", "<Active>false</Active>"), "<AllarenLicense><Data>" };

            var logic = new AllarenLicenseManagerLogic();
            var file = Path.GetTempFileName() + ".vlic";
            foreach (var xml in candidates)
            {
                Assert.False(AllarenLicenseHelper.IsSignatureValid(xml));
                if (xml.EndsWith("<Data>"))
                    continue;

                File.WriteAllText(file, xml);
                var licenses = logic.LoadFromFile(file);
                // Validation yields exactly one message, and it contains "podpisu". The status is
                // Invalid, and saving through the logic is refused.
                Assert.Contains("podpisu", Assert.Single(logic.ValidateLicense(licenses)));
                Assert.Equal(AllarenLicenseStatus.Invalid, AllarenLicenseHelper.LicenseStatus(licenses[0]));
                Assert.Throws<InvalidOperationException>(() => logic.SaveToDb(licenses[0]));
            }
            File.Delete(file);

            // A licence stored without the vendor's signature grants nothing.
            AllarenLicenseManager.Save(new AllarenLicenseModel { License = AllarenLicenseHelper.XmlToLicense(selfSigned), LicenseXmlSigned = selfSigned });
            try
            {
                ApplicationInfo.License.LoadFromDatabase();
                Assert.False(ApplicationInfo.License.IsValid);
                Assert.False(ApplicationInfo.License.HasMagazyn());
                Assert.Equal(DateTime.MinValue, ApplicationInfo.License.LicenseUntil);
                Assert.Single(AllarenLicenseManager.AllarenLicenses);
            }
            finally
            {
                // The finally block clears the global setting under context Licenses and the main
                // product id, so later tests do not load this licence.
                SettingsManager.SetValue(new SettingLocation(string.Empty, "Licenses", AllarenLicenseHelper.MainProductId, SettingOwnerType.Global, null), null);
            }

            // Nor does a service code unlock service mode.
            Assert.False(AllarenUserModeManager.ActivateServiceMode(SelfSigned("<ServiceModeCode><ValidUntil>2100-01-01</ValidUntil></ServiceModeCode>")));
            Assert.False(AllarenAppContext.ServiceMode);
        }
    }
}
