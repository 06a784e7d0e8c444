using System;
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
        /// <summary>
        /// The root and all its descendants, depth first.
        /// </summary>
        public static IEnumerable<T> Recursive<T>(T root, Func<T, IEnumerable<T>> itemsSelector) where T : class => FenraNix.Utils.CollectionHelper.Recursive(root, itemsSelector);
    }
}
