using System;
using System.Globalization;
using System.Linq;

namespace Zalledor.Searching
{
    public static class FilterBuildHelper
    {
        /// <summary>
        /// A text matches when it contains every word of the query.
        /// </summary>
        public static Func<string, bool> CreateFilter(string query, bool ignoreCase)
        {
            var words = (query ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var options = ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None;
            return text => text != null && words.All(x => CultureInfo.CurrentCulture.CompareInfo.IndexOf(text, x, options) >= 0);
        }
    }
}
