/*
 * Keeps named values as a dictionary of JSON tokens, stored as a single setting through
 * SettingsManager. The dictionary is read lazily: the indexer, TryGetValueDefault and Save call
 * Load first when nothing is loaded. Save writes the whole dictionary back to Location.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Zalledor.Settings
{
    /// <summary>
    /// Named values stored together as one JSON object at a setting location; read on first use
    /// and written by Save (at once with AutoSave).
    /// </summary>
    public class DbSettingsContext : ELMEVEX.Settings.SettingsContext
    {
        /// <summary>
        /// Null until the first Load, so null means the store has not been read yet.
        /// </summary>
        private Dictionary<string, JToken> m_data;

        public SettingLocation Location { get; }
        public bool AutoSave { get; }

        public DbSettingsContext(SettingLocation location)
            : this(location, false)
        {
        }
        internal DbSettingsContext(SettingLocation location, bool autoSave)
        {
            Location = location;
            AutoSave = autoSave;
        }

        /// <summary>
        /// The value, null when none; setting null removes it.
        /// </summary>
        public override object this[string settingName]
        {
            get
            {
                var token = GetToken(settingName);
                // Simple values come back as their plain .NET value, while arrays and objects come
                // back as the JToken itself.
                return token is JValue value ? value.Value : token;
            }
            set
            {
                if (m_data == null)
                    Load();

                if (value == null)
                    m_data.Remove(settingName);
                else
                    m_data[settingName] = JToken.FromObject(value);

                // With AutoSave on, each assignment writes the whole dictionary, not just this
                // name.
                if (AutoSave)
                    Save();
            }
        }

        public override T TryGetValueDefault<T>(string settingName, T defaultValue = default(T))
        {
            var token = GetToken(settingName);
            if (token == null || token.Type == JTokenType.Null)
                return defaultValue;

            try
            {
                // A token that cannot convert to T, such as text read as an int, ends in the catch
                // and gives defaultValue.
                return token.ToObject<T>();
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Calling Load again replaces the dictionary and drops values set but not saved. When
        /// nothing is stored, it starts empty.
        /// </summary>
        public void Load() => m_data = SettingsManager.GetValue<Dictionary<string, JToken>>(Location) ?? new Dictionary<string, JToken>();

        public override void Save()
        {
            if (m_data == null)
                Load();
            SettingsManager.SetValue(Location, m_data);
        }

        private JToken GetToken(string settingName)
        {
            if (m_data == null)
                Load();
            return m_data.TryGetValue(settingName, out var token) ? token : null;
        }
    }
}
