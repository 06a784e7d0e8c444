using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components;
using FenraNix.UI.Components.States;

namespace FenraNix.UI.Controls.Lists
{
    /// <summary>
    /// Wraps the data source a list control shows; DataSource is the wrapped collection. The rows
    /// are read once by InitializeAsync (through the source's async list/source capabilities, else
    /// the source itself as a list); a source that prepares rows on demand is asked to prepare the
    /// ranges the control shows. Cells are filled by the column descriptors against DataContext.
    /// </summary>
    public class DataSourceAdapter : IBindingList, ITypedList, IDisposable
    {
        private IList _list;

        public object DataSource { get; }
        public ListLayoutModel Layout { get; }
        public DataSourceAdapterContext AdapterContext { get; }
        public DataSourceContext DataContext { get; private set; }

        public bool IsInitialized { get; private set; }
        public bool IsPreparing { get; private set; }

        /// <summary>
        /// A source that gives its rows asynchronously or loads them on demand.
        /// </summary>
        public bool IsAsync => DataSource is IDataSourceWithAsyncGetList || DataSource is IDataSourceWithGetSourceAsync
                               || DataSource is IDataSourceWithPrepareAsync || DataSource is IServerModeDataSource;
        public bool IsReadOnlyMode => DataSource is IReadOnlyDataSource;

        public int RowCount => List.Count;

        public event EventHandler Refreshed;
        public event EventHandler Reset;

        public DataSourceAdapter(object dataSource)
            : this(dataSource, null)
        { }
        public DataSourceAdapter(object dataSource, ListLayoutModel layout)
        {
            DataSource = dataSource;
            Layout = layout;
            DataContext = new DataSourceContext(dataSource);
            AdapterContext = new DataSourceAdapterContext(this);
        }

        private IList List => _list ?? (_list = ToList(DataSource));

        private static IList ToList(object source)
        {
            switch (source)
            {
                case null: return Array.Empty<object>();
                case IList list: return list;
                case System.ComponentModel.IListSource listSource: return listSource.GetList();
                case IEnumerable enumerable when !(source is string): return enumerable.Cast<object>().ToList();
                default: return Array.Empty<object>();
            }
        }

        public async Task InitializeAsync()
        {
            if (IsInitialized)
                return;
            switch (DataSource)
            {
                case IDataSourceWithAsyncGetList a: _list = ToList(await a.GetListAsync()); break;
                case IDataSourceWithGetSourceAsync g: _list = ToList(await g.GetSourceAsync()); break;
                case IServerModeDataSource s: _list = ToList(s.Load()); break;
            }
            IsInitialized = true;
        }

        /// <summary>
        /// Asks the source to prepare count rows from index (all rows in prepare-all mode); true
        /// when the source prepared anything.
        /// </summary>
        public Task<bool> PrepareAsync(int index, int count) => PrepareAsync(AdapterContext.IsPrepareAllMode, index, count);

