/*
 * Turns an identifier-style string into display text by inserting spaces where words and numbers
 * start; null or whitespace input gives null.
 */
using System.Text;

namespace FenraNix.Utils
{
    internal static class StringUtils
    {
        public static string ToDisplayName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            var result = new StringBuilder(value.Length + 4);

            // Starting as true keeps a leading capital from getting a space in front of it.
            var lastUpper = true;
            for (var i = 0; i < value.Length; i++)
            {
                var upper = char.IsUpper(value[i]);

                // A space goes before an uppercase letter that follows a non-uppercase one, and
                // before the first digit of a run, e.g. "lineWidth2" becomes "line Width 2" while
                // "HTMLFile" stays as it is.
                if (upper && !lastUpper)
                    result.Append(' ');
                else if (i > 0 && char.IsDigit(value[i]) && !char.IsDigit(value[i - 1]))
                    result.Append(' ');

                result.Append(value[i]);

                lastUpper = upper;
            }
            return result.ToString();
        }
    }
}
