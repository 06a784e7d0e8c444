/*
 * Adds a dictionary lookup that returns the stored value for a key, or the given default (the
 * type's default if none is given) when the key is absent.
 */
using System.Collections.Generic;

namespace FenraNix.Utils
{
    internal static class CollectionHelper
    {
        public static TValue TryGetValueDefault<TKey, TValue>(this IDictionary<TKey, TValue> collection, TKey key, TValue defaultValue = default)
        {
            return collection.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }
}
