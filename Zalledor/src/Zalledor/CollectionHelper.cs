using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zalledor
{
    /// <summary>
    /// Collection helpers of the Zalledor code (extension methods on the BCL collections).
    /// </summary>
    public static class CollectionHelper
    {
        public static TValue TryGetValueDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            return key != null && dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>
        /// Removes the entries of the keys.
        /// </summary>
        public static void RemoveRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TKey> keys)
        {
            foreach (var key in keys)
                dictionary.Remove(key);
        }

        /// <summary>
        /// The first item of each key, in source order.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            return source.Where(x => keys.Add(keySelector(x)));
        }

        public static IEnumerable<T> Combine<T>(params IEnumerable<T>[] collections) => FenraNix.Utils.CollectionHelper.Combine(collections);

        /// <summary>
        /// False for a null collection.
        /// </summary>
        public static bool AnyNullSafe<T>(this IEnumerable<T> source) => source != null && source.Any();

        /// <summary>
        /// A live view of the list as another item type; writes go back to the list.
        /// </summary>
        public static IList<TResult> ToCastList<TSource, TResult>(this IList<TSource> source) where TSource : class where TResult : class => FenraNix.Utils.CollectionHelper.ToCastListFormCollection<TSource, TResult>((IList)source);
    }
}
