/*
 * Formats a byte count as short text in KB, MB or GB, using 1024-based steps.
 */
using System;

namespace VPhone.Framework.IO
{
    public class SizeHelper
    {
        public static string GetSizeAsString(long value)
        {
            return GetSizeAsString(value, null);
        }
        public static string GetSizeAsString(long value, int? decimalPlaces)
        {
            string unit = null;
            double divided = value;

            if (value >= 1073741824)
            {
                unit = "GB";
                divided = divided / 1073741824.0;
            }
            else if (value >= 1048576)
            {
                unit = "MB";
                divided = divided / 1048576.0;
            }
            else
            {
                // Anything below 1 MiB, including zero or a few bytes, is shown in KB: 512 gives
                // "0.5 KB".
                unit = "KB";
                divided = (divided / 1024.0);
            }

            // A null or negative decimalPlaces falls back to at most two decimals; 1572864 with 3
            // gives "1.500 MB".
            if (decimalPlaces >= 0)
                return String.Format("{0:0." + new string('0', decimalPlaces.Value) + "} {1}", divided, unit);
            else
                return String.Format("{0:0.##} {1}", divided, unit);
        }
    }
}
