/*
 * A read-only view that pairs a report context with its data source. Row count and cell lookups go
 * straight to the source, keyed by a column's full path, while the view, directory and column list
 * come from the context.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.Reports.Settings;

namespace FenraNix.Reports.Data
{
    public class ListReportDataView
    {
        private readonly ListReportContext m_context;
        private readonly ListReportDataSource m_source;


        public ReportViewInstance List => m_context.View;
        public ReportViewExplorer ListDirectory => m_context.Directory;

        public IEnumerable<ReportViewColumnLocation> DataProperties => m_source.Context.DataSection.Properties.Select(i => i.PropertyLocation);
        /// <summary>
        /// A new column object is built for each section entry every time this sequence is
        /// enumerated.
        /// </summary>
        public IEnumerable<ListReportDataViewColumn> ViewProperties => m_context.SectionData.Select(i => new ListReportDataViewColumn(i.ColumnLocation, i.ColumnDisplayName));

        public int RowCount => m_source.RowCount;
        public object this[int rowIndex, ReportViewColumnLocation property] => m_source[rowIndex, property.FullPath];
        public object this[int rowIndex, string propertyFullPath] => m_source[rowIndex, propertyFullPath];


        public ListReportDataView(ListReportContext context, ListReportDataSource source)
        {
            m_context = context;
            m_source = source;
        }
    }
}
