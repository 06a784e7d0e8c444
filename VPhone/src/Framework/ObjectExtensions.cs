using System;
using System.Collections.Generic;
using System.Text;

namespace VPhone.Framework
{
    /// <summary>
    /// Text helpers: those of the Zalledor core and FenraNix.
    /// </summary>
    public static class ObjectExtensions
    {
        public static StringBuilder AppendMany<T>(this StringBuilder builder, string separator, IEnumerable<T> items, Func<T, string> selector) => FenraNix.Utils.StringBuilderExtensions.AppendMany(builder, separator, items, selector);

        /// <summary>
        /// The time alone for today ("14:05"), with the date otherwise ("03.02 14:05", with the
        /// year when it is not this year's).
        /// </summary>
        public static string GetMinimalTimeString(this DateTime value)
        {
            var now = DateTime.Now;
            if (value.Date == now.Date)
                return value.ToString("HH:mm");
            if (value.Year == now.Year)
                return value.ToString("dd.MM HH:mm");
            return value.ToString("dd.MM.yyyy HH:mm");
        }
    }
}
