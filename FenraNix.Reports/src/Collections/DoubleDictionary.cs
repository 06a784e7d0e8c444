/*
 * Stores values under a pair of keys as an outer dictionary of inner dictionaries, creating each
 * inner dictionary on the first write for its first key.
 */
using System.Collections.Generic;

namespace FenraNix.Collections
{
    /// <summary>
    /// Dictionary keyed by a pair of keys.
    /// </summary>
    internal class DoubleDictionary<TKey1, TKey2, TValue>
    {
        private readonly Dictionary<TKey1, Dictionary<TKey2, TValue>> m_items = new Dictionary<TKey1, Dictionary<TKey2, TValue>>();

        public TValue this[TKey1 key1, TKey2 key2]
        {
            // Throws KeyNotFoundException when either key is missing.
            get => m_items[key1][key2];
            set
            {
                if (!m_items.TryGetValue(key1, out var inner))
                    m_items[key1] = inner = new Dictionary<TKey2, TValue>();
                inner[key2] = value;
            }
        }

        public TValue TryGetValueDefault(TKey1 key1, TKey2 key2)
        {
            // Returns default when either key is missing.
            return m_items.TryGetValue(key1, out var inner) && inner.TryGetValue(key2, out var value) ? value : default;
        }

    }
}
