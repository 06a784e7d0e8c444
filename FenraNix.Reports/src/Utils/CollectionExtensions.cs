using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.Utils
{
    /// <summary>
    /// Collection helpers of this assembly beside the base library's CollectionHelper.
    /// </summary>
    internal static class CollectionExtensions
    {
        public static TValue TryGetValueDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>
        /// The sequence followed by the given items.
        /// </summary>
        public static IEnumerable<T> Combine<T>(this IEnumerable<T> source, params T[] items)
        {
            return source.Concat(items);
        }

        /// <summary>
        /// Selects a value from the root and from each item reached through the recursive selector.
        /// </summary>
        public static IEnumerable<TItem> Recursive<TSource, TItem>(this TSource root, Func<TSource, TSource> recursiveSelector, Func<TSource, TItem> itemSelector) where TSource : class
        {
            for (var item = root; item != null; item = recursiveSelector(item))
                yield return itemSelector(item);
        }
    }
}
