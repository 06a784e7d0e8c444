using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Zalledor.Licensing
{
    /// <summary>
    /// Checks that a document (a licence, a service-mode code) was signed by the vendor: an
    /// enveloped XML signature over the whole document, verified with the vendor's RSA public
    /// key. This build holds no vendor key, so nothing verifies: no licence is accepted and no
    /// code unlocks service mode.
    /// </summary>
    internal static class AllarenVendorSignature
    {
        /// <summary>
        /// The vendor's public key as RSAKeyValue XML; none in this build.
        /// </summary>
        private const string VendorPublicKeyXml = null;

        public static bool Verify(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return false;

            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            try
            {
                document.LoadXml(xml);
            }
            catch (XmlException)
            {
                return false;
            }

            return Verify(document);
        }

        public static bool Verify(XmlDocument document)
        {
            var signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            // Exactly one signature, a child of the root, covering the whole document.
            if (signatures.Count != 1 || signatures[0].ParentNode != document.DocumentElement)
                return false;

            var signedXml = new SignedXml(document);
            try
            {
                signedXml.LoadXml((XmlElement)signatures[0]);
            }
            catch (CryptographicException)
            {
                return false;
            }
            if (signedXml.SignedInfo.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]).Uri != string.Empty)
                return false;

            if (VendorPublicKeyXml == null)
                return false;

            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(VendorPublicKeyXml);
                return signedXml.CheckSignature(rsa);
            }
        }
    }
}
