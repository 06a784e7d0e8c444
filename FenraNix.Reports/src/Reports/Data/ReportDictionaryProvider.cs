/*
 * Keeps a registry of report dictionaries indexed by their Name. Registering a second dictionary
 * with the same name replaces the first, and the indexer returns null for a blank or unknown name
 * instead of throwing.
 */
using System.Collections;
using System.Collections.Generic;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportDictionaryProvider : IReportDictionaryProvider
    {
        #region Properties

        public int Count => m_dictionaries.Count;
        public IReportDictionary this[string name]
        {
            get
            {
                // Blank names are answered before the lookup, so whitespace-only names never reach
                // the Dictionary.
                if (string.IsNullOrWhiteSpace(name))
                    return null;

                return m_dictionaries.TryGetValue(name, out var dictionary) ? dictionary : null;
            }
        }

        #endregion

        #region Methods

        public void RegisterDictionary(IReportDictionary dictionary)
        {
            Guard.ArgumentNotNull(dictionary, nameof(dictionary));

            // Indexer assignment rather than Add, so a repeated name overwrites the earlier
            // registration without error.
            m_dictionaries[dictionary.Name] = dictionary;
        }
        public IEnumerator<IReportDictionary> GetEnumerator()
        {
            return m_dictionaries.Values.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        private readonly Dictionary<string, IReportDictionary> m_dictionaries = new Dictionary<string, IReportDictionary>();
    }
}
