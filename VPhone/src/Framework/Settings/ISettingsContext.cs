using System.Collections.Generic;

namespace VPhone.Framework.Settings
{
    /// <summary>
    /// A named store of settings, loaded and saved as a whole.
    /// </summary>
    public interface ISettingsContext
    {
        bool Loaded { get; }
        bool NeedSave { get; }
        IEnumerable<KeyValuePair<string, object>> Values { get; }
        object this[string settingName] { get; set; }

        void Load();
        void Save();
    }
}
