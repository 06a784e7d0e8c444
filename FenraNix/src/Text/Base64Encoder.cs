using System;

namespace FenraNix.Text
{
    /// <summary>
    /// The alphabet of a Base64 text.
    /// </summary>
    public enum Base64CharacterSet
    {
        /// <summary>
        /// RFC 4648 alphabet: A-Z, a-z, 0-9, '+', '/' with '=' padding.
        /// </summary>
        Standard
    }

    /// <summary>
    /// Base64 text of binary data (file contents kept or sent as text).
    /// </summary>
    public static class Base64Encoder
    {
        public static byte[] Decode(string text, Base64CharacterSet characterSet)
        {
            switch (characterSet)
            {
                case Base64CharacterSet.Standard: return Convert.FromBase64String(text);
                default: throw new ArgumentOutOfRangeException(nameof(characterSet));
            }
        }
    }
}
