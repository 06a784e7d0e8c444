/*
 * Loads nested column values in batches for one directory. While rows are read, ReadInclude queues
 * each non-null key not yet in the cache. ReadEndAsync then runs one query through the shared data
 * context, filtered to those keys, and stores the returned records by key. Keys with no matching
 * record map to null. GetNestedColumnComponent looks up a key's record and gives null when it is
 * absent. The work runs synchronously, and the returned task is already complete.
 */
using System.Linq;
using System.Threading.Tasks;
using FenraNix.Reports.Expressions;
using FenraNix.UI.ComponentModel;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ListReportRemoteDirectoryDescriptor : IRemoteColumnDescriptor
    {
        public ReportViewExplorer Directory { get; }

        public ListReportRemoteDirectoryDescriptor(ReportViewExplorer directory)
        {
            this.Directory = directory;
        }

        public void PrepareContext(DataSourceContext context)
        {
        }

        public void ReadBegin(DataSourceContext context)
        {
        }

        public void ReadInclude(DataSourceContext context, object value)
        {
            if (value == null)
                return;
            var c = ListReportColumnDescriptorCache.GetCache(context, this.Directory);
            if (!c.Records.ContainsKey(value))
                c.Keys.Add(value);
        }

        public Task ReadEndAsync(DataSourceContext context)
        {
            var c = ListReportColumnDescriptorCache.GetCache(context, this.Directory);
            // Nothing is queried when no keys were queued or when no ListReportColumnDescriptor
            // registered a column in PrepareContext.
            if (c.Keys.Count == 0 || c.Columns.Count == 0)
                return Task.CompletedTask;

            var reportContext = c.ReportContext;
            var baseDirectory = reportContext.BaseListKey;

            // The previous batch's filter is cleared so each query matches only the keys queued
            // since. The new filter compares the base list key's first filter against those keys.
            c.ReportContext.FilterSection.Clear();
            c.ReportContext.FilterSection.Add(Filter.In(Filter.CreateOperand(baseDirectory.Filters.First()), c.Keys.Select(Filter.CreateOperand).ToArray()));
            c.ReportContext.Bag["UseCursor"] = false;

            var source = reportContext.Unit.SourceProvider is DbReportDataSourceProvider s
                ? s.CreateDataSource(reportContext, false)
                : reportContext.Unit.SourceProvider.CreateDataSource(reportContext);
            source.LoadAll();

            foreach (IListReportDataSourceRecord record in source)
            {
                var key = record.Key;
                // If the source returns a key more than once, only the first record is kept.
                if (!c.Records.ContainsKey(key))
                    c.Records[key] = record;
            }

            foreach (var key in c.Keys)
            {
                // Keys the query did not return are stored as null so they are not queued and
                // queried again.
                if (!c.Records.ContainsKey(key))
                    c.Records.Add(key, null);
            }

            c.Keys.Clear();
            return Task.CompletedTask;
        }

        public object GetNestedColumnComponent(DataSourceContext context, object value)
        {
            return ListReportColumnDescriptorCache.GetCache(context, this.Directory).Records.TryGetValueDefault(value, null);
        }
    }
}
