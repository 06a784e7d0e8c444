/*
 * Produces the request content of the session-init and invoice-send calls and keeps no state
 * beyond the fixed XML namespaces. Create_EncryptedToken turns the base64 public key into RSA
 * parameters through ReadPublicKey, which walks the DER bytes with ReadHeader and ReadInteger.
 * Those two share one position index passed by ref. CreateInitTokenBodyRequest places its
 * encryptedToken argument in the Token element. CreateInvoiceSendBodyRequest fills the JSON body
 * object that InvoiceSendApi.RequestAsync takes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using MimeTia.InovoiceSend;

namespace Allaren.KSeF.Commons
{
    /// <summary>
    /// Builds the request bodies of the session and invoice calls.
    /// </summary>
    internal static class KSeFHelpers
    {
        private static readonly XNamespace NsOnlineTypes = "http://ksef.mf.gov.pl/schema/gtw/svc/online/types/2021/10/01/0001";
        private static readonly XNamespace NsTypes = "http://ksef.mf.gov.pl/schema/gtw/svc/types/2021/10/01/0001";
        private static readonly XNamespace NsAuthRequest = "http://ksef.mf.gov.pl/schema/gtw/svc/online/auth/request/2021/10/01/0001";
        private static readonly XNamespace NsXsi = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>
        /// Encrypts "token|challenge time in Unix milliseconds" with the environment's RSA public
        /// key (base64 SubjectPublicKeyInfo, PKCS#1 v1.5 padding) and returns it as base64.
        /// </summary>
        internal static string Create_EncryptedToken(string token, string publicKey, DateTimeOffset challengeTimestamp)
        {
            // Example: token "T" and a challenge time of 1000 Unix milliseconds give the bytes of
            // "T|1000". The offset of challengeTimestamp does not matter, since the Unix
            // milliseconds count is the same in any offset.
            byte[] data = Encoding.UTF8.GetBytes(token + "|" + challengeTimestamp.ToUnixTimeMilliseconds());
            using (var rsa = new RSACryptoServiceProvider())
            {
                // Bad base64 throws FormatException from Convert. Bytes that do not have the
                // expected DER structure throw CryptographicException from ReadHeader, or
                // IndexOutOfRangeException when they end early.
                rsa.ImportParameters(ReadPublicKey(Convert.FromBase64String(publicKey)));
                // The output has the modulus's length: a 2048-bit key gives 256 bytes, or 344
                // base64 characters. PKCS#1 v1.5 takes at most the modulus length minus 11 bytes
                // of data, so a longer token makes Encrypt throw.
                return Convert.ToBase64String(rsa.Encrypt(data, false));
            }
        }

        /// <summary>
        /// InitSessionTokenRequest XML for a company context (NIP) and the FA (2) invoice form.
        /// </summary>
        internal static Stream CreateInitTokenBodyRequest(string encryptedToken, string challenge, string nip)
        {
            // The xsi:type value "ns2:SubjectIdentifierByCompanyType" is plain text. Its prefix
            // resolves only because the root declares ns2 for NsTypes, so removing or renaming
            // that declaration leaves the type name unbound.
            var document = new XDocument(
                new XElement(NsAuthRequest + "InitSessionTokenRequest",
                    new XAttribute(XNamespace.Xmlns + "ns2", NsTypes),
                    new XAttribute(XNamespace.Xmlns + "ns3", NsAuthRequest),
                    new XAttribute(XNamespace.Xmlns + "xsi", NsXsi),
                    new XElement(NsAuthRequest + "Context",
                        new XElement(NsOnlineTypes + "Challenge", challenge),
                        new XElement(NsOnlineTypes + "Identifier",
                            new XAttribute(NsXsi + "type", "ns2:SubjectIdentifierByCompanyType"),
                            new XElement(NsTypes + "Identifier", nip)),
                        new XElement(NsOnlineTypes + "DocumentType",
                            new XElement(NsTypes + "Service", "KSeF"),
                            new XElement(NsTypes + "FormCode",
                                new XElement(NsTypes + "SystemCode", "FA (2)"),
                                new XElement(NsTypes + "SchemaVersion", "1-0E"),
                                new XElement(NsTypes + "TargetNamespace", "http://crd.gov.pl/wzor/2023/06/29/12648/"),
                                new XElement(NsTypes + "Value", "FA"))),
                        new XElement(NsOnlineTypes + "Token", encryptedToken))));

            // The stream is returned open and rewound, and the caller owns and disposes it.
            // Without Position = 0, a reader such as StreamContent would start at the end and send
            // nothing.
            var stream = new MemoryStream();
            document.Save(stream);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Invoice send body: SHA-256 of the XML (base64), its size and the XML itself in base64.
        /// </summary>
        internal static InvoiceSendRequestJsonBody CreateInvoiceSendBodyRequest(byte[] xmlBytes)
        {
            var body = new InvoiceSendRequestJsonBody();
            using (var sha = SHA256.Create())
            {
                // The hash and the payload come from the same xmlBytes, so the hash describes
                // exactly the bytes sent in invoiceBody.
                body.invoiceHash.hashSHA.value = Convert.ToBase64String(sha.ComputeHash(xmlBytes));
            }
            body.invoiceHash.hashSHA.algorithm = "SHA-256";
            body.invoiceHash.hashSHA.encoding = "Base64";
            // fileSize counts the raw XML bytes, not the base64 text: 3000 bytes give fileSize
            // 3000 and a 4000-character invoiceBody.
            body.invoiceHash.fileSize = xmlBytes.Length;
            body.invoicePayload.type = "plain";
            body.invoicePayload.invoiceBody = Convert.ToBase64String(xmlBytes);
            return body;
        }

        // SubjectPublicKeyInfo: SEQUENCE { SEQUENCE { algorithm }, BIT STRING { SEQUENCE { modulus, exponent } } }
        private static RSAParameters ReadPublicKey(byte[] der)
        {
            // Each ReadHeader call moves pos past one tag and length. The outer SEQUENCE's length
            // is not needed, and the algorithm SEQUENCE is skipped whole by adding its length.
            int pos = 0;
            ReadHeader(der, ref pos, 0x30);
            int algorithmLength = ReadHeader(der, ref pos, 0x30);
            pos += algorithmLength;
            ReadHeader(der, ref pos, 0x03);
            pos++; // unused-bits byte of the BIT STRING
            ReadHeader(der, ref pos, 0x30);
            byte[] modulus = ReadInteger(der, ref pos);
            byte[] exponent = ReadInteger(der, ref pos);
            return new RSAParameters { Modulus = modulus, Exponent = exponent };
        }

        /// <summary>
        /// Checks the tag, returns the content length and leaves pos at the first content byte. A
        /// length byte below 0x80 is the length itself. Above 0x80, the low seven bits count the
        /// big-endian length bytes that follow: 0x82 0x01 0x0A gives 0x010A = 266.
        /// </summary>
        private static int ReadHeader(byte[] der, ref int pos, byte tag)
        {
            if (der[pos++] != tag)
                throw new CryptographicException("Invalid public key");
            int length = der[pos++];
            if (length > 0x80)
            {
                int count = length & 0x7F;
                length = 0;
                while (count-- > 0)
                    length = (length << 8) | der[pos++];
            }
            return length;
        }

        /// <summary>
        /// pos moves past the whole INTEGER before trimming, so the next read stays aligned.
        /// Leading zero bytes, which DER adds to keep a value positive, are dropped for
        /// RSAParameters, and at least one byte remains. A 257-byte modulus starting with 0x00
        /// becomes 256 bytes, while exponent 01 00 01 is kept as is.
        /// </summary>
        private static byte[] ReadInteger(byte[] der, ref int pos)
        {
            int length = ReadHeader(der, ref pos, 0x02);
            int start = pos;
            pos += length;
            while (length > 1 && der[start] == 0)
            {
                start++;
                length--;
            }
            byte[] value = new byte[length];
            Array.Copy(der, start, value, 0, length);
            return value;
        }
    }
}
