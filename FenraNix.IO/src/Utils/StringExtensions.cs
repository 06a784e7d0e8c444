/*
 * Formats with string.Format but returns the raw pattern when formatting throws, for example "{0}"
 * with no arguments.
 */
using System.Runtime.CompilerServices;

namespace FenraNix.Utils
{
    internal static class StringExtensions
    {
        public static string ErrorSafeFormat(this string format, params object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch
            {
                return format;
            }
        }
    }
}
