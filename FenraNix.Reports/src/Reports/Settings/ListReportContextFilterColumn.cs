/*
 * Column entry that names one of its column's filters. The filter is resolved lazily by name from
 * ColumnLocation.Filters, and misses are cached. When the filter resolves, the display name comes
 * from the filter's display text.
 */
using System.Linq;
using System.Runtime.Serialization;
using FenraNix.UI.Annotations;
using FenraNix.Reports.Data;

namespace FenraNix.Reports.Settings
{
    public class ListReportContextFilterColumn : ListReportContextColumn
    {
        #region Fields

        private ReportViewColumnFilter m_filter;
        private string m_filterName;
        private bool m_filterNotFound;

        #endregion
        #region Properties

        [IgnoreDataMember]
        [UIBrowsable(false)]
        public ReportViewColumnFilter Filter
        {
            get
            {
                // If the column location is still unresolved, the not-found flag stays false, so a
                // later read retries.
                if (m_filter == null && !m_filterNotFound && !string.IsNullOrEmpty(m_filterName))
                {
                    var location = this.ColumnLocation;
                    if (location != null)
                    {
                        // The first filter whose name is exactly equal (case-sensitive) is chosen.
                        m_filter = location.Filters.FirstOrDefault(x => x.Name == m_filterName);
                        m_filterNotFound = m_filter == null;
                    }
                }
                return m_filter;
            }
        }
        
        [UIBrowsable(false)]
        public string FilterName
        {
            get => m_filterName;
            set
            {
                // Trimmed before comparing; the cache is cleared only when the name actually
                // changes.
                var name = value?.Trim();
                if (name != m_filterName)
                {
                    m_filter = null;
                    m_filterNotFound = false;
                }
                this.SetValue(nameof(FilterName), ref m_filterName, name);
            }
        }

        public override string ColumnDisplayName
        {
            get
            {
                var filter = this.Filter;
                // Falls back to the property name, or to the base "Not Found!" text.
                if (filter == null)
                    return base.ColumnDisplayName;
                return ReportDisplayHelper.GetFilterDisplayName(filter);
            }
        }

        #endregion
        #region Constructors

        public ListReportContextFilterColumn()
        {
        }
        /// <summary>
        /// Seeds the column path from the filter's location and caches the filter itself.
        /// </summary>
        public ListReportContextFilterColumn(ReportViewColumnFilter filter) : base(filter.PropertyLocation)
        {
            m_filterName = filter.Name;
            m_filter = filter;
        }

        #endregion
        #region Operators

        public override string ToString()
        {
            return ColumnDisplayName;
        }

        #endregion
        #region Methods

        internal override ListReportContextElement CloneData()
        {
            // The base clone already clears the column cache; this clears the filter cache as
            // well.
            var ret = (ListReportContextFilterColumn)base.CloneData();
            ret.m_filter = null;
            ret.m_filterNotFound = false;
            return ret;
        }
        protected override void ResetCache()
        {
            // The base reset runs first, so a change to the column path also forces a new filter
            // lookup.
            base.ResetCache();
            m_filter = null;
            m_filterNotFound = false;
        }

        #endregion
    }
}
