using System.Collections.Concurrent;
using Zalledor.Settings;

namespace Zalledor.Data.Settings
{
    /// <summary>
    /// A model stored as one setting (context "Models"), read once per owner and kept; a new
    /// model (its defaults) while none is stored.
    /// </summary>
    public class SettingModelCache<T> where T : class, new()
    {
        private readonly SettingLocation m_location;
        private readonly ConcurrentDictionary<string, T> m_models = new ConcurrentDictionary<string, T>();

        public SettingModelCache(string name, SettingOwnerType ownerType)
        {
            m_location = new SettingLocation(string.Empty, "Models", name, ownerType, null);
        }

        public T Model
        {
            get => m_models.GetOrAdd(m_location.ResolveOwnerId(), _ => SettingsManager.GetValue<T>(m_location) ?? new T());
            set
            {
                SettingsManager.SetValue(m_location, value);
                m_models[m_location.ResolveOwnerId()] = value;
            }
        }
    }
}
