/*
 * Presents report rows as a read-only, lazily loaded list that grids and binding code can index,
 * search by key, describe through property descriptors and style. Subclasses supply rows through
 * LoadData, which fills slots of a shared Row array, usually via InitializeRow, and the indexers,
 * RowCount, the enumerator and the key lookups call PrepareData to load a window of about
 * LoadCount rows around whatever index is asked for. Property values are not loaded with the rows:
 * GetProperty computes each one on first read through the column's logic, using a per-column value
 * context, and caches the result in the row. Refresh drops the row array, caches and error states
 * under the same lock, so the next read starts loading again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using FenraNix.Collections;
using FenraNix.Reports.Logic;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components;
using FenraNix.UI.Components.Styles;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public abstract class ListReportDataSource : IList<IListReportDataSourceRecord>, IList,
        IServerModeDataSourceWithPositionLookup, IRefreshableDataSource, ICustomItemTypeDescriptorProvider, ITypedList, IDataSourceWithPrepareAsync,
        IReadOnlyDataSource, IGridCellStyleProvider, IGridRowStyleProvider, IDisposable
    {
        #region Row

        /// <summary>
        /// One loaded record: the raw primitive values handed in by LoadData plus a cache of
        /// computed property values, with Index fixed to its slot in the owner's row array.
        /// </summary>
        protected sealed class Row : IListReportDataSourceRecord, IReportSourceRecord
        {
            /// <summary>
            /// Built on first read of Model and kept for the life of this Row; Refresh replaces Row
            /// objects, so it also discards these models.
            /// </summary>
            private object _recordModel;

            public ListReportDataSource DataSource { get; }
            public int Index { get; }
            public object Key { get; }

            /// <summary>
            /// Raw values in the order of the data section's primitives; PropertyValueContext reads
            /// them directly for primitives that are not themselves properties.
            /// </summary>
            public readonly object[] Primitives;
            /// <summary>
            /// Cache slot per data property: null means not computed yet, the owner's NullValue
            /// sentinel means computed and found to be null.
            /// </summary>
            public readonly object[] Properties;

            /// <summary>
            /// Returns null when the list has no display column, and an empty string when the
            /// display value itself is null, so callers can tell the two apart.
            /// </summary>
            public string Display
            {
                get
                {
                    if (DataSource.m_displayPropertyIndex == -1)
                        return null;

                    return DataSource.GetProperty(Index, DataSource.m_displayPropertyIndex)?.ToString() ?? string.Empty;
                }
            }

            public object Model => _recordModel ?? (_recordModel = DataSource.CreateRecordModel(this));

            /// <summary>
            /// Unknown names give null here rather than the ArgumentException the owner's
            /// two-argument indexer throws.
            /// </summary>
            public object this[string propertyName]
            {
                get
                {
                    var pi = DataSource.GetPropertyIndex(propertyName);
                    if (pi < 0)
                        return null;

                    return DataSource.GetProperty(Index, pi);
                }
            }

            /// <summary>
            /// Only the key is filled in up front; every other property slot stays null until
            /// GetProperty computes it.
            /// </summary>
            public Row(ListReportDataSource owner, int index, object[] primitives)
            {
                DataSource = owner;
                Index = index;

                Primitives = primitives;
                Properties = new object[owner.m_rowPropertiesCount];
                // The key is copied out of the primitives so GetHashCode and key lookups never
                // need to run column logic; a null key is stored as NullValue so it counts as
                // already computed.
                if (owner.m_keyPropertyPrimitiveIndex >= 0)
                {
                    Key = Primitives[owner.m_keyPropertyPrimitiveIndex];
                    Properties[owner.m_keyPropertyIndex] = Key ?? owner.NullValue;
                }
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj))
                    return true;

                if (obj is Row)
                    return false;

                return Key != null && Equals(obj, Key);
            }
            public override int GetHashCode()
            {
                // Falls back to the row index when there is no key, so keyless rows still spread
                // across hash buckets.
                return Key?.GetHashCode() ?? Index;
            }
            public override string ToString()
            {
                // Prefers the display text, then the key, and never returns null.
                return Display ?? Key?.ToString() ?? string.Empty;
            }
        }

        #endregion
        #region Static fields

        /// <summary>
        /// Size of the window PrepareData tries to load at once; shared by every instance. For
        /// example, the default 250 means asking for one unloaded row loads up to 250 rows around
        /// it.
        /// </summary>
        public static int LoadCount { get; set; } = 250;

        #endregion
        #region Fields

        /// <summary>
        /// Sentinel stored in Row.Properties for a value that was computed as null, distinct from
        /// the null that marks a slot not computed yet; GetProperty turns it back into null before
        /// returning.
        /// </summary>
        private readonly object NullValue = new object();

        private readonly int m_rowPropertiesCount;
        protected readonly int m_rowPrimitivesCount;

        /// <summary>
        /// Null until the first load; after that its length is taken as the total row count, with
        /// null entries for rows not loaded yet.
        /// </summary>
        private Row[] m_rows = null;
        /// <summary>
        /// Counts non-null slots in m_rows; InitializeRow increments it, and IsFullyLoaded compares
        /// it with the array length.
        /// </summary>
        private int m_loadedRows = 0;
        private int m_rowsVersion = 0;
        private readonly ListValueContext m_listValueContext;
        /// <summary>
        /// One context per data property, reused for every row by setting CurrentRowIndexInner
        /// before each logic call.
        /// </summary>
        private PropertyValueContext[] m_propertyValueContext;
        /// <summary>
        /// Maps a property's full path to its index in the data section; built once in the
        /// constructor and used by both GetPropertyIndex overloads.
        /// </summary>
        private Dictionary<string, int> m_propertyNameIndexMap;

        private readonly ReportViewColumn m_keyProperty;
        /// <summary>
        /// Guards loading and invalidation; it is also exposed as ICollection.SyncRoot. Lock
        /// re-entry is relied on, since PrepareData overloads call each other while holding it.
        /// </summary>
        private readonly object m_locker = new object();
        private int m_displayPropertyIndex = -1;
        private readonly int m_keyPropertyIndex = -1;
        private readonly int m_keyPropertyPrimitiveIndex = -1;

        private object _searchKey;
        private object _searchKeyReal;

        /// <summary>
        /// Error state that applies to a whole column; GetPropertyErrorState checks it before the
        /// per-cell map.
        /// </summary>
        private readonly Dictionary<int, DataStateEntry> m_errorStatesGlobal = new Dictionary<int, DataStateEntry>();
        /// <summary>
        /// Per-cell error state keyed by row and property index; Refresh replaces it with an empty
        /// map.
        /// </summary>
        private DoubleDictionary<int, int, DataStateEntry> m_errorStatesLocal = new DoubleDictionary<int, int, DataStateEntry>();

        #endregion
        #region Abstract

        /// <summary>
        /// Must leave rows non-null, sized to the full row count, and fill at least the slots from
        /// offset to offset plus count minus one, normally through InitializeRow so that rowsLoaded
        /// stays in step; RowCount and the indexers dereference the array right after this returns.
        /// </summary>
        protected abstract void LoadData(ref Row[] rows, ref int rowsLoaded, int offset, int count);

        #endregion
        #region Properties

        protected internal ListReportDataContext Context { get; }
        public Type RecordModelType { get; set; }
        private Func<object> RecordModelFactory { get; }

        public ReportViewColumnLocation SearchColumn { get; set; }
        /// <summary>
        /// A record is reduced to its Key, while the raw value is kept in _searchKeyReal so that
        /// assigning the same object again does nothing.
        /// </summary>
        public object SearchKey
        {
            get => _searchKey;
            set
            {
                if (_searchKeyReal != value)
                {
                    _searchKey = value is IListReportDataSourceRecord record ? record.Key : value;
                    _searchKeyReal = value;
                }
            }
        }
        public int? SearchResultPosition { get; protected set; }

        public int Count => RowCount;
        /// <summary>
        /// Reading the count of an unloaded source triggers the first window load, because the
        /// count is only known from the array LoadData allocates.
        /// </summary>
        public int RowCount
        {
            get
            {
                if (m_rows == null)
                    PrepareData();

                return m_rows.Length;
            }
        }
        protected bool IsFullyLoaded => m_loadedRows == m_rows?.Length;

        /// <summary>
        /// Loads on demand and yields null for a negative or out-of-range index instead of
        /// throwing.
        /// </summary>
        public IListReportDataSourceRecord this[int rowIndex] => PrepareData(rowIndex);
        public object this[int rowIndex, string propertyFullName]
        {
            get
            {
                var pi = GetPropertyIndex(propertyFullName);
                if (pi == -1)
                    throw new ArgumentException($"Property with full name \"{propertyFullName}\" not found.", nameof(propertyFullName));

                return this[rowIndex, pi];
            }
        }
        public object this[int rowIndex, int propertyIndex]
        {
            get
            {
                // Throws for an index outside the data section's properties before any loading is
                // done.
                Guard.ArgumentIndexInRange(propertyIndex, "value", Context.DataSection.Properties.Count, 0);
                return GetProperty(rowIndex, propertyIndex);
            }
        }

        #endregion
        #region Constructor / finallizer

        /// <summary>
        /// The display column is added to the data section before its property count is read, so
        /// the count, value contexts and name map already include it.
        /// </summary>
        protected ListReportDataSource(ListReportDataContext context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));

            var displayColumn = context.BaseDirectory.GetDisplayColumn();
            if (displayColumn != null)
                m_displayPropertyIndex = context.DataSection.Add(displayColumn).Index;

            SearchColumn = context.BaseDirectory.CurrentViewKey;

            RecordModelType = context.BaseDirectory.CurrentView.Definition.Metadata.RecordModelType;
            RecordModelFactory = context.BaseDirectory.CurrentView.Definition.Metadata.RecordModelFactory;

            var properties = context.DataSection.Properties;
            m_rowPropertiesCount = properties.Count;
            m_rowPrimitivesCount = context.DataSection.Primitives.Count;
            m_listValueContext = new ListValueContext(this);
            m_propertyValueContext = new PropertyValueContext[m_rowPropertiesCount];
            // Contexts and the name map are built from the same property list, so a property's
            // index is the same in both and in every Row.Properties array.
            for (var i = 0; i < m_rowPropertiesCount; i++)
                m_propertyValueContext[i] = new PropertyValueContext(this, properties[i]);
            m_propertyNameIndexMap = new Dictionary<string, int>();
            for (var i = 0; i < properties.Count; i++)
                m_propertyNameIndexMap[properties[i].PropertyLocation.FullPath] = i;

            // The key property must be backed by exactly one primitive so that Row can copy it
            // straight from the raw values; a key path missing from the name map makes the
            // dictionary lookup throw.
            var keyPropertyLocation = context.BaseListKey;
            if (keyPropertyLocation != null)
            {
                m_keyProperty = keyPropertyLocation.Property;
                m_keyPropertyIndex = m_propertyNameIndexMap[keyPropertyLocation.FullPath];
                m_keyPropertyPrimitiveIndex = m_propertyValueContext[m_keyPropertyIndex].Property.Primitives[0].Index;

                if (m_propertyValueContext[m_keyPropertyIndex].Property.Primitives.Count > 1)
                    throw new NotSupportedException("Key property is not primitive.");
            }
        }
        ~ListReportDataSource()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Everything is reset under the lock so no load can run against a half-cleared state; the
        /// value contexts are recreated only if rows had been loaded.
        /// </summary>
        public void Refresh()
        {
            lock (m_locker)
            {
                // Invalidate
                if (m_rows != null)
                {
                    m_rows = null;
                    m_loadedRows = 0;
                    m_propertyValueContext = new PropertyValueContext[m_rowPropertiesCount];
                    for (var i = 0; i < m_rowPropertiesCount; i++)
                        m_propertyValueContext[i] = new PropertyValueContext(this, Context.DataSection.Properties[i]);
                }

                m_errorStatesGlobal.Clear();
                m_errorStatesLocal = new DoubleDictionary<int, int, DataStateEntry>();

                // Hook for subclasses to drop their own caches; it runs while the lock is still
                // held.
                ClearOnRefresh();
            }
        }
        protected virtual void ClearOnRefresh()
        {

        }

        object IServerModeDataSource.Load()
        {
            LoadAll();
            return this;
        }
        /// <summary>
        /// On first use the whole range is requested from LoadData in one call; otherwise
        /// PrepareData fills only the gaps that remain in the existing array.
        /// </summary>
        public void LoadAll()
        {
            lock (m_locker)
            {
                if (m_rows == null)
                    LoadData(ref m_rows, ref m_loadedRows, 0, 100000000);
                else
                    PrepareData(0, m_rows.Length);
            }
        }
        public Task LoadAllAsync()
        {
            return UITaskFactory.Run(LoadAll);
        }

        /// <summary>
        /// Loads the first window, rows 0 up to LoadCount minus one.
        /// </summary>
        internal void PrepareData()
        {
            PrepareData(0, LoadCount);
        }
        /// <summary>
        /// Fast path returns an already loaded row without loading anything. After loading, the
        /// slot is checked again, because the window LoadData filled may still leave it null or the
        /// array may be shorter than the index.
        /// </summary>
        private Row PrepareData(int index)
        {
            if (index < 0)
                return null;

            lock (m_locker)
            {
                if (m_rows != null)
                {
                    if (index >= m_rows.Length)
                        return null;
                    if (m_rows[index] != null)
                        return m_rows[index];
                }

                PrepareData(index, 1);

                return index < m_rows?.Length && m_rows[index] != null ? m_rows[index] : null;
            }
        }
        /// <summary>
        /// Works out which rows to load: clamps the request to the array, trims rows already loaded
        /// at either end, and, if anything is left, widens the range toward LoadCount before
        /// calling LoadData once.
        /// </summary>
        private void PrepareData(int index, int count)
        {
            lock (m_locker)
            {
                var from = index;
                var to = index + count - 1;

                if (m_rows != null)
                {
                    // An empty result set has nothing to load, and clamping to Length minus one
                    // would be meaningless.
                    if (m_rows.Length == 0)
                        return;

                    from = from.ValueToRange(0, m_rows.Length - 1);
                    to = to.ValueToRange(0, m_rows.Length - 1);

                    // Trimming only walks in from the ends, so loaded rows inside the range are
                    // passed to LoadData again; it has to cope with slots that are already filled.
                    while (from <= to && m_rows[from] != null)
                        from++;
                    while (from <= to && m_rows[to] != null)
                        to--;
                }

                if (from > to)
                    return;

                // How many rows short of a full window the request is; negative when more than
                // LoadCount rows were asked for, in which case no widening happens.
                var x = LoadCount - (to - from + 1);

                if (m_rows == null)
                {
                    // First load: centre the window on the request and shift it right if it would
                    // start before zero. With LoadCount 250, index 10 and count 1, x is 249, from
                    // becomes 10-124=-114 and to becomes 10+125=135, then the shift gives rows 0
                    // to 249.
                    if (x > 0)
                    {
                        from -= x / 2;
                        to += (int)Math.Ceiling(x / 2d);

                        if (from < 0)
                        {
                            to += -from;
                            from = 0;
                        }
                    }
                }
                else
                {
                    // With rows already present, each side grows by at most x/2+1 rows and stops
                    // at the first loaded neighbour, so the range never overlaps loaded rows at
                    // its edges. The end of the array is not handled here, since the array already
                    // has its final length.
                    for (var n = x / 2; from > 0 && n >= 0; from--, n--)
                        if (m_rows[from - 1] != null)
                            break;
                    for (var n = x / 2; to + 1 < m_rows.Length && n >= 0; to++, n--)
                        if (m_rows[to + 1] != null)
                            break;
                }

                LoadData(ref m_rows, ref m_loadedRows, from, to - from + 1);
            }
        }
        Task IDataSourceWithPrepareAsync.PrepareAsync()
        {
            return UITaskFactory.Run(PrepareData);
        }
        Task IDataSourceWithPrepareAsync.PrepareAsync(int index, int count)
        {
            return UITaskFactory.Run(() => PrepareData(index, count));
        }


        /// <summary>
        /// Called from LoadData to place a row; a slot that is already filled keeps its existing
        /// Row and the new primitives are ignored, so the loaded counter only counts each slot
        /// once.
        /// </summary>
        protected Row InitializeRow(int index, object[] primitives)
        {
            var row = m_rows[index];
            if (row == null)
            {
                m_rows[index] = row = new Row(this, index, primitives);
                m_loadedRows++;
            }

            return row;

        }

        /// <summary>
        /// A column-wide error takes priority over any error recorded for the single cell.
        /// </summary>
        public DataStateEntry GetPropertyErrorState(int row, int propertyIndex)
        {
            return m_errorStatesGlobal.TryGetValueDefault(propertyIndex) ?? m_errorStatesLocal.TryGetValueDefault(row, propertyIndex);
        }
        protected void SetGlobalPropertyErrorState(int propertyIndex, DataStateEntry state)
        {
            m_errorStatesGlobal[propertyIndex] = state;
        }
        protected void SetLocalPropertyErrorState(int row, int propertyIndex, DataStateEntry state)
        {
            m_errorStatesLocal[row, propertyIndex] = state;
        }

        /// <summary>
        /// Returns null when the row cannot be loaded.
        /// </summary>
        protected object GetPrimitive(int rowIndex, int primitiveIndex)
        {
            var row = PrepareData(rowIndex);
            return row?.Primitives[primitiveIndex];
        }
        public object GetKey(int rowIndex)
        {
            if (m_keyPropertyIndex < 0)
                return null;

            return GetProperty(rowIndex, m_keyPropertyIndex);
        }
        /// <summary>
        /// Property values are computed lazily and cached in the row, and a failure during
        /// computation is cached too, so a failing cell is evaluated only once until Refresh.
        /// </summary>
        public object GetProperty(int rowIndex, int propertyIndex)
        {
            var row = PrepareData(rowIndex);
            if (row == null)
                return null;

            var obj = row.Properties[propertyIndex];
            if (obj == NullValue)
                return null;

            if (obj == null)
            {
                var column = Context.DataSection.Properties[propertyIndex].PropertyLocation.Property;
                var valueContext = m_propertyValueContext[propertyIndex];
                // Column logic reads the row through the shared context, so the row index must be
                // set before GetValue is called.
                valueContext.CurrentRowIndexInner = rowIndex;

                try
                {
                    obj = column.Logic.GetValue(valueContext, column);
                    row.Properties[propertyIndex] = obj ?? NullValue;
                }
                catch (Exception e)
                {
                    // The exception message is recorded as a ProviderError for this cell and the
                    // value becomes null instead of the exception reaching the grid.
                    obj = null;
                    row.Properties[propertyIndex] = NullValue;

                    SetLocalPropertyErrorState(rowIndex, propertyIndex, new DataStateEntry(DataStateType.ProviderError, e.Message));
                }
            }

            return obj;
        }
        public IGridCellStyle GetPropertyStyle(int rowIndex, int propertyIndex)
        {
            // The value is read first because computing it can move the shared context to other
            // rows; the index is set again afterwards so GetStyle sees the right row.
            var obj = GetProperty(rowIndex, propertyIndex);

            var column = Context.DataSection.Properties[propertyIndex].PropertyLocation.Property;
            var valueContext = m_propertyValueContext[propertyIndex];
            valueContext.CurrentRowIndexInner = rowIndex;

            return column.Logic.GetStyle(valueContext, column, obj);
        }

        /// <summary>
        /// Accepts either a key or a record. A record that is still the live Row in this source's
        /// array is returned as is; anything else is matched by its Key.
        /// </summary>
        public IListReportDataSourceRecord GetRowByKey(object key)
        {
            if (key == null)
                return null;

            if (key is IListReportDataSourceRecord record)
            {
                if (ReferenceEquals(record.DataSource, this) &&
                    m_rows != null && record.Index < m_rows.Length && ReferenceEquals(m_rows[record.Index], record))
                    return record;

                key = record.Key;
            }

            // Lists of up to 400 rows are scanned in full. Longer ones are first checked at the
            // first and last 100 rows, which loads at most those windows, and only then are all
            // rows loaded and scanned. For 1000 rows that means rows 0 to 99, then 999 down to
            // 900, then the full pass.
            var itemsToCheckCount = 100;
            var count = Count;
            if (itemsToCheckCount * 4 >= count)
            {
                for (int i = 0; i < count; i++)
                {
                    var r = this[i];
                    if (Equals(r.Key, key))
                        return r;
                }

                return null;
            }
            else
            {
                for (var i = 0; i < itemsToCheckCount; i++)
                {
                    var r = this[i];
                    if (Equals(r.Key, key))
                        return r;
                }

                for (var i = count - 1; i >= count - itemsToCheckCount; i--)
                {
                    var r = this[i];
                    if (Equals(r.Key, key))
                        return r;
                }

                if (!IsFullyLoaded)
                    LoadAll();

                for (var i = 0; i < count; i++)
                {
                    var r = this[i];
                    if (Equals(r.Key, key))
                        return r;
                }

                return null;
            }
        }
        /// <summary>
        /// Returns the matching rows in the order they are found, not in key order. Null keys are
        /// skipped, and duplicate keys are merged by the set, so each matching row is added at most
        /// once.
        /// </summary>
        public IList GetRowsByKeys(IList keys)
        {
            if (keys == null || keys.Count == 0)
                return Array.Empty<object>();

            var result = new List<object>(keys.Count);
            HashSet<object> keysToDo = null;

            for (var i = 0; i < keys.Count; i++)
            {
                var key = keys[i];
                if (key == null)
                    continue;

                if (key is IListReportDataSourceRecord record)
                {
                    if (ReferenceEquals(record.DataSource, this) &&
                        m_rows != null && record.Index < m_rows.Length && ReferenceEquals(m_rows[record.Index], record))
                    {
                        result.Add(record);
                        continue;
                    }

                    key = record.Key;
                }

                if (keysToDo == null)
                    keysToDo = new HashSet<object>();

                keysToDo.Add(key);
            }

            if (keysToDo == null)
                return result;

            // If the data is only partly loaded, rows already in memory are checked first; if
            // every key is found there, no further loading takes place.
            if (m_rows != null && !IsFullyLoaded)
            {
                foreach (var loadedRow in m_rows)
                    if (loadedRow != null && keysToDo.Contains(loadedRow.Key))
                    {
                        result.Add(loadedRow);
                        keysToDo.Remove(loadedRow.Key);
                        if (keysToDo.Count == 0)
                            return result;
                    }
            }

            // All rows
            for (var i = 0; i < Count; i++)
            {
                var r = this[i];
                if (keysToDo.Contains(r.Key))
                {
                    result.Add(r);
                    keysToDo.Remove(r.Key);
                    if (keysToDo.Count == 0)
                        return result;
                }
            }

            return result;
        }

        public int GetPropertyIndex(ReportViewColumnLocation propertyLocation)
        {
            if (propertyLocation == null)
                throw new ArgumentNullException(nameof(propertyLocation));

            return m_propertyNameIndexMap.TryGetValueDefault(propertyLocation.FullPath, -1);
        }
        /// <summary>
        /// Looks the name up exactly first, then once more after
        /// ReportViewExplorer.CorrectColumnName rewrites it; -1 means neither form is known.
        /// </summary>
        public int GetPropertyIndex(string propertyFullName)
        {
            if (string.IsNullOrEmpty(propertyFullName))
                throw new ArgumentException("Value cannot be null or empty.", nameof(propertyFullName));

            var pi = m_propertyNameIndexMap.TryGetValueDefault(propertyFullName, -1);
            if (pi < 0)
            {
                propertyFullName = ReportViewExplorer.CorrectColumnName(propertyFullName);
                pi = m_propertyNameIndexMap.TryGetValueDefault(propertyFullName, -1);
            }

            return pi;
        }

        public bool Contains(IListReportDataSourceRecord record)
        {
            return IndexOf(record) >= 0;
        }
        /// <summary>
        /// Only a Row that still occupies its own slot in the current array counts, so rows from
        /// another source or from before a Refresh give -1. The array reference is read once into a
        /// local so a concurrent Refresh cannot null it between the checks.
        /// </summary>
        public int IndexOf(IListReportDataSourceRecord record)
        {
            if (record is Row inner)
            {
                var index = inner.Index;
                var rows = m_rows;
                if (rows != null && index < rows.Length && ReferenceEquals(rows[index], record))
                    return index;
            }

            return -1;
        }

        /// <summary>
        /// Fills a new model from every property that has a record model mapping, converting each
        /// value to the target type. Values that fail to convert are skipped, and errors thrown
        /// while setting them are swallowed, so the model may be only partly filled.
        /// </summary>
        private object CreateRecordModel(Row row)
        {
            if (RecordModelFactory == null)
                return null;

            var model = RecordModelFactory();

            var properties = Context.DataSection.Properties;
            for (var i = 0; i < properties.Count; i++)
            {
                var f = properties[i].PropertyLocation.Property.Metadata.RecordModelProperty;
                if (f == null)
                    continue;

                var val = GetProperty(row.Index, i);

                try
                {
                    if (DataHelper.TryChangeType(val, f.Type, out var rv))
                        f.SetValue(null, model, rv);
                }
                catch
                {
                }
            }

            return model;
        }

        /// <summary>
        /// Builds one descriptor per data property, named by its full path, whose getter reads
        /// through GetProperty on the Row's index and whose layout and list-column ordinals follow
        /// the property order.
        /// </summary>
        ITypeDescriptor ICustomItemTypeDescriptorProvider.CreateItemTypeDescriptor()
        {
            var tdb = new TypeDescriptorBuilder(typeof(int), false, false);
            var count = Context.DataSection.Properties.Count;
            for (var i = 0; i < count; i++)
            {
                // Copied into a local so each getter lambda keeps its own index rather than
                // sharing the loop variable.
                var propertyIndex = i;
                var p = Context.DataSection.Properties[propertyIndex];
                var name = p.PropertyLocation.FullPath;
                var type = p.PropertyLocation.Property.Type;
                var displayName = DataHelper.FirstNotNullOrEmpty(p.CustomDisplayName, p.PropertyLocation.Property.DisplayName);

                if (type.IsValueType)
                    type = typeof(Nullable<>).MakeGenericType(type);

                tdb.Properties.Add(DelegatePropertyDescriptor.Create<Row>(name, Nullable.GetUnderlyingType(type) ?? type, displayName,
                    row => GetProperty(row.Index, propertyIndex), null, new Attribute[] { new UILayoutAttribute(i), new UIListColumnAttribute(i) }));
            }

            return tdb.Create();
        }

        #region ITypedList implementation

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            return listAccessors == null ? Context.BaseDirectory.CurrentView.Name : string.Empty;
        }
        /// <summary>
        /// Every property is exposed twice, once under its current full path and once under its old
        /// full path, so bindings that still use old names keep resolving.
        /// </summary>
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            var pds = new List<PropertyDescriptor>();

            var dpc = Context.DataSection.Properties.Count;
            for (var index = 0; index < dpc; index++)
            {
                var i = index;
                var dp = Context.DataSection.Properties[i];

                var pd = new ColumnPropertyDescriptor(this, dp, i, false);
                pds.Add(pd);

                pd = new ColumnPropertyDescriptor(this, dp, i, true);
                pds.Add(pd);
            }

            return new PropertyDescriptorCollection(pds.ToArray());
        }

        /// <summary>
        /// Checking against RowCount can trigger the first load; an unknown property name gives
        /// null instead of throwing.
        /// </summary>
        public IGridCellStyle GetCellStyle(int rowIndex, string propertyName)
        {
            if (rowIndex < 0 || rowIndex >= RowCount)
                return null;

            var pi = GetPropertyIndex(propertyName);
            if (pi == -1)
                return null;

            return GetPropertyStyle(rowIndex, pi);
        }
        /// <summary>
        /// Uses the single list-level context, so the row index is set right before the root view's
        /// logic computes the style.
        /// </summary>
        public IGridRowStyle GetRowStyle(int rowIndex)
        {
            m_listValueContext.CurrentRowIndexInner = rowIndex;
            return Context.RootView.Definition.Logic.GetStyle(m_listValueContext);
        }

        /// <summary>
        /// Binding descriptor for one data property. Reads go through the owner's cache, writes and
        /// resets are ignored, and equality follows the wrapped data-section property, so a
        /// current-name descriptor and its old-name twin compare equal.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "SwitchStatementHandlesSomeKnownEnumValuesWithDefault")]
        internal sealed class ColumnPropertyDescriptor : PropertyDescriptor
        {
            private readonly ListReportDataSource _owner;
            private readonly ListReportDataContextDataSection.Property _column;
            private readonly int _propertyIndex;
            private readonly bool _oldName;

            /// <summary>
            /// Adds the directory's display name in parentheses when there is one, and marks
            /// old-name descriptors with an OLD suffix.
            /// </summary>
            public override string DisplayName
            {
                get
                {
                    var dn = _column.PropertyLocation.Property.DisplayName;
                    var gn = _column.PropertyLocation.GetDirectoryDisplayName();
                    if (!string.IsNullOrEmpty(gn))
                        dn += $" ({gn})";
                    if (_oldName)
                        dn += " (OLD)";

                    return dn;
                }
            }

            public override bool IsReadOnly => false;

            public override bool CanResetValue(object component)
            {
                return false;
            }
            public override Type ComponentType => typeof(object);
            public override Type PropertyType => _column.PropertyLocation.Property.Type;
            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            public override bool SupportsChangeEvents => false;

            public ColumnPropertyDescriptor(ListReportDataSource owner, ListReportDataContextDataSection.Property member, int propertyIndex, bool oldName)
                : base(oldName ? member.PropertyLocation.OldFullPath : member.PropertyLocation.FullPath, CreateAttributes(oldName))
            {
                Guard.ArgumentNotNull(member, nameof(member));

                _owner = owner;
                _column = member;
                _propertyIndex = propertyIndex;
                _oldName = oldName;
            }

            public override object GetValue(object component)
            {
                // The component must be a record; a different object makes the cast throw.
                return _owner.GetProperty(((IListReportDataSourceRecord)component).Index, _propertyIndex);
            }
            public override void SetValue(object component, object value)
            {
            }
            public override void ResetValue(object component)
            {
            }

            public override bool Equals(object obj)
            {
                return obj is ColumnPropertyDescriptor other && Equals(_column, other._column);
            }
            public override int GetHashCode()
            {
                return _column.GetHashCode();
            }
            public override string ToString()
            {
                return Name;
            }

            /// <summary>
            /// Old-name descriptors also carry ObsoleteAttribute and EditorBrowsableState.Never, so
            /// editors hide them while binding by the old name keeps working.
            /// </summary>
            private static Attribute[] CreateAttributes(bool oldName)
            {
                if (!oldName)
                    return new Attribute[] { new UIListColumnAttribute(793) };

                return new Attribute[] { new UIListColumnAttribute(792), new ObsoleteAttribute(), new EditorBrowsableAttribute(EditorBrowsableState.Never) };
            }
        }

        #endregion
        #region IList implementation

        /// <summary>
        /// The list is read-only and fixed-size: setters and every mutating member throw
        /// NotSupportedException.
        /// </summary>
        object IList.this[int index] { get => this[index]; set => throw new NotSupportedException(); }
        IListReportDataSourceRecord IList<IListReportDataSourceRecord>.this[int index] { get => this[index]; set => throw new NotSupportedException(); }

        int IList.Add(object value) { throw new NotSupportedException(); }
        void ICollection<IListReportDataSourceRecord>.Add(IListReportDataSourceRecord item) { throw new NotSupportedException(); }

        void ICollection<IListReportDataSourceRecord>.Clear() { throw new NotSupportedException(); }
        void IList.Clear() { throw new NotSupportedException(); }

        /// <summary>
        /// A value that is not a Row becomes null, which IndexOf reports as -1.
        /// </summary>
        bool IList.Contains(object value) { return Contains(value as Row); }

        int IList.IndexOf(object value) { return IndexOf(value as Row); }
        void IList.Insert(int index, object value) { throw new NotSupportedException(); }
        void IList<IListReportDataSourceRecord>.Insert(int index, IListReportDataSourceRecord item) { throw new NotSupportedException(); }

        void IList.Remove(object value) { throw new NotSupportedException(); }
        bool ICollection<IListReportDataSourceRecord>.Remove(IListReportDataSourceRecord item) { throw new NotSupportedException(); }

        bool IList.IsReadOnly => true;
        bool ICollection<IListReportDataSourceRecord>.IsReadOnly => true;
        bool IList.IsFixedSize => true;

        void IList.RemoveAt(int index) { throw new NotSupportedException(); }
        void IList<IListReportDataSourceRecord>.RemoveAt(int index) { throw new NotSupportedException(); }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public IEnumerator<IListReportDataSourceRecord> GetEnumerator()
        {
            return new RowEnumerator(this);
        }

        /// <summary>
        /// Copying out is not supported, since it would force every row to load.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }
        void ICollection<IListReportDataSourceRecord>.CopyTo(IListReportDataSourceRecord[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => m_locker;

        /// <summary>
        /// Walks indices rather than a snapshot: MoveNext reads RowCount each time and Current
        /// loads rows through the indexer, so enumeration both loads data and follows Refresh.
        /// </summary>
        private class RowEnumerator : IEnumerator<IListReportDataSourceRecord>
        {
            private readonly ListReportDataSource m_source;
            private int m_index = -1;

            object IEnumerator.Current => m_source[m_index];
            public IListReportDataSourceRecord Current => m_source[m_index];

            public RowEnumerator(ListReportDataSource source)
            {
                m_source = source;
            }

            public bool MoveNext()
            {
                m_index++;
                return m_index < m_source.RowCount;
            }
            public void Reset()
            {
                m_index = -1;
            }
            public void Dispose()
            {
            }
        }

        #endregion
        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Empty hook for subclasses; the finalizer calls it with false and Dispose with true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
        #region ListReportDataSource

        /// <summary>
        /// Column-level value context: reads the current row's primitives for one data property,
        /// either raw from the row or, for primitives that are themselves properties, through
        /// GetProperty, which can trigger nested computation.
        /// </summary>
        private class PropertyValueContext : ReportViewColumnValueContext
        {
            private ListReportDataSource DataSource { get; }

            public override ReportUnit ListUnit { get; }
            public override int CurrentRowIndex => CurrentRowIndexInner;
            public int CurrentRowIndexInner { get; set; }
            public override object this[int index]
            {
                get
                {
                    var p = Property.Primitives[index];

                    if (p.PrimitiveType == ListReportDataContextDataSection.PropertyPrimitiveType.Property)
                        return DataSource.GetProperty(CurrentRowIndex, p.Index);

                    // Reads the row array directly, so the row must already be loaded; GetProperty
                    // and GetPropertyStyle guarantee this by loading it before calling the column
                    // logic.
                    return DataSource.m_rows[CurrentRowIndex].Primitives[p.Index];
                }
            }
            /// <summary>
            /// Resolves a primitive by its name within this property; a name that is not found
            /// throws rather than returning null.
            /// </summary>
            public override object this[string primitiveName]
            {
                get
                {
                    for (var i = 0; i < Property.Primitives.Count; i++)
                        if (Property.Primitives[i].Primitive.Name == primitiveName)
                            return this[i];

                    throw new ArgumentException("Primitive " + primitiveName + " not found.", nameof(primitiveName));
                }
            }

            public PropertyValueContext(ListReportDataSource dataSource, ListReportDataContextDataSection.Property property) 
                : base(property)
            {
                DataSource = dataSource;
                ListUnit = dataSource.Context.Unit;
            }
        }
        /// <summary>
        /// Row-level context used for row styles: any column can be read by name, and unknown names
        /// give null.
        /// </summary>
        private class ListValueContext : ReportViewValueContext
        {
            private ListReportDataSource Source { get; }

            public override ReportViewInstance View => Source.Context.RootView;
            public override ReportUnit ListUnit => Source.Context.RootView.Unit;
            public override int CurrentRowIndex => CurrentRowIndexInner;
            public int CurrentRowIndexInner { get; set; }
            public override object this[string columnName]
            {
                get
                {
                    var pi = Source.GetPropertyIndex(columnName);
                    if (pi == -1)
                        return null;

                    return Source.GetProperty(CurrentRowIndex, pi);
                }
            }

            public ListValueContext(ListReportDataSource source)
            {
                Source = source;
            }
        }

        #endregion
    }
}
