using System.Collections.Generic;

namespace FenraNix.UI.ComponentModel
{
    /// <summary>
    /// One read of a data source: column descriptors keep their per-read state in it by key.
    /// </summary>
    public class DataSourceContext
    {
        private readonly Dictionary<object, object> _values = new Dictionary<object, object>();

        public object DataSource { get; }

        /// <summary>
        /// Null for a key never set.
        /// </summary>
        public object this[object key]
        {
            get => _values.TryGetValue(key, out var value) ? value : null;
            set => _values[key] = value;
        }

        public DataSourceContext(object dataSource)
        {
            DataSource = dataSource;
        }
    }
}
