/*
 * Holds per-view state for one DataSourceContext: a data context for the batch query, the columns
 * registered against it, keys waiting to load, and records already loaded by key. GetCache stores
 * the instance in the context under the root directory's current view and creates it on first
 * request, so every descriptor for that view reaches the same instance.
 */
using System.Collections.Generic;

namespace FenraNix.Reports.Data
{
    internal class ListReportColumnDescriptorCache
    {
        public ListReportDataContext ReportContext { get; set; }
        public List<ListReportColumnDescriptor> Columns { get; set; } = new List<ListReportColumnDescriptor>();
        public HashSet<object> Keys { get; } = new HashSet<object>();
        /// <summary>
        /// A key mapped to null was requested but not found; its presence keeps ReadInclude from
        /// queueing it again.
        /// </summary>
        public Dictionary<object, IListReportDataSourceRecord> Records { get; } = new Dictionary<object, IListReportDataSourceRecord>();

        public ListReportColumnDescriptorCache(ReportViewExplorer rootDirectory)
        {
            this.ReportContext = new ListReportDataContext(rootDirectory.CurrentView);
        }

        public static ListReportColumnDescriptorCache GetCache(FenraNix.UI.ComponentModel.DataSourceContext context, ReportViewExplorer rootDirectory)
        {
            var c = (ListReportColumnDescriptorCache)context[rootDirectory.CurrentView];
            if (c == null)
            {
                c = new ListReportColumnDescriptorCache(rootDirectory);
                context[rootDirectory.CurrentView] = c;
            }
            return c;
        }
    }
}
