/*
 * Extension methods that add many items to a collection, remove dictionary entries by key, and
 * keep one item per key; each hands its arguments unchanged to Zalledor.CollectionHelper.
 */
using System;
using System.Collections.Generic;

namespace VPhone.Framework.Collections
{
    /// <summary>
    /// Collection helpers: those of the Zalledor core.
    /// </summary>
    public static class CollectionHelper
    {
        /// <summary>
        /// As extensions on the interfaces, these apply to any list, set or dictionary the caller
        /// holds.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items) => Zalledor.CollectionHelper.AddRange(collection, items);

        public static void RemoveRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TKey> keys) => Zalledor.CollectionHelper.RemoveRange(dictionary, keys);

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) => Zalledor.CollectionHelper.DistinctBy(source, keySelector);
    }
}
