/*
 * Base for context entries that refer to a report column by a full path string. The path is
 * resolved lazily to a ReportViewColumnLocation through the parent context's Directory, and both
 * hits and misses are cached. Changing the path, cloning, or ResetCache clears the cache, so the
 * next read looks the path up again.
 */
using System.Runtime.Serialization;
using FenraNix.UI.Annotations;
using FenraNix.Reports.Data;
using FenraNix.Utils;

namespace FenraNix.Reports.Settings
{
    public abstract class ListReportContextColumn : ListReportContextElement
    {
        #region Fields

        private ReportViewColumnLocation m_column;
        /// <summary>
        /// Records a failed lookup so that repeated reads do not retry it until the cache is reset.
        /// </summary>
        private bool m_propertyNotFound;

        #endregion
        #region Properties

        [IgnoreDataMember]
        [UIBrowsable(false)]
        public ReportViewColumnLocation ColumnLocation
        {
            get
            {
                // Without a parent context or directory no lookup runs and the not-found flag
                // stays false, so a read after the entry is attached tries again.
                if (m_column == null && !m_propertyNotFound && !string.IsNullOrEmpty(m_columnFullPath))
                {
                    var context = this.GetParent<ListReportContext>();
                    if (context != null && context.Directory != null)
                    {
                        m_column = context.Directory.GetColumn(m_columnFullPath);
                        m_propertyNotFound = m_column == null;
                    }
                }
                return m_column;
            }
        }

        private string m_columnFullPath;
        [UIBrowsable(false)]
        public string ColumnFullPath
        {
            get => m_columnFullPath;
            set
            {
                // Trimmed before comparing, so surrounding whitespace alone does not reset the
                // cache; the reset runs before the new value is stored.
                value = value?.Trim();
                if (m_columnFullPath != value)
                    ResetCache();
                this.SetValue(nameof(ColumnFullPath), ref m_columnFullPath, value);
            }
        }

        [IgnoreDataMember]
        [UIListColumn(true, 42)]
        public virtual string ColumnDisplayName
        {
            get
            {
                var property = ColumnLocation;
                // An unresolved path shows as "Not Found! (path)".
                if (property == null)
                    return "Not Found! (" + ColumnFullPath + ")";
                return property.Property.DisplayName;
            }
        }

        #endregion
        #region Constructors

        protected ListReportContextColumn()
        {
        }
        /// <summary>
        /// Seeds the cache with the given location and takes the path from it; a null location is
        /// rejected by Guard under the name "propertyLocation".
        /// </summary>
        protected ListReportContextColumn(ReportViewColumnLocation columnLocation)
        {
            Guard.ArgumentNotNull(columnLocation, "propertyLocation");
            m_column = columnLocation;
            m_columnFullPath = columnLocation.FullPath;
        }

        #endregion
        #region Methods

        /// <summary>
        /// The copy drops the cached location so that it resolves against its own parent.
        /// </summary>
        internal override ListReportContextElement CloneData()
        {
            var ret = (ListReportContextColumn)base.CloneData();
            ret.m_column = null;
            ret.m_propertyNotFound = false;
            return ret;
        }

        #endregion
        #region Operators

        public override string ToString()
        {
            return "Column: " + ColumnDisplayName;
        }

        #endregion
        #region ResetCache

        protected override void ResetCache()
        {
            m_column = null;
            m_propertyNotFound = false;
        }


        #endregion
    }
}