        private async Task<bool> PrepareAsync(bool all, int index, int count)
        {
            if (!(DataSource is IDataSourceWithPrepareAsync prepare))
                return false;
            IsPreparing = true;
            try
            {
                if (all)
                    await prepare.PrepareAsync();
                else
                    await prepare.PrepareAsync(index, count);
            }
            finally
            {
                IsPreparing = false;
            }
            Refreshed?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Drops the values the columns kept for this source, so cells are read anew.
        /// </summary>
        public void ClearCache()
        {
            DataContext = new DataSourceContext(DataSource);
        }

        public object GetItem(int index)
        {
            var list = List;
            return index >= 0 && index < list.Count ? list[index] : null;
        }
        public DataSourceItemHandle GetRowHandle(int index)
        {
            return new DataSourceItemHandle(index, GetItem(index));
        }
        /// <summary>
        /// True when the row at index is still item.
        /// </summary>
        public bool Exists(int index, object item)
        {
            return Equals(GetItem(index), item);
        }

        public Task<DataSourceItemHandle> FindRowHandleAsync(object item, int hintIndex)
        {
            return Task.FromResult(AdapterContext.FindRowHandle(item, new DataSourceItemHandle(hintIndex, item)));
        }
        public Task<DataSourceItemHandle[]> FindRowHandlesAsync(ICollection<object> items, int hintIndex)
        {
            return Task.FromResult(AdapterContext.FindRowHandles(items, null, true).ToArray());
        }

        /// <summary>
        /// Prepares the rows about to be read: all of them, or count rows from index.
        /// </summary>
        public Task PrepareToReadAsync() => PrepareAsync(true, 0, RowCount);
        public Task PrepareToReadAsync(int index, int count) => PrepareAsync(index, count);

        public UICell GetCell(int index, IColumnDescriptor column)
        {
            var item = GetItem(index);
            if (item == null || column == null)
                return null;
            var cell = new UICell(item, column.GetValue(DataContext, item));
            column.FillCell(DataContext, cell);
            // The cell shows its value unless its column gave it a caption of its own.
            if (cell.Caption == null)
                cell.Caption = Convert.ToString(cell.Value, System.Globalization.CultureInfo.CurrentCulture);
            return cell;
        }

        /// <summary>
        /// The value rows are grouped by for a column grouped with an interval (for example a
        /// date bucket), when the source groups that column itself; otherwise null, and the cell
        /// value is used.
        /// </summary>
        public object GetCustomGroupingValue(IColumnDescriptor column, string groupInterval, object value)
            => (DataSource as IDataSourceWithCustomGrouping)?.GetCustomGroupingValue(column, groupInterval, value);
        /// <summary>
        /// The group header text for such a value; null when the source has none, and the cell
        /// caption is shown.
        /// </summary>
        public string GetCustomGroupingDisplay(IColumnDescriptor column, string groupInterval, object value)
            => (DataSource as IDataSourceWithCustomGrouping)?.GetCustomGroupingDisplay(column, groupInterval, value);

        internal void OnReset()
        {
            _list = null;
            IsInitialized = false;
            ClearCache();
            Reset?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Refreshed = null;
            Reset = null;
        }

        // The adapter is the list a grid binds to: the source's rows, read-only through it.
        object IList.this[int index] { get => GetItem(index); set => throw new NotSupportedException(); }
        bool IList.IsReadOnly => true;
        bool IList.IsFixedSize => true;
        int ICollection.Count => RowCount;
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;
        int IList.Add(object value) => throw new NotSupportedException();
        void IList.Clear() => throw new NotSupportedException();
        bool IList.Contains(object value) => List.Contains(value);
        int IList.IndexOf(object value) => List.IndexOf(value);
        void IList.Insert(int index, object value) => throw new NotSupportedException();
        void IList.Remove(object value) => throw new NotSupportedException();
        void IList.RemoveAt(int index) => throw new NotSupportedException();
        void ICollection.CopyTo(Array array, int index) => List.CopyTo(array, index);
        IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();
        // The changes a binding list source reports are the adapter's, so the grid follows them.
        event ListChangedEventHandler IBindingList.ListChanged
        {
            add { if (DataSource is IBindingList list) list.ListChanged += value; }
            remove { if (DataSource is IBindingList list) list.ListChanged -= value; }
        }
        bool IBindingList.AllowNew => false;
        bool IBindingList.AllowEdit => false;
        bool IBindingList.AllowRemove => false;
        bool IBindingList.SupportsChangeNotification => DataSource is IBindingList;
        bool IBindingList.SupportsSearching => false;
        bool IBindingList.SupportsSorting => false;
        bool IBindingList.IsSorted => false;
        PropertyDescriptor IBindingList.SortProperty => null;
        ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;
        object IBindingList.AddNew() => throw new NotSupportedException();
        void IBindingList.AddIndex(PropertyDescriptor property) { }
        void IBindingList.RemoveIndex(PropertyDescriptor property) { }
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotSupportedException();
        void IBindingList.RemoveSort() => throw new NotSupportedException();
        int IBindingList.Find(PropertyDescriptor property, object key) => throw new NotSupportedException();

        // The rows' members are the grid's fields (its own sort reads them): those the source's
        // list gives, else the browsable ones of the first row's type.
        string ITypedList.GetListName(PropertyDescriptor[] listAccessors) => (List as ITypedList)?.GetListName(listAccessors) ?? "";
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
            => List is ITypedList typed ? typed.GetItemProperties(listAccessors) : TypeDescriptor.GetProperties(GetItem(0)?.GetType() ?? typeof(object), new Attribute[] { BrowsableAttribute.Yes });

        internal IList Rows => List;
    }

    /// <summary>
    /// What the adapter does for the control beyond reading rows: finding the row handles of
    /// items, the source's own sort, prepare-all mode and resetting the layout.
    /// </summary>
    public class DataSourceAdapterContext
    {
        private readonly DataSourceAdapter _adapter;

        /// <summary>
        /// Set before the control runs over every row (its own sort): PrepareAsync then prepares
        /// all rows.
        /// </summary>
        public bool IsPrepareAllMode { get; set; }

        internal DataSourceAdapterContext(DataSourceAdapter adapter)
        {
            _adapter = adapter;
        }

        /// <summary>
        /// The handle of item; the hint's index is tried first. Null when the item is not there.
        /// </summary>
        public DataSourceItemHandle FindRowHandle(object item, DataSourceItemHandle hint)
        {
            var rows = _adapter.Rows;
            if (hint != null && hint.Index >= 0 && hint.Index < rows.Count && Equals(rows[hint.Index], item))
                return new DataSourceItemHandle(hint.Index, item);
            var index = rows.IndexOf(item);
            return index >= 0 ? new DataSourceItemHandle(index, item) : null;
        }

        /// <summary>
        /// The handles of the items found; items not in the source are skipped.
        /// </summary>
        public IEnumerable<DataSourceItemHandle> FindRowHandles(ICollection<object> items, DataSourceItemHandle hint, bool all)
        {
            var rows = _adapter.Rows;
            for (var i = 0; i < rows.Count; i++)
            {
                if (items.Contains(rows[i]))
                    yield return new DataSourceItemHandle(i, rows[i]);
            }
        }

        /// <summary>
        /// True when the source sorts by the column itself.
        /// </summary>
        public bool CustomSort(IColumnDescriptor column)
        {
            if (!(_adapter.DataSource is IDataSourceWithSorting sorting))
                return false;
            sorting.Sort(column);
            _adapter.OnReset();
            return true;
        }

        public void ResetLayout()
        {
            (_adapter.DataSource as IDataSourceWithReset)?.Reset();
            _adapter.OnReset();
        }
    }

    /// <summary>
    /// Binds list controls to their sources through an adapter.
    /// </summary>
    public class DataSourceManager
    {
        public void SetDataSourceAdapter(object owner, IListBaseControl control, object dataSource, ListLayoutModel layout)
        {
            control.DataSource = dataSource == null ? null : new DataSourceAdapter(dataSource, layout);
        }
    }
}
