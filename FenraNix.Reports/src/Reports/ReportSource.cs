/*
 * Wraps a report context as a list data source for grid binding that is built on first request and
 * then cached. The first sync or async request creates the data source through the unit's source
 * provider, caches it and loads or prepares it; Reset drops the cache so the next request rebuilds
 * it. Any assignment of a different instance raises DataSourceChanged. Sort rewrites the context's
 * order list, queues the current column locations into InternalDataForColumns and resets; the next
 * PrepareDataSource uses that queue to synchronize SectionData and then empties it. The static
 * factories build a unit from a query, a model type or an in-memory list, under the fixed view
 * name "NoName".
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading.Tasks;
using FenraNix.Reports.Data;
using FenraNix.Reports.Settings;
using FenraNix.Reports.UI;
using FenraNix.Utils;
using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;
using FenraNix.UI;

namespace FenraNix.Reports
{
    public class ReportSource : IListSource, IDataSourceWithAsyncGetList, ICustomItemTypeColumnsDescriptorProvider, ICustomColumnNaming, IDataSourceWithReset, IDataSourceWithDefaultLayout, IDataSourceWithSorting, IDataSourceWithSettings
    {
        /// <summary>
        /// Raised only from the DataSource setter when the cached instance changes, including when
        /// Reset sets it back to null.
        /// </summary>
        internal event EventHandler DataSourceChanged;
        [Browsable(false)]
        public ListReportContext Context { get; }

        /// <summary>
        /// Null means the source has not been built yet or was dropped by Reset.
        /// </summary>
        private ListReportDataSource _dataSource;

        /// <summary>
        /// When true, the first request runs LoadAll or LoadAllAsync; otherwise it runs only
        /// PrepareData or PrepareAsync. It is read only when a source is built, so changing it
        /// afterwards has no effect until Reset.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool LoadAllAtOnce { get; set; }
        internal ListReportDataSource DataSource
        {
            get => _dataSource;
            private set
            {
                // Comparing references means assigning the same instance again, or null over null,
                // raises no event.
                if (!ReferenceEquals(_dataSource, value))
                {
                    _dataSource = value;
                    DataSourceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// HasSettings is true only while this is set.
        /// </summary>
        internal ReportComponent Owner { get; set; }


        public ReportSource(string viewName)
        {
            if (string.IsNullOrEmpty(viewName))
                throw new ArgumentException("Value cannot be null or empty.", nameof(viewName));

            // A view name is resolved against the global report unit.
            var explorer = new ReportViewExplorer(ReportUnit.CheckGlobalUnit(), viewName);
            this.Context = new ListReportContext(explorer);
        }
        public ReportSource(ListReportContext context)
        {
            this.Context = context ?? throw new ArgumentNullException(nameof(context));
        }
        public ReportSource(ReportSource report)
        {
            if (report == null)
                throw new ArgumentNullException(nameof(report));

            // The context is shared, not copied, so sorting through either source changes the same
            // order list; the cached data source is not carried over, so the new instance builds
            // its own.
            this.Context = report.Context;
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public ListReportDataSource GetDataSource()
        {
            if (DataSource == null)
            {
                // The source is cached before it is loaded, so DataSourceChanged fires while its
                // data is not yet loaded or prepared.
                DataSource = PrepareDataSource();
                
                if (LoadAllAtOnce) DataSource.LoadAll();
                else DataSource.PrepareData();
            }

            return DataSource;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<ListReportDataSource> GetDataSourceAsync()
        {
            if (DataSource == null)
            {
                // This has the same caching as GetDataSource, so a source built by either method
                // is reused by both.
                DataSource = PrepareDataSource();

                if (LoadAllAtOnce) await DataSource.LoadAllAsync().ConfigureAwait(false);
                else await ((IDataSourceWithPrepareAsync)DataSource).PrepareAsync().ConfigureAwait(false);
            }

            return DataSource;
        }
        private ListReportDataSource PrepareDataSource()
        {
            // The source is created before the columns are synchronized, from a context snapshot
            // made by CreateContext.
            var dataSource = Context.Directory.Unit.SourceProvider.CreateDataSource(Context.CreateContext());

            // Model notifications are suspended so the synchronization and the clear are reported
            // together on resume; the finally block resumes them even if synchronization throws.
            Context.SuspendModelChanged();
            try
            {
                // SectionData entries are matched to the queued locations by ColumnLocation, and
                // the factory creates settings for locations that have no matching entry.
                CollectionHelper.SynchronizeWithOrder(Context.InternalDataForColumns, Context.SectionData, (x, y) => Object.Equals(x, y.ColumnLocation), x => new ListReportContextColumnSettings(x));
                // Emptying the queue means its locations are applied only by this one rebuild.
                Context.InternalDataForColumns.Clear();
            }
            finally
            {
                Context.ResumeModelChanged(true);
            }

            return dataSource;
        }
        
        #region IListSource

        bool IListSource.ContainsListCollection => false;
        /// <summary>
        /// Binding through this interface runs the synchronous build on first use.
        /// </summary>
        IList IListSource.GetList() => GetDataSource();
        #endregion

        #region IDataSourceWithAsyncGetList

        async Task<IList> IDataSourceWithAsyncGetList.GetListAsync() => await GetDataSourceAsync().ConfigureAwait(false);

        #endregion
        #region IDataSourceWithReset

        /// <summary>
        /// A cached source is dropped, DataSourceChanged is raised, and the next GetList or
        /// GetListAsync builds and loads a fresh source.
        /// </summary>
        void IDataSourceWithReset.Reset() => DataSource = null;

        #endregion
        #region IDataSourceWithSorting

        void IDataSourceWithSorting.Sort(IColumnDescriptor column)
        {
            // A nested descriptor is unwrapped to its current column; any column that is not a
            // ListReportColumnDescriptor is ignored, and nothing is reset.
            if (column is INestedColumnDescriptor nc)
                column = nc.Current;

            if (!(column is ListReportColumnDescriptor m))
                return;

            Context.SuspendModelChanged();
            try
            {
                var location = m.Location;

                // Sorting again on the primary key only flips its direction, e.g. [A asc, B asc]
                // sorted on A gives [A desc, B asc].
                if (Context.SectionOrderBy.Count > 0 && Object.Equals(Context.SectionOrderBy[0].ColumnLocation, location))
                {
                    Context.SectionOrderBy[0].SortDescending = !Context.SectionOrderBy[0].SortDescending;
                }
                else
                {
                    // The loop walks backwards so that RemoveAt does not skip entries; for
                    // example, [A, B, C] sorted on C becomes [C, A, B].
                    for (var i = Context.SectionOrderBy.Count - 1; i >= 0; i--)
                        if (Object.Equals(Context.SectionOrderBy[i].ColumnLocation, location))
                            Context.SectionOrderBy.RemoveAt(i);

                    Context.SectionOrderBy.Insert(0, new ListReportContextColumnOrder(location));
                    // At most five sort keys are kept: if the list held five before the insert,
                    // the key pushed to index 5 is dropped.
                    if (Context.SectionOrderBy.Count > 5)
                        Context.SectionOrderBy.RemoveAt(5);
                }

                // The current column locations are queued so that the rebuild in PrepareDataSource
                // puts SectionData back in this order.
                foreach (var c in Context.SectionData)
                    Context.InternalDataForColumns.Add(c.ColumnLocation);
            }
            finally
            {
                Context.ResumeModelChanged(true);
            }

            ((IDataSourceWithReset)this).Reset();
        }

        #endregion

        #region ICustomItemTypeColumnsDescriptorProvider

        ITypeColumnsDescriptor ICustomItemTypeColumnsDescriptorProvider.GetTypeColumnsDescriptor() => new ListReportDirectoryDescriptor(Context.Directory).GetTypeColumnsDescriptor();

        #endregion

        #region IDataSourceWithDefaultLayout

        /// <summary>
        /// This returns null when there is no template or it has no grid context.
        /// </summary>
        object IDataSourceWithDefaultLayout.GetDefaultLayout() => Context.View.Definition.Metadata.CreateReportTemplate()?.GridContext?.ViewLayout;

        #endregion

        #region IDataSourceWithSettings

        bool IDataSourceWithSettings.HasSettings => Owner != null;
        
        /// <summary>
        /// Callers are expected to check HasSettings first, because this call dereferences Owner.
        /// </summary>
        Task IDataSourceWithSettings.ShowSettingsAsync() => Owner.ShowSettingsAsync();

        #endregion

        #region ICustomColumnNaming

        public string CorrectName(string columnName)
        {
            return ReportViewExplorer.CorrectColumnName(columnName);
        }
        public string GetFullName(string parentColumn, string childColumn)
        {
            // For example, "Customer" and "Name" give "Customer.Name".
            return parentColumn + "." + childColumn;
        }
        public string GetParentName(string columnName)
        {
            // A name of zero or one character has no parent.
            if (columnName.Length <= 1)
                return null;

            // Only the last segment is removed: "A.B.C" gives "A.B", and "Name", which has no dot,
            // gives null.
            var dotIndex = columnName.LastIndexOf('.');
            return dotIndex < 0 ? null : columnName.Substring(0, dotIndex);
        }

        #endregion

        public static ReportSource CreateFormQuery(string sourceViewName, string query) => CreateFormQuery(ReportUnit.CheckGlobalUnit(), sourceViewName, query);
        public static ReportSource CreateFormQuery(ReportUnit unit, string sourceViewName, string query)
        {
            if (unit == null)
                throw new ArgumentNullException(nameof(unit));
            if (string.IsNullOrEmpty(sourceViewName))
                throw new ArgumentException("Value cannot be null or empty.", nameof(sourceViewName));
            if (string.IsNullOrEmpty(query))
                throw new ArgumentException("Value cannot be null or empty.", nameof(query));

            // A temporary unit is built from the query over the source view, and the view is
            // explored under the same fixed name it was registered with.
            var directory = new ReportViewExplorer(ReportDesignHelper.CreateUnitFromQuery(unit, sourceViewName, "NoName", query), "NoName");
            return new ReportSource(new ListReportContext(directory));
        }

        public static ReportSource CreateFormQueryModel(Type itemType, string query) => CreateFormQueryModel(ReportUnit.CheckGlobalUnit(), itemType, query);
        public static ReportSource CreateFormQueryModel(ReportUnit unit, Type itemType, string query)
        {
            var itemDescriptor = UIPlatform.Current.TypeColumnDescriptorProvider.CreateFromType(itemType);
            // The default item factory calls the type's parameterless constructor through
            // Activator.CreateInstance.
            return CreateFormQueryModel(unit, itemType, itemDescriptor, () => Activator.CreateInstance(itemType), query);
        }
        internal static ReportSource CreateFormQueryModel(ReportUnit unit, Type itemType, ITypeColumnsDescriptor itemDescriptor, Func<object> itemFactory, string query)
        {
            if (unit == null)
                throw new ArgumentNullException(nameof(unit));
            if (itemType == null)
                throw new ArgumentNullException(nameof(itemType));
            if (string.IsNullOrEmpty(query))
                throw new ArgumentException("Value cannot be null or empty.", nameof(query));

            var directory = new ReportViewExplorer(ReportDesignHelper.CreateUnitFormQueryModel(unit, "NoName", itemType, itemDescriptor, itemFactory, query), "NoName");
            return new ReportSource(new ListReportContext(directory));
        }

        public static ReportSource CreateFormDataSource(IList dataSource) => CreateFormDataSource(ReportUnit.CheckGlobalUnit(), dataSource);
        public static ReportSource CreateFormDataSource(ReportUnit unit, IList dataSource)
        {
            if (unit == null)
                throw new ArgumentNullException(nameof(unit));
            if (dataSource == null)
                throw new ArgumentNullException(nameof(dataSource));

            // The list is wrapped in a unit under the fixed view name, like the query factories.
            var directory = new ReportViewExplorer(ReportDesignHelper.CreateUnitFromDataSource(unit, "NoName", dataSource, null, null), "NoName");
            return new ReportSource(new ListReportContext(directory));
        }
    }
}
