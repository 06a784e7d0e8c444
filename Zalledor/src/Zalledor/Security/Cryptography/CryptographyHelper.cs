using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zalledor.Security.Cryptography
{
    /// <summary>
    /// Hashes, and the Encrypt/Decrypt pair the app uses to pass passwords on a command line to
    /// the programs it starts (vphone): what Encrypt gives, Decrypt turns back. The key is derived
    /// from the local Windows user (DPAPI, current user), so the text opens only for the same user
    /// on the same machine.
    /// </summary>
    public static class CryptographyHelper
    {
        private static readonly byte[] s_entropy = Encoding.UTF8.GetBytes("Zalledor.Security.Cryptography.CryptographyHelper");

        /// <summary>
        /// The MD5 of the UTF-8 text as lower-case hex.
        /// </summary>
        public static string ToMD5(string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// URL-safe Base64 of the protected UTF-8 text; null stays null.
        /// </summary>
        public static string Encrypt(string text)
        {
            if (text == null)
                return null;

            var data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), s_entropy, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string Decrypt(string text)
        {
            if (text == null)
                return null;

            var base64 = text.Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            var data = ProtectedData.Unprotect(Convert.FromBase64String(base64), s_entropy, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
    }
}
