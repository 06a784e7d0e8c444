/*
 * Holds a named lookup of entries keyed by string and builds it through a private nested builder
 * returned by CreateBuilder. The builder writes straight into one hidden instance, and Create
 * returns that instance and then drops its own reference. Reads go through GetEntry, which turns
 * any key object into the string form used when the entries were added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    [Serializable]
    public class ReportDictionary : IReportDictionary
    {
        #region Properties

        public string Name { get; private set; }
        public string DisplayName => _displayName.ToString();
        public string Description => _description.ToString();

        #endregion

        #region Fields

        private LocalizedString _displayName;
        private LocalizedString _description;

        /// <summary>
        /// Keyed by each entry's Key string, so two entries with the same key cannot coexist.
        /// </summary>
        private readonly Dictionary<string, ReportDictionaryEntry> m_entries = new Dictionary<string, ReportDictionaryEntry>();
        #endregion

        /// <summary>
        /// Private so that instances come only from the nested builder.
        /// </summary>
        private ReportDictionary() { }

        /// <summary>
        /// Returns null instead of throwing, both for a null key and for a key with no entry.
        /// </summary>
        public ReportDictionaryEntry GetEntry(object key)
        {
            if (key == null)
                return null;

            // Booleans map to "1" and "0", so GetEntry(true) finds an entry added under "1". Every
            // other key type goes through DataHelper.ToString.
            var key2 = key is bool ? (bool) key ? "1" : "0" : DataHelper.ToString(key);

            return !m_entries.TryGetValue(key2, out var entry) ? null : entry;
        }
        /// <summary>
        /// Yields the entries in the Dictionary's own order, which is not promised to be the order
        /// they were added.
        /// </summary>
        public IEnumerator<ReportDictionaryEntry> GetEnumerator()
        {
            return m_entries.Values.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region Static members

        public static IReportDictionaryBuilder CreateBuilder()
        {
            return new Builder();
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Single-use builder that mutates the instance it will hand out, so every setter takes
        /// effect at once rather than at Create.
        /// </summary>
        private class Builder : IReportDictionaryBuilder
        {
            private ReportDictionary m_instance = new ReportDictionary();

            public string Name
            {
                get => m_instance.Name;
                set
                {
                    Guard.ArgumentNotNull(value, nameof(value));

                    m_instance.Name = value;
                }
            }
            public LocalizedString DisplayName
            {
                get => m_instance._displayName;
                set
                {
                    // An empty display name is refused here, but leaving it unset is allowed
                    // because Create derives one from Name.
                    if (value.IsEmpty)
                        throw new ArgumentException();

                    m_instance._displayName = value;
                }
            }
            public LocalizedString Description
            {
                get => m_instance._description;
                set => m_instance._description = value;
            }

            public void AddEntry(ReportDictionaryEntry entry)
            {
                Guard.ArgumentNotNull(entry, nameof(entry));
                // Dictionary.Add throws ArgumentException when an entry with the same key was
                // already added.
                m_instance.m_entries.Add(entry.Key, entry);
            }
            public void AddEntry(string key, string iconName, LocalizedString displayName)
            {
                Guard.ArgumentNotNull(key, nameof(key));

                m_instance.m_entries.Add(key, new ReportDictionaryEntry(key, iconName, displayName));
            }
            /// <summary>
            /// Only Name is checked, so a dictionary with no entries passes.
            /// </summary>
            public void Validate()
            {
                if (String.IsNullOrEmpty(Name))
                    throw new Exception("Name is required.");
            }
            public IReportDictionary Create(bool validate)
            {
                if (validate)
                    this.Validate();

                try
                {
                    // Goes through the DisplayName setter, so a derived name that is empty would
                    // throw here.
                    if (DisplayName.IsEmpty)
                        DisplayName = Name.ToDisplayName();

                    return m_instance;
                }
                finally
                {
                    // Runs whether the body returns or throws, so the builder cannot change the
                    // dictionary after it has been handed out.
                    m_instance = null;
                }
            }
        }

        #endregion
    }
}
