/*
 * Resolves primary key values of a report view to records that pair each key with a display text,
 * keeping a per-view cache of recent records. Lookup first serves keys from the cache. For the
 * remaining keys it builds a list data context with the primary key and an optional display
 * column, filters it with an IN on those keys, and loads it through the unit's source provider.
 * New records are then pushed onto the cache, which is trimmed to 100. ClearCache drops either all
 * caches or one view's cache.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.Reports.Expressions;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportLookupManager
    {
        public ReportUnit Unit { get; }
        /// <summary>
        /// Cache keyed by view full name, with the newest loaded records first in each list. The
        /// lock on the dictionary guards the map, and each list's own lock guards its contents.
        /// </summary>
        private readonly Dictionary<string, LinkedList<ReportLookupManagerRecord>> m_records = new Dictionary<string, LinkedList<ReportLookupManagerRecord>>();

        public ReportLookupManager(ReportUnit unit)
        {
            Guard.ArgumentNotNull(unit, nameof(unit));

            Unit = unit;
        }

        public IList<ReportLookupManagerRecord> Lookup(ReportViewInstance view, IList<object> keys)
        {
            Guard.ArgumentNotNull(view, nameof(view));
            Guard.ArgumentNotNull(keys, nameof(keys));

            // An empty key list returns an empty array without touching the cache.
            if (keys.Count == 0)
                return new ReportLookupManagerRecord[0];

            var explorer = new ReportViewExplorer(view);
            var primaryKeyElement = explorer.GetPrimaryKey();

            // A view without a primary key column cannot be looked up, so an empty array is
            // returned.
            if (primaryKeyElement == null)
                return new ReportLookupManagerRecord[0];

            // Check cache
            LinkedList<ReportLookupManagerRecord> cacheRecords;
            lock (m_records)
            {
                // Gets or creates the list under the map lock, so concurrent callers for one view
                // share a single list.
                cacheRecords = m_records.TryGetValueDefault(view.FullName);

                if (cacheRecords == null)
                    m_records.Add(view.FullName, cacheRecords = new LinkedList<ReportLookupManagerRecord>());
            }

            IList<ReportLookupManagerRecord> result = null;
            // A copy, so matched keys can be removed without altering the caller's list.
            var keysToLoad = keys.ToList();
            lock (cacheRecords)
            {
                foreach (var item in cacheRecords)
                {
                    // Scans backwards so RemoveAt does not shift entries still to be checked. The
                    // break means each cached record satisfies at most one key. For example, keys
                    // [5,7] with 7 cached leave [5] to load.
                    for (var i = keysToLoad.Count - 1; i >= 0; i--)
                    {
                        if (Equals(item.Key, keysToLoad[i]))
                        {
                            if (result == null)
                                result = new List<ReportLookupManagerRecord>();

                            result.Add(item);
                            keysToLoad.RemoveAt(i);
                            break;
                        }
                    }

                    // Stops scanning the cache once every key is found.
                    if (keysToLoad.Count == 0)
                        break;
                }
            }

            // Every key came from the cache. The result is non-null here, because the key list was
            // non-empty and a match creates the list.
            if (keysToLoad.Count == 0)
                return result;

            // Entries before this index came from the cache, so only later ones are added to it.
            var cachedCount = result?.Count ?? 0;

            // Load data 
            var dataContext = new ListReportDataContext(view);
            // The returned property's Index addresses this column in the loaded rows.
            var primaryKeyProperty = dataContext.DataSection.Add(primaryKeyElement);
            ListReportDataContextDataSection.Property displayProperty = null;
            var displayColumn = explorer.GetDisplayColumn();

            if (displayColumn != null)
                displayProperty = dataContext.DataSection.Add(displayColumn);

            // Tests the primary key column's first filter against only the keys still missing from
            // the cache.
            var filter = new FilterOperatorIn
            {
                OperandTest = Filter.CreateOperand(primaryKeyElement.Filters.First()),
                Operants = keysToLoad.Select(Filter.CreateOperand).ToArray()
            };

            dataContext.FilterSection.Add(filter);

            var dataSource = Unit.SourceProvider.CreateDataSource(dataContext);
            dataSource.LoadAll();

            // Loaded rows are appended after the cache hits, so the result holds cached matches
            // first and then rows in data source order. Keys with no row produce no record.
            if (dataSource.Count > 0)
            {
                if (result == null)
                    result = new List<ReportLookupManagerRecord>();

                foreach (var record in dataSource)
                {
                    var value = dataSource.GetProperty(record.Index, primaryKeyProperty.Index);
                    var display = displayProperty != null
                        ? dataSource.GetProperty(record.Index, displayProperty.Index)?.ToString()
                        : null;
                    var recordObject = new ReportLookupManagerRecord(value, display);

                    result.Add(recordObject);
                }
            }

            // Neither the cache nor the data source produced anything.
            if (result == null)
                return new ReportLookupManagerRecord[0];

            // Update cache
            lock (cacheRecords)
            {
                // Pushes only the newly loaded records to the front. For example, with cachedCount
                // 2 and 5 results, result[2], [3] and [4] are added, leaving [4] first.
                for (var i = cachedCount; i < result.Count; i++)
                    cacheRecords.AddFirst(result[i]);

                // Caps each view's cache at 100 by dropping entries from the end. Cache hits are
                // not moved forward, so eviction follows load order.
                while (cacheRecords.Count > 100)
                    cacheRecords.RemoveLast();
            }

            return result;
        }

        public void ClearCache()
        {
            lock (m_records)
                m_records.Clear();
        }
        /// <summary>
        /// The cache is found by FullName, so views sharing a full name share one cache.
        /// </summary>
        public void ClearCache(ReportViewInstance view)
        {
            lock (m_records)
                m_records.Remove(view.FullName);
        }
    }

    /// <summary>
    /// An immutable key and display pair, returned by Lookup and kept in the cache. Display is null
    /// when the view has no display column or the value is null.
    /// </summary>
    public class ReportLookupManagerRecord
    {
        public object Key { get; }
        public string Display { get; }

        public ReportLookupManagerRecord(object key, string display)
        {
            Key = key;
            Display = display;
        }
    }
}
