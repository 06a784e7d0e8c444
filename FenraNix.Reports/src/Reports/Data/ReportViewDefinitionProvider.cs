/*
 * Keeps registered view definitions in a list and finds them by name with a linear scan, returning
 * the first match or null. Registering the same instance twice returns false, while a different
 * definition with a name already taken throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportViewDefinitionProvider : IReportViewDefinitionProvider
    {
        private readonly List<ReportViewDefinition> m_lists = new List<ReportViewDefinition>();

        public int Count => m_lists.Count;
        /// <summary>
        /// The string comparison is ordinal and case-sensitive, so "Orders" and "orders" are
        /// distinct names.
        /// </summary>
        public ReportViewDefinition this[string listName] => m_lists.FirstOrDefault(item => item.Name == listName);

        public bool RegisterList(ReportViewDefinition list)
        {
            Guard.ArgumentNotNull(list, nameof(list));

            // The instance check uses List.Contains, which relies on the definition's Equals.
            if (!m_lists.Contains(list))
            {
                CheckIsPossibleToRegisterList(list);
                m_lists.Add(list);
                return true;
            }
            return false;
        }

        private void CheckIsPossibleToRegisterList(ReportViewDefinition list)
        {
            // Reached only for definitions not yet in the list, so this acts as a name clash test.
            // For example, a second definition named Orders throws ArgumentException.
            if (!m_lists.Contains(list) && this[list.Name] != null)
                throw new ArgumentException("List with name \"" + list.Name + "\" is already registered.", nameof(list));
        }

        public IEnumerator<ReportViewDefinition> GetEnumerator()
        {
            return m_lists.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
