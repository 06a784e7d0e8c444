/*
 * Holds one report dictionary item: a required key, an optional icon name and a localized display
 * name, all fixed at construction, which rejects a null key or an empty display name.
 */
using System;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    [Serializable]
    public class ReportDictionaryEntry
    {
        public string Key { get; }
        public string IconName { get; }
        /// <summary>
        /// Converted through ToString on every read rather than cached as text.
        /// </summary>
        public string DisplayName => _displayName.ToString();

        public ReportDictionaryEntry(string key, string iconName, LocalizedString displayName)
        {
            Guard.ArgumentNotNull(key, nameof(key));
            // Every entry must have a display name; the icon name may be null.
            if (displayName.IsEmpty)
                throw new ArgumentException("Display name is required", "DisplayName");

            Key = key;
            _displayName = displayName;
            IconName = iconName;
        }

        #region Fields
        #region Serializable members

        private readonly LocalizedString _displayName;
        #endregion
        #endregion
    }
}
