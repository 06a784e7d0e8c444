using System.Collections.Generic;
using System.Linq;

namespace Zalledor.Collections
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when the sequence (a text too) is null or has no element.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
    }
}
