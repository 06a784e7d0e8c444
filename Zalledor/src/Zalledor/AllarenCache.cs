using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Zalledor
{
    /// <summary>
    /// Values computed once and kept for a while, keyed by owner type and name.
    /// </summary>
    public static class AllarenCache
    {
        private static readonly ConcurrentDictionary<(Type, string), (DateTime expires, object value)> s_values = new ConcurrentDictionary<(Type, string), (DateTime, object)>();

        /// <summary>
        /// The cached value, or a new one from the factory once the old one is older than
        /// lifetime.
        /// </summary>
        public static T GetValue<T>(Type owner, string name, TimeSpan lifetime, Func<T> factory)
        {
            var key = (owner, name);
            var now = DateTime.UtcNow;
            if (s_values.TryGetValue(key, out var entry) && entry.expires > now)
                return (T)entry.value;

            var value = factory();
            s_values[key] = (now + lifetime, value);
            return value;
        }

        /// <summary>
        /// What is held now: owner type, name, expiry (UTC) and value of each entry.
        /// </summary>
        public static IReadOnlyList<(Type owner, string name, DateTime expires, object value)> Entries =>
            s_values.Select(x => (x.Key.Item1, x.Key.Item2, x.Value.expires, x.Value.value)).ToList();

        /// <summary>
        /// Drops every entry, so each value is computed anew on its next read.
        /// </summary>
        public static void Clear() => s_values.Clear();
    }
}
