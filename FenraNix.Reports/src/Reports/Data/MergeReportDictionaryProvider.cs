/*
 * Combines several dictionary providers into one. A lookup by name asks each provider in the order
 * passed and returns the first non-null answer. Count and enumeration span every provider, so a
 * name held by two providers is counted and enumerated twice but looked up only from the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.Reports.Data
{
    public class MergeReportDictionaryProvider : IReportDictionaryProvider
    {
        private readonly IEnumerable<IReportDictionaryProvider> m_providers;

        /// <summary>
        /// Recomputed on every read by summing each provider's count.
        /// </summary>
        public int Count => m_providers.Sum(x => x.Count);
        public IReportDictionary this[string listName]
        {
            get
            {
                foreach (var provider in m_providers)
                {
                    var list = provider[listName];
                    if (list != null)
                        return list;
                }

                // Null when no provider knows the name.
                return null;
            }
        }

        public MergeReportDictionaryProvider(params IReportDictionaryProvider[] providers)
        {
            m_providers = providers;
        }

        public IEnumerator<IReportDictionary> GetEnumerator()
        {
            // Yields lazily, in provider order and then in each provider's own order.
            foreach (var viewProvider in m_providers)
            foreach (var view in viewProvider)
                yield return view;
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
