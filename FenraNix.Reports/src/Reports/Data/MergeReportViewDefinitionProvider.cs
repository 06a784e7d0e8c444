/*
 * Combines several view definition providers into one. A lookup by name asks each provider in the
 * order passed and returns the first non-null definition, so earlier providers shadow later ones
 * with the same name. Count and enumeration cover every provider's definitions, shadowed ones
 * included.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.Reports.Data
{
    public class MergeReportViewDefinitionProvider : IReportViewDefinitionProvider
    {
        private readonly IEnumerable<IReportViewDefinitionProvider> m_viewDefinitionProviders;

        /// <summary>
        /// Summed on each read, so a provider that changes later is reflected.
        /// </summary>
        public int Count => m_viewDefinitionProviders.Sum(x => x.Count);
        public ReportViewDefinition this[string listName]
        {
            get
            {
                foreach (var provider in m_viewDefinitionProviders)
                {
                    var list = provider[listName];
                    if (list != null)
                        return list;
                }

                // Null when no provider has a definition of that name.
                return null;
            }
        }

        public MergeReportViewDefinitionProvider(params IReportViewDefinitionProvider[] viewDefinitionProviders)
        {
            m_viewDefinitionProviders = viewDefinitionProviders;
        }

        public IEnumerator<ReportViewDefinition> GetEnumerator()
        {
            // Lazily yields all definitions, provider by provider.
            foreach (var viewProvider in m_viewDefinitionProviders)
            foreach (var view in viewProvider)
                yield return view;
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
