/*
 * Accumulates the query filter. IncludeVisitor walks each added Filter. For every operand that
 * wraps a ReportViewColumnFilter, the visitor checks and includes the column's directory, records
 * the column filter, and writes the resolved primitive name into the operand. The filter is then
 * joined to the existing one with AND. Clear drops the combined filter but keeps
 * UsedPropertiesFilters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenraNix.Reports.Expressions;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ListReportDataContextFilterSection
    {
        private readonly ListReportDataContext m_owner;
        private Filter m_filter;
        private readonly List<ReportViewColumnFilter> m_usedPropertiesFilters = new List<ReportViewColumnFilter>();
        /// <summary>
        /// Read-only view over m_usedPropertiesFilters, created once, so callers see later
        /// additions but cannot change the list.
        /// </summary>
        private readonly ReadOnlyCollection<ReportViewColumnFilter> _usedPropertiesFilters;


        public IList<ReportViewColumnFilter> UsedPropertiesFilters => _usedPropertiesFilters;

        internal ListReportDataContextFilterSection(ListReportDataContext owner)
        {
            Guard.ArgumentNotNull(owner, nameof(owner));
            this.m_owner = owner;

            _usedPropertiesFilters = new ReadOnlyCollection<ReportViewColumnFilter>(m_usedPropertiesFilters);
        }

        public Filter GetFilter()
        {
            return m_filter;
        }
        public void Add(Filter filter)
        {
            if (filter != null)
            {
                filter.Accept(new IncludeVisitor(this));
                // Successive Add calls combine with AND, so each further filter narrows the
                // earlier ones.
                m_filter = Filter.And(m_filter, filter);
            }
        }
        private string Add(ReportViewColumnFilter filter)
        {
            m_owner.CheckProperty(filter.PropertyLocation);
            m_usedPropertiesFilters.Add(filter);
            return m_owner.IncludePropertyPrimitive(filter.PropertyLocation, filter.PropertyPrimitive.Primitive);
        }
        internal void Clear()
        {
            m_filter = null;
        }

        private class IncludeVisitor : FilterCheckVisitor
        {
            private readonly ListReportDataContextFilterSection m_owner;
            public IncludeVisitor(ListReportDataContextFilterSection owner)
            {
                Guard.ArgumentNotNull(owner, nameof(owner));
                this.m_owner = owner;
            }
            public override object Visit(FilterOperand value)
            {
                if (value.Value is ReportViewColumnFilter p)
                    value.ValueInternal = m_owner.Add(p);
                return null;
            }
        }
    }
}
