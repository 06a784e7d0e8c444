using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zalledor.Collections
{
    /// <summary>
    /// Named argument values (names are case-insensitive), read back converted to the type asked.
    /// </summary>
    public class AllarenCustomArguments
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            get => _values.TryGetValue(name, out var value) ? value : null;
            set => _values[name] = value;
        }

        /// <summary>
        /// The value converted to T; default(T) when the argument is not given.
        /// </summary>
        public T GetValue<T>(string name)
        {
            var value = this[name];
            if (value == null)
                return default(T);
            if (value is T t)
                return t;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
