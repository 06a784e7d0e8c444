using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Zalledor.Settings;

namespace Zalledor.Data.Configuration
{
    /// <summary>
    /// The configuration an export read from the database or an import read from a file: the
    /// shared settings, each one chosen or not for writing.
    /// </summary>
    public class ConfigurationContext
    {
        public IReadOnlyList<ConfigurationItem> Items { get; }

        public ConfigurationContext(IReadOnlyList<ConfigurationItem> items)
        {
            Items = items;
        }
    }

    /// <summary>
    /// One setting of the configuration: where it is stored and its JSON value.
    /// </summary>
    public class ConfigurationItem
    {
        public SettingLocation Location { get; }
        public bool Compressed { get; }
        public JToken Value { get; }
        public bool Selected { get; set; } = true;

        public ConfigurationItem(SettingLocation location, bool compressed, JToken value)
        {
            Location = location;
            Compressed = compressed;
            Value = value;
        }
    }
}
