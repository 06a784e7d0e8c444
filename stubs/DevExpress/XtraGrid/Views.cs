// Plain stand-in for DevExpress v19.2 WinForms (not served here): grid columns and views
// (DevExpress.XtraGrid.Columns, .Views.*). See GridControl for how rows are shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle { None, Left, Right }
    public enum AutoFilterCondition { Default, Like, Equals, Contains, BeginsWith }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public DefaultBoolean AllowSort { get; set; }
        public bool FixedWidth { get; set; }
        public bool ReadOnly { get; set; }
    }

    /// <summary>
    /// Neither setting is read anywhere in this stub, which shows no filter button in the headers
    /// and no auto-filter row, so changing them changes nothing. In DevExpress they allow or block
    /// a column's filtering and set how its auto-filter row matches text.
    /// </summary>
    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
        public AutoFilterCondition AutoFilterCondition { get; set; }
    }

    /// <summary>A column of a grid view: a field of the rows, shown or hidden at a visible index.</summary>
    public class GridColumn : Component, IDataColumnInfo
    {
        private bool _visible;
        private int _visibleIndex = -1;
        private RepositoryItem _columnEdit;

        public GridColumn() { Summary = new GridColumnSummaryItemCollection(this); }

        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public object Tag { get; set; }
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; } = 20;
        public FixedStyle Fixed { get; set; }
        public int GroupIndex { get; set; } = -1;
        public ColumnGroupInterval GroupInterval { get; set; }
        public int SortIndex { get; set; } = -1;
        private ColumnSortOrder _sortOrder;
        /// <summary>A column given no order sorts the rows no more.</summary>
        public ColumnSortOrder SortOrder { get => _sortOrder; set { _sortOrder = value; if (value == ColumnSortOrder.None) SortIndex = -1; } }
        public ColumnSortMode SortMode { get; set; }
        public ColumnFilterMode FilterMode { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public GridColumnSummaryItemCollection Summary { get; }
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public ColumnView View { get; internal set; }
        public RepositoryItem ColumnEdit { get => _columnEdit; set { _columnEdit = value; View?.OnColumnsChanged(); } }
        /// <summary>The editor in use: ColumnEdit or the view's default for the column.</summary>
        public RepositoryItem RealColumnEdit => _columnEdit ?? View?.GetDefaultEditor(this) ?? new RepositoryItemTextEdit();
        public virtual Type ColumnType => View?.GetFieldType(FieldName) ?? typeof(object);

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                if (value && _visibleIndex < 0) _visibleIndex = View?.VisibleColumns.Count() ?? 0;
                if (!value) _visibleIndex = -1;
                View?.OnColumnsChanged();
            }
        }

        public int VisibleIndex
        {
            get => _visibleIndex;
            set
            {
                _visibleIndex = value;
                _visible = value >= 0;
                View?.OnColumnsChanged();
            }
        }

        internal string GetCaption() => !string.IsNullOrEmpty(Caption) ? Caption : FieldName;
        string IDataColumnInfo.Caption => GetCaption();
        Type IDataColumnInfo.FieldType => ColumnType;
        public override string ToString() => GetCaption();
    }

    public class GridColumnCollection : CollectionBase, IEnumerable<GridColumn>
    {
        private readonly ColumnView _view;
        internal GridColumnCollection(ColumnView view) { _view = view; }
        public GridColumn this[int index] => (GridColumn)List[index];
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName || c.Name == fieldName);
        public int Add(GridColumn column) => List.Add(column);
        public GridColumn AddField(string fieldName) { var c = _view.CreateColumnCore(); c.FieldName = fieldName; Add(c); return c; }
        public GridColumn AddVisible(string fieldName) { var c = AddField(fieldName); c.Visible = true; return c; }
        public void Remove(GridColumn column) => List.Remove(column);
        public int IndexOf(GridColumn column) => List.IndexOf(column);
        public bool Contains(GridColumn column) => List.Contains(column);
        public GridColumn ColumnByFieldName(string fieldName) => this[fieldName];
        protected override void OnValidate(object value) { if (!(value is GridColumn)) throw new ArgumentException("A grid column is expected.", nameof(value)); }
        protected override void OnInsertComplete(int index, object value)
        {
            var c = (GridColumn)value;
            c.View = _view;
            if (c.VisibleIndex < 0 && !c.Visible) c.VisibleIndex = this.Count(x => x.Visible);
            _view.OnColumnsChanged();
        }
        protected override void OnRemoveComplete(int index, object value) { ((GridColumn)value).View = null; _view.OnColumnsChanged(); }
        protected override void OnClearComplete() => _view.OnColumnsChanged();
        public new IEnumerator<GridColumn> GetEnumerator() => InnerList.Cast<GridColumn>().GetEnumerator();
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void MethodIntInvoker(int value);

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, int listSourceRowIndex, object value, string displayText)
        { Column = column; ListSourceRowIndex = listSourceRowIndex; Value = value; DisplayText = displayText; }
        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        private readonly Action _defaultDraw;
        public RowCellCustomDrawEventArgs(GraphicsCache cache, int rowHandle, GridColumn column, Rectangle bounds, AppearanceObject appearance, string displayText, object cell, Action defaultDraw)
        { Cache = cache; RowHandle = rowHandle; Column = column; Bounds = bounds; Appearance = appearance; DisplayText = displayText; Cell = cell; _defaultDraw = defaultDraw; }
        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache.Graphics;
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public string DisplayText { get; set; }
        public object Cell { get; }
        public bool Handled { get; set; }
        public void DefaultDraw() { _defaultDraw?.Invoke(); Handled = true; }
    }
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class OptionsLayoutBase
    {
        public static OptionsLayoutBase FullLayout { get; } = new OptionsLayoutBase { StoreAllOptions = true, StoreAppearance = true, StoreVisualOptions = true };
        public bool StoreAllOptions { get; set; }
        public bool StoreAppearance { get; set; }
        public bool StoreVisualOptions { get; set; } = true;
        public bool StoreFormatRules { get; set; }
    }

    public class OptionsColumnLayout
    {
        public bool StoreAppearance { get; set; }
        public bool StoreAllOptions { get; set; }
        public bool StoreLayout { get; set; } = true;
        public bool AddNewColumns { get; set; } = true;
        public bool RemoveOldColumns { get; set; } = true;
    }

    public class OptionsLayoutGrid : OptionsLayoutBase
    {
        public OptionsColumnLayout Columns { get; } = new OptionsColumnLayout();
    }

    public class ColumnViewOptionsSelection
    {
        public bool MultiSelect { get; set; }
    }

    public class ColumnViewOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
        public EditorShowMode EditorShowMode { get; set; }
    }

    public class BaseHitInfo
    {
        public Point HitPoint { get; internal set; }
    }

    /// <summary>Base of the grid's views: options and events of one presentation of the rows.</summary>
    public class BaseView : Component
    {
        private int _updateCount;

        public event EventHandler Layout;
        public event KeyEventHandler KeyDown;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event EventHandler DoubleClick;
        public event EventHandler DataSourceChanged;

        public GridControl GridControl { get; private set; }
        public BorderStyles BorderStyle { get; set; }
        public OptionsLayoutGrid OptionsLayout { get; } = new OptionsLayoutGrid();
        private BaseAppearanceCollection _appearance;
        public BaseAppearanceCollection Appearance => _appearance ?? (_appearance = CreateAppearance());
        internal virtual BaseAppearanceCollection CreateAppearance() => new BaseAppearanceCollection();
        public BaseEdit ActiveEditor { get; protected set; }
        public bool IsEditing => ActiveEditor != null || GridControl?.Grid.IsCurrentCellInEditMode == true;
        public bool IsDefaultState => !IsEditing && !IsSizingState && !IsDraggingState;
        /// <summary>A column header's edge is being dragged (the grid resizes the column).</summary>
        public bool IsSizingState { get; private set; }
        /// <summary>A column header is being dragged: pressed and moved past the drag size.</summary>
        public bool IsDraggingState { get; private set; }
        private Point? _headerPressed;
        protected bool IsUpdating => _updateCount > 0;

        public void BeginUpdate() => _updateCount++;
        public void EndUpdate() { if (--_updateCount <= 0) { _updateCount = 0; RefreshData(); } }
        public virtual void RefreshData() { }
        /// <summary>Commits the cell being edited.</summary>
        public virtual void PostEditor() => GridControl?.Grid.EndEdit();
        public virtual bool ShowEditor() => GridControl?.Grid.BeginEdit(true) ?? false;
        public virtual void CloseEditor() => GridControl?.Grid.EndEdit();
        public BaseViewInfo GetViewInfo() => CreateViewInfo();
        protected virtual BaseViewInfo CreateViewInfo() => new BaseViewInfo(this);

        internal virtual void Attach(GridControl grid)
        {
            GridControl = grid;
            var g = grid.Grid;
            g.KeyDown += OnGridKeyDown;
            g.MouseDown += OnGridMouseDown;
            g.MouseUp += OnGridMouseUp;
            g.MouseMove += OnGridMouseMove;
            g.DoubleClick += OnGridDoubleClick;
            RefreshData();
        }

        internal virtual void Detach()
        {
            var g = GridControl?.Grid;
            if (g != null)
            {
                g.KeyDown -= OnGridKeyDown;
                g.MouseDown -= OnGridMouseDown;
                g.MouseUp -= OnGridMouseUp;
                g.MouseMove -= OnGridMouseMove;
                g.DoubleClick -= OnGridDoubleClick;
            }
            GridControl = null;
        }

        private void OnGridKeyDown(object sender, KeyEventArgs e) => KeyDown?.Invoke(this, e);
        private void OnGridMouseDown(object sender, MouseEventArgs e)
        {
            // A left press on a header's last 4 px is on the edge the grid resizes its column by.
            var g = GridControl.Grid;
            var hit = g.HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Left && hit.Type == DataGridViewHitTestType.ColumnHeader)
            {
                IsSizingState = g.AllowUserToResizeColumns && e.X >= g.GetColumnDisplayRectangle(hit.ColumnIndex, false).Right - 4;
                _headerPressed = IsSizingState ? (Point?)null : e.Location;
            }
            MouseDown?.Invoke(this, DXMouseEventArgs.GetMouseArgs(e));
        }
        private void OnGridMouseUp(object sender, MouseEventArgs e)
        {
            MouseUp?.Invoke(this, DXMouseEventArgs.GetMouseArgs(e));
            OnMouseUpDone();
            IsSizingState = IsDraggingState = false;
            _headerPressed = null;
        }
        /// <summary>After the MouseUp handlers: the view's own action on the mouse-up.</summary>
        internal virtual void OnMouseUpDone() { }
        private void OnGridMouseMove(object sender, MouseEventArgs e)
        {
            if (_headerPressed is Point p && e.Button == MouseButtons.Left && (Math.Abs(e.X - p.X) > SystemInformation.DragSize.Width / 2 || Math.Abs(e.Y - p.Y) > SystemInformation.DragSize.Height / 2))
                IsDraggingState = true;
            MouseMove?.Invoke(this, DXMouseEventArgs.GetMouseArgs(e));
            OnCellMouseMove(CalcHitInfoCore(e.Location));
        }
        private void OnGridDoubleClick(object sender, EventArgs e) => DoubleClick?.Invoke(this, e);

        internal virtual BaseHitInfo CalcHitInfoCore(Point p) => new BaseHitInfo { HitPoint = p };
        protected virtual bool OnCellMouseMove(BaseHitInfo hitInfo) => false;
        protected void SetCursor(Cursor cursor) { if (GridControl != null) GridControl.Grid.Cursor = cursor; }
        protected virtual void ProcessRowActions(MethodIntInvoker method, int parameter) => method?.Invoke(parameter);
        protected virtual bool OnAllowSerializationProperty(OptionsLayoutBase options, string propertyName, int id) => true;

        internal void OnDataSourceChanged()
        {
            RefreshData();
            DataSourceChanged?.Invoke(this, EventArgs.Empty);
        }
        protected void RaiseLayout() => Layout?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A view with columns, a focused row, a selection and a find filter.</summary>
    public class ColumnView : BaseView
    {
        private readonly List<int> _rows = new List<int>();
        // With grouped columns, the grid's rows: a row handle, or ~k for the k-th group row.
        private readonly List<int> _display = new List<int>();
        private readonly List<string> _groupTexts = new List<string>();
        private IList _list;
        private PropertyDescriptorCollection _properties;
        private int _focusedRowHandle = GridControl.InvalidRowHandle;
        private string _findFilterText = "";
        private readonly HashSet<int> _selected = new HashSet<int>();
        private int _selectionLock;
        private bool _selectionChangedPending;
        private int _syncGrid;
        private GridColumn _sortClicked;
        private GridColumn _focusedColumn;

        public ColumnView() { Columns = new GridColumnCollection(this); }

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event SelectionChangedEventHandler SelectionChanged;
        public event EventHandler RowCountChanged;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;
        public event EventHandler ColumnPositionChanged;

        public GridColumnCollection Columns { get; }
        private ColumnViewOptionsSelection _optionsSelection;
        private ColumnViewOptionsBehavior _optionsBehavior;
        public ColumnViewOptionsSelection OptionsSelection => _optionsSelection ?? (_optionsSelection = CreateOptionsSelection());
        public ColumnViewOptionsBehavior OptionsBehavior => _optionsBehavior ?? (_optionsBehavior = CreateOptionsBehavior());
        internal virtual ColumnViewOptionsSelection CreateOptionsSelection() => new ColumnViewOptionsSelection();
        internal virtual ColumnViewOptionsBehavior CreateOptionsBehavior() => new ColumnViewOptionsBehavior();
        /// <summary>
        /// In this stub, ActiveFilterString is only stored and written into the saved layout.
        /// RefreshData never reads it, so it filters no rows. In DevExpress, setting it filters the
        /// view's rows by the criteria it holds.
        /// </summary>
        public string ActiveFilterString { get; set; }
        private bool _findPanelVisible;
        public bool FindPanelVisible
        {
            get => _findPanelVisible;
            set { _findPanelVisible = value; if (GridControl?.MainView == this) GridControl.FindBox.Visible = value; }
        }
        public int BestFitMaxRowCount { get; set; }
        /// <summary>
        /// RowCount gives the same count as DataRowCount, the data rows only, even when columns are
        /// grouped and BuildGroupRows has put group rows into the grid. In DevExpress, RowCount
        /// also counts the visible group rows.
        /// </summary>
        public int RowCount => _rows.Count;
        public int DataRowCount => _rows.Count;
        public int SelectedRowsCount => OptionsSelection.MultiSelect ? _selected.Count : (IsValidRowHandle(_focusedRowHandle) ? 1 : 0);
        /// <summary>
        /// This stub always gives false. In DevExpress, this tells whether the find panel's editor
        /// holds the focus.
        /// </summary>
        protected bool IsFindFilterFocused => false;
        internal IEnumerable<GridColumn> VisibleColumns => Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex);

        public GridColumn FocusedColumn
        {
            get => _focusedColumn;
            set { _focusedColumn = value; SyncGridFocus(); }
        }

        public string FindFilterText
        {
            get => _findFilterText;
            set
            {
                value = value ?? "";
                if (_findFilterText == value) return;
                _findFilterText = value;
                ApplyFindFilterCore(value);
            }
        }

        public void ApplyFindFilter(string filter) => FindFilterText = filter;
        protected virtual void ApplyFindFilterCore(string filter)
        {
            _findFilterText = filter ?? "";
            RefreshData();
        }

        public int FocusedRowHandle
        {
            get => _focusedRowHandle;
            set
            {
                if (!IsValidRowHandle(value)) value = GridControl.InvalidRowHandle;
                if (_focusedRowHandle == value) return;
                var prev = _focusedRowHandle;
                _focusedRowHandle = value;
                if (!OptionsSelection.MultiSelect) { _selected.Clear(); if (IsValidRowHandle(value)) _selected.Add(value); }
                SyncGridFocus();
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, value));
                if (!OptionsSelection.MultiSelect) OnSelectionChanged();
            }
        }

        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < _rows.Count;
        public int GetRowHandle(int dataSourceIndex) { var i = _rows.IndexOf(dataSourceIndex); return i >= 0 ? i : GridControl.InvalidRowHandle; }
        public int GetDataSourceRowIndex(int rowHandle) => IsValidRowHandle(rowHandle) ? _rows[rowHandle] : -1;
        public int ViewRowHandleToDataSourceIndex(int rowHandle) => GetDataSourceRowIndex(rowHandle);
        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? _list[_rows[rowHandle]] : null;
        public object GetFocusedRow() => GetRow(_focusedRowHandle);
        /// <summary>The row handle of the grid's row (a group row's is invalid) and back.</summary>
        internal int HandleOf(int gridRow) => _display.Count == 0 ? gridRow : gridRow >= 0 && gridRow < _display.Count && _display[gridRow] >= 0 ? _display[gridRow] : GridControl.InvalidRowHandle;
        internal int GridRowOf(int rowHandle) => _display.Count == 0 ? rowHandle : _display.IndexOf(rowHandle);
        internal string GroupTextOf(int gridRow) => gridRow >= 0 && gridRow < _display.Count && _display[gridRow] < 0 ? _groupTexts[~_display[gridRow]] : null;

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            var row = GetRow(rowHandle);
            if (row == null || column == null) return null;
            var p = FindProperty(column.FieldName);
            return p?.GetValue(row);
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            var value = GetRowCellValue(rowHandle, column);
            var text = column.RealColumnEdit.GetDisplayText(value);
            if (column.DisplayFormat.FormatType != FormatType.None) text = column.DisplayFormat.GetDisplayText(value);
            var e = new CustomColumnDisplayTextEventArgs(column, GetDataSourceRowIndex(rowHandle), value, text);
            CustomColumnDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value) => SetRowCellValueCore(rowHandle, column, value, false);
        protected virtual void SetRowCellValueCore(int rowHandle, GridColumn column, object value, bool fromEditor)
        {
            var row = GetRow(rowHandle);
            var p = FindProperty(column?.FieldName);
            if (row == null || p == null || p.IsReadOnly) return;
            if (value != null && !p.PropertyType.IsInstanceOfType(value))
            {
                var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                try { value = Convert.ChangeType(value, t, CultureInfo.CurrentCulture); } catch (Exception ex) when (ex is FormatException || ex is InvalidCastException) { return; }
            }
            p.SetValue(row, value);
            GridControl?.Grid.InvalidateRow(GridRowOf(rowHandle));
        }

        // Selection --------------------------------------------------------------------------
        public int[] GetSelectedRows() => OptionsSelection.MultiSelect ? _selected.Where(IsValidRowHandle).OrderBy(x => x).ToArray() : (IsValidRowHandle(_focusedRowHandle) ? new[] { _focusedRowHandle } : Array.Empty<int>());
        public void BeginSelection() => _selectionLock++;
        public void EndSelection() { if (--_selectionLock <= 0) { _selectionLock = 0; if (_selectionChangedPending) OnSelectionChanged(); } }
        public void SelectRow(int rowHandle) { if (IsValidRowHandle(rowHandle) && _selected.Add(rowHandle)) OnSelectionChanged(); }
        public void UnselectRow(int rowHandle) { if (_selected.Remove(rowHandle)) OnSelectionChanged(); }
        public void ClearSelection() { if (_selected.Count == 0) return; _selected.Clear(); OnSelectionChanged(); }
        public bool IsRowSelected(int rowHandle) => _selected.Contains(rowHandle) || !OptionsSelection.MultiSelect && rowHandle == _focusedRowHandle;

        private void OnSelectionChanged()
        {
            if (_selectionLock > 0) { _selectionChangedPending = true; return; }
            _selectionChangedPending = false;
            SyncGridSelection();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        // Sorting and columns -------------------------------------------------------------------
        public void ClearSorting()
        {
            foreach (var c in Columns) { c.SortIndex = -1; c.SortOrder = ColumnSortOrder.None; }
            RefreshData();
        }

        public virtual void PopulateColumns()
        {
            Columns.Clear();
            var props = GetItemProperties();
            if (props == null) return;
            foreach (PropertyDescriptor p in props)
            {
                if (!p.IsBrowsable) continue;
                var c = CreateColumnCore();
                c.FieldName = p.Name;
                c.Caption = p.DisplayName;
                Columns.Add(c);
                c.Visible = true;
            }
        }

        internal virtual GridColumn CreateColumnCore() => new GridColumn();
        public virtual void ColumnsCustomization(Point showPoint)
        {
            // This stub shows a context menu at the given screen point, with one check item per
            // column that flips its Visible. In DevExpress, ColumnsCustomization opens the
            // Customization Form, which columns are dragged into and out of.
            var menu = new ContextMenuStrip();
            foreach (var c in Columns)
            {
                var col = c;
                menu.Items.Add(new ToolStripMenuItem(col.GetCaption(), null, (s, e) => col.Visible = !col.Visible) { Checked = col.Visible });
            }
            if (GridControl != null) menu.Show(GridControl, GridControl.PointToClient(showPoint));
        }

        protected virtual RepositoryItem GetColumnDefaultRepositoryItem(GridColumn column) =>
            GridControl?.EditorHelper.DefaultRepository.GetRepositoryItem(column.ColumnType, column) ?? new RepositoryItemTextEdit();
        internal RepositoryItem GetDefaultEditor(GridColumn column) => GetColumnDefaultRepositoryItem(column);
        protected virtual void OnColumnSummaryCollectionChanged(GridColumn column, CollectionChangeEventArgs e) { }
        internal void OnSummaryChanged(GridColumn column, CollectionChangeEventArgs e) => OnColumnSummaryCollectionChanged(column, e);

        internal Type GetFieldType(string fieldName) => FindProperty(fieldName)?.PropertyType;
        private PropertyDescriptor FindProperty(string fieldName) => string.IsNullOrEmpty(fieldName) ? null : GetItemProperties()?.Find(fieldName, true);

        private PropertyDescriptorCollection GetItemProperties()
        {
            if (_properties != null) return _properties;
            var ds = GridControl?.DataSource;
            if (ds == null) return null;
            try { _properties = ListBindingHelper.GetListItemProperties(ds); }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException) { _properties = null; }
            return _properties;
        }

        internal void OnColumnsChanged()
        {
            if (IsUpdating) return;
            RebuildGridColumns();
            ColumnPositionChanged?.Invoke(this, EventArgs.Empty);
            RaiseLayout();
        }

        // Rows ---------------------------------------------------------------------------------
        /// <summary>Re-reads the rows of the data source and applies the find filter and sorting.</summary>
        public override void RefreshData()
        {
            if (IsUpdating || GridControl == null) return;
            var focusedIndex = GetDataSourceRowIndex(_focusedRowHandle);
            var selectedIndexes = _selected.Select(GetDataSourceRowIndex).Where(i => i >= 0).ToList();
            _properties = null;
            var ds = GridControl.DataSource;
            IList list = null;
            try { list = ds == null ? null : ListBindingHelper.GetList(ds) as IList; }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException) { list = null; }
            if (list == null && ds is IEnumerable en && !(ds is string)) list = en.Cast<object>().ToList();
            _list = list ?? Array.Empty<object>();
            var oldCount = _rows.Count;
            _rows.Clear();
            var filter = _findFilterText?.Trim() ?? "";
            var visible = VisibleColumns.ToList();
            for (var i = 0; i < _list.Count; i++)
            {
                if (filter.Length > 0)
                {
                    _rows.Add(i);
                    var handle = _rows.Count - 1;
                    var match = visible.Any(c => (GetRowCellDisplayText(handle, c) ?? "").IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0);
                    if (!match) _rows.RemoveAt(handle);
                }
                else _rows.Add(i);
            }
            var sorts = Columns.Where(c => c.SortIndex >= 0 || c.GroupIndex >= 0)
                .OrderBy(c => c.GroupIndex >= 0 ? -1000 + c.GroupIndex : c.SortIndex).ToList();
            if (sorts.Count > 0)
            {
                var props = sorts.Select(c => FindProperty(c.FieldName)).ToList();
                var comparer = Comparer<object>.Create((a, b) =>
                {
                    for (var k = 0; k < sorts.Count; k++)
                    {
                        var p = props[k];
                        if (p == null) continue;
                        var r = CompareValues(p.GetValue(_list[(int)a]), p.GetValue(_list[(int)b]));
                        if (r != 0) return sorts[k].SortOrder == ColumnSortOrder.Descending ? -r : r;
                    }
                    return ((int)a).CompareTo((int)b);
                });
                var sorted = _rows.Cast<object>().OrderBy(x => x, comparer).Cast<int>().ToList();
                _rows.Clear();
                _rows.AddRange(sorted);
            }
            _selected.Clear();
            foreach (var i in selectedIndexes) { var h = _rows.IndexOf(i); if (h >= 0) _selected.Add(h); }
            BuildGroupRows();
            RebuildGridColumns();
            _syncGrid++;
            try
            {
                var g = GridControl.Grid;
                g.RowCount = 0;
                g.RowCount = _display.Count > 0 ? _display.Count : _rows.Count;
            }
            finally { _syncGrid--; }
            if (oldCount != _rows.Count) RowCountChanged?.Invoke(this, EventArgs.Empty);
            var newFocus = focusedIndex >= 0 ? _rows.IndexOf(focusedIndex) : -1;
            if (newFocus < 0 && _rows.Count > 0) newFocus = 0;
            var prev = _focusedRowHandle;
            _focusedRowHandle = newFocus >= 0 ? newFocus : GridControl.InvalidRowHandle;
            SyncGridFocus();
            if (prev != _focusedRowHandle || focusedIndex != GetDataSourceRowIndex(_focusedRowHandle))
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, _focusedRowHandle));
        }

        /// <summary>
        /// With grouped columns (GroupIndex), the rows of a group, sorted together, follow a group
        /// row that shows the column and the group's value; a group within a group is indented.
        /// </summary>
        private void BuildGroupRows()
        {
            _display.Clear();
            _groupTexts.Clear();
            var groups = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
            if (groups.Count == 0) return;
            string[] previous = null;
            for (var h = 0; h < _rows.Count; h++)
            {
                var keys = groups.Select(c => GetRowCellDisplayText(h, c)).ToArray();
                var level = 0;
                while (previous != null && level < groups.Count && keys[level] == previous[level]) level++;
                for (var k = level; k < groups.Count; k++)
                {
                    _display.Add(~_groupTexts.Count);
                    _groupTexts.Add(new string(' ', 4 * k) + groups[k].GetCaption() + ": " + keys[k]);
                }
                _display.Add(h);
                previous = keys;
            }
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null) return b == null ? 0 : -1;
            if (b == null) return 1;
            if (a is IComparable ca && a.GetType() == b.GetType()) return ca.CompareTo(b);
            return string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
        }

        // DataGridView link ----------------------------------------------------------------------
        internal override void Attach(GridControl grid)
        {
            var g = grid.Grid;
            g.CellValueNeeded += OnCellValueNeeded;
            g.CellValuePushed += OnCellValuePushed;
            g.CurrentCellChanged += OnGridCurrentCellChanged;
            g.SelectionChanged += OnGridSelectionChanged;
            g.ColumnHeaderMouseClick += OnColumnHeaderMouseClick;
            g.MouseDown += OnGridMouseDown;
            g.ColumnWidthChanged += OnColumnWidthChanged;
            g.ColumnDisplayIndexChanged += OnColumnDisplayIndexChanged;
            g.CellBeginEdit += OnCellBeginEdit;
            g.CellEndEdit += OnCellEndEdit;
            g.CellPainting += OnCellPainting;
            base.Attach(grid);
        }

        internal override void Detach()
        {
            var g = GridControl?.Grid;
            if (g != null)
            {
                g.CellValueNeeded -= OnCellValueNeeded;
                g.CellValuePushed -= OnCellValuePushed;
                g.CurrentCellChanged -= OnGridCurrentCellChanged;
                g.SelectionChanged -= OnGridSelectionChanged;
                g.ColumnHeaderMouseClick -= OnColumnHeaderMouseClick;
                g.MouseDown -= OnGridMouseDown;
                g.ColumnWidthChanged -= OnColumnWidthChanged;
                g.ColumnDisplayIndexChanged -= OnColumnDisplayIndexChanged;
                g.CellBeginEdit -= OnCellBeginEdit;
                g.CellEndEdit -= OnCellEndEdit;
                g.CellPainting -= OnCellPainting;
            }
            base.Detach();
        }

        internal GridColumn ColumnOf(int gridColumnIndex)
        {
            var g = GridControl?.Grid;
            if (g == null || gridColumnIndex < 0 || gridColumnIndex >= g.Columns.Count) return null;
            return g.Columns[gridColumnIndex].Tag as GridColumn;
        }

        private void RebuildGridColumns()
        {
            var g = GridControl?.Grid;
            if (g == null) return;
            _syncGrid++;
            try
            {
                g.Columns.Clear();
                foreach (var c in VisibleColumns.Where(c => c.GroupIndex < 0))
                {
                    // Frozen is always false here, so a column's Fixed setting has no effect and
                    // every column scrolls with the rest. In DevExpress, a column fixed Left or
                    // Right stays in view while the other columns scroll.
                    var col = new DataGridViewTextBoxColumn
                    {
                        HeaderText = c.GetCaption(),
                        Name = c.FieldName,
                        Width = Math.Max(c.MinWidth, c.Width),
                        // Filling the grid (ColumnAutoWidth), the columns share it by their widths;
                        // a fixed one keeps its own.
                        FillWeight = Math.Max(1, c.Width),
                        AutoSizeMode = c.OptionsColumn.FixedWidth ? DataGridViewAutoSizeColumnMode.None : DataGridViewAutoSizeColumnMode.NotSet,
                        Frozen = false,
                        ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly || !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly,
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        Tag = c,
                    };
                    if (c.SortOrder == ColumnSortOrder.Ascending) col.HeaderCell.SortGlyphDirection = SortOrder.Ascending;
                    else if (c.SortOrder == ColumnSortOrder.Descending) col.HeaderCell.SortGlyphDirection = SortOrder.Descending;
                    g.Columns.Add(col);
                }
                // The grid drops its rows with its last column: it holds the view's rows again.
                if (g.ColumnCount > 0)
                    g.RowCount = _display.Count > 0 ? _display.Count : _rows.Count;
                g.MultiSelect = OptionsSelection.MultiSelect;
                ApplyGridOptions(g);
            }
            finally { _syncGrid--; }
        }

        internal virtual void ApplyGridOptions(DataGridView g) { }

        private void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            var c = ColumnOf(e.ColumnIndex);
            var handle = HandleOf(e.RowIndex);
            if (c != null && IsValidRowHandle(handle)) e.Value = GetRowCellDisplayText(handle, c);
            else if (e.ColumnIndex == 0) e.Value = GroupTextOf(e.RowIndex);
        }

        private void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            var c = ColumnOf(e.ColumnIndex);
            if (c != null) SetRowCellValueCore(HandleOf(e.RowIndex), c, e.Value, true);
        }

        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // The focused column is the edited cell's (Mono begins a clicked cell's edit before
            // its current cell changes).
            _focusedColumn = ColumnOf(e.ColumnIndex);
            var args = new CancelEventArgs { Cancel = !IsValidRowHandle(HandleOf(e.RowIndex)) };
            ShowingEditor?.Invoke(this, args);
            e.Cancel = args.Cancel;
            // A popup container column's cell is edited in its popup, not typed into.
            if (!e.Cancel && _focusedColumn?.RealColumnEdit is RepositoryItemPopupContainerEdit popup)
            {
                e.Cancel = true;
                ShowPopupEditor(HandleOf(e.RowIndex), _focusedColumn, popup, GridControl.Grid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false));
            }
            if (!e.Cancel) ShownEditor?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the column editor's popup under the cell; as it closes, the value the editor gives
        /// (QueryResultValue) is the cell's.
        /// </summary>
        private void ShowPopupEditor(int rowHandle, GridColumn column, RepositoryItemPopupContainerEdit item, Rectangle cell)
        {
            var g = GridControl.Grid;
            var edit = new InplacePopupEdit(item) { Bounds = cell, Visible = false, EditValue = GetRowCellValue(rowHandle, column) };
            g.Controls.Add(edit);
            edit.ShowPopup();
            edit.PopupForm.FormClosed += (s, a) =>
            {
                var value = item.RaiseQueryResultValue(edit, edit.EditValue);
                g.Controls.Remove(edit);
                edit.Dispose();
                // The grid has the focus back, as before the popup.
                g.FindForm()?.Activate();
                g.Focus();
                if (!Equals(value, GetRowCellValue(rowHandle, column))) SetRowCellValueCore(rowHandle, column, value, true);
            };
        }

        /// <summary>The editor of a popup container's cell: its popup shows the column editor's control.</summary>
        private sealed class InplacePopupEdit : PopupBaseEdit
        {
            private readonly RepositoryItemPopupContainerEdit _item;
            public InplacePopupEdit(RepositoryItemPopupContainerEdit item) { _item = item; }

            protected override void FillPopup(PopupBaseForm form)
            {
                var control = _item.PopupControl;
                form.ClientSize = control.Size;
                control.Dock = DockStyle.Fill;
                control.OwnerEdit = this;
                form.Controls.Add(control);
                // The control outlives the popup (the next one shows it again).
                form.FormClosing += (s, e) => { form.Controls.Remove(control); control.OwnerEdit = null; };
                _item.RaisePopup(this);
            }
        }

        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e) => HiddenEditor?.Invoke(this, EventArgs.Empty);

        private void OnGridCurrentCellChanged(object sender, EventArgs e)
        {
            if (_syncGrid > 0) return;
            var cell = GridControl.Grid.CurrentCell;
            if (cell == null) return;
            _focusedColumn = ColumnOf(cell.ColumnIndex);
            FocusedRowHandle = HandleOf(cell.RowIndex);
        }

        // A row header click focuses its row, as a click into its cells does (Mono's grid raises no
        // row header click and keeps its current cell).
        private void OnGridMouseDown(object sender, MouseEventArgs e)
        {
            var hit = GridControl.Grid.HitTest(e.X, e.Y);
            if (hit.Type == DataGridViewHitTestType.RowHeader) FocusedRowHandle = HandleOf(hit.RowIndex);
        }

        private void OnGridSelectionChanged(object sender, EventArgs e)
        {
            if (_syncGrid > 0 || !OptionsSelection.MultiSelect) return;
            _selected.Clear();
            foreach (DataGridViewRow r in GridControl.Grid.SelectedRows) if (IsValidRowHandle(HandleOf(r.Index))) _selected.Add(HandleOf(r.Index));
            foreach (DataGridViewCell c in GridControl.Grid.SelectedCells) if (IsValidRowHandle(HandleOf(c.RowIndex))) _selected.Add(HandleOf(c.RowIndex));
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        // A header click sorts by its column alone before the MouseUp handlers (Mono's grid raises
        // the click first), which may undo that; the rows follow after them.
        private void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            var c = ColumnOf(e.ColumnIndex);
            if (c == null || e.Button != MouseButtons.Left || c.OptionsColumn.AllowSort == DefaultBoolean.False || IsSizingState || IsDraggingState) return;
            // A left click on a header here always sorts by that column alone, dropping the sort
            // of every column that is not grouped. An ascending column turns descending, and any
            // other turns ascending. In DevExpress, Shift+click adds the column to the existing
            // sort and Ctrl+click clears its sort.
            var order = c.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            foreach (var other in Columns) if (other != c && other.GroupIndex < 0) { other.SortIndex = -1; other.SortOrder = ColumnSortOrder.None; }
            c.SortOrder = order;
            c.SortIndex = 0;
            _sortClicked = c;
        }

        internal override void OnMouseUpDone()
        {
            if (_sortClicked == null) return;
            _sortClicked = null;
            RefreshData();
        }

        private void OnColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (_syncGrid > 0) return;
            foreach (DataGridViewColumn col in GridControl.Grid.Columns)
                if (col.Tag is GridColumn c) c.VisibleIndex = col.DisplayIndex;
            ColumnPositionChanged?.Invoke(this, EventArgs.Empty);
            RaiseLayout();
        }

        /// <summary>A column the user widened or narrowed keeps its new width.</summary>
        private void OnColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (_syncGrid > 0 || !(e.Column.Tag is GridColumn c)) return;
            c.Width = e.Column.Width;
            RaiseLayout();
        }

        internal virtual void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e) { }

        private void SyncGridFocus()
        {
            var g = GridControl?.Grid;
            if (g == null || _syncGrid > 0) return;
            _syncGrid++;
            try
            {
                var row = GridRowOf(_focusedRowHandle);
                if (!IsValidRowHandle(_focusedRowHandle) || g.Columns.Count == 0 || row < 0 || g.RowCount <= row) { g.ClearSelection(); return; }
                var colIndex = _focusedColumn != null ? g.Columns.Cast<DataGridViewColumn>().FirstOrDefault(x => x.Tag == _focusedColumn)?.Index ?? 0 : (g.CurrentCell?.ColumnIndex ?? 0);
                var first = g.Columns.Cast<DataGridViewColumn>().FirstOrDefault(x => x.Visible)?.Index ?? 0;
                var col = g.Columns[colIndex].Visible ? colIndex : first;
                // A cell the grid made current itself (a click, whose Ctrl or Shift selects rows) is
                // not made current again: that selects its row alone.
                if (g.CurrentCellAddress != new Point(col, row)) g.CurrentCell = g.Rows[row].Cells[col];
            }
            catch (InvalidOperationException) { }
            finally { _syncGrid--; }
        }

        private void SyncGridSelection()
        {
            var g = GridControl?.Grid;
            if (g == null || !OptionsSelection.MultiSelect) return;
            _syncGrid++;
            try
            {
                g.ClearSelection();
                foreach (var h in _selected) if (GridRowOf(h) >= 0 && GridRowOf(h) < g.RowCount) g.Rows[GridRowOf(h)].Selected = true;
            }
            finally { _syncGrid--; }
        }

        // Layout -----------------------------------------------------------------------------------
        /// <summary>Saves the columns' order, width, visibility and sorting and the find text as XML.</summary>
        public void SaveLayoutToStream(Stream stream, OptionsLayoutBase options)
        {
            // The options argument is ignored here. Every call writes the same set: each column's
            // name, field, widths, visible index, visibility, sorting and grouping, then
            // FindPanelVisible and ActiveFilterString, plus whatever SaveOptions adds. In
            // DevExpress, the OptionsLayoutBase passed in chooses which settings are stored.
            var prop = new Func<string, object, XElement>((n, v) => new XElement("property", new XAttribute("name", n), v));
            var root = new XElement("XtraSerializer", new XAttribute("version", "1.0"),
                prop("Columns", Columns.Select(c => new XElement("property", new XAttribute("name", "Item"),
                    prop("Name", c.Name ?? c.FieldName), prop("FieldName", c.FieldName), prop("Width", c.Width), prop("MinWidth", c.MinWidth),
                    prop("VisibleIndex", c.VisibleIndex), prop("Visible", c.Visible), prop("SortIndex", c.SortIndex), prop("SortOrder", c.SortOrder),
                    prop("GroupIndex", c.GroupIndex)))),
                prop("FindPanelVisible", FindPanelVisible), prop("ActiveFilterString", ActiveFilterString ?? ""));
            SaveOptions(root, prop);
            var doc = new XDocument(root);
            var writer = new StreamWriter(stream);
            doc.Save(writer);
            writer.Flush();
        }

        internal virtual void SaveOptions(XElement root, Func<string, object, XElement> prop) { }
        internal virtual void RestoreOptions(XElement root) { }

        /// <summary>
        /// The options argument is ignored here as well. ActiveFilterString is saved by
        /// SaveLayoutToStream but never read back, so a restored layout keeps the current filter
        /// string. In DevExpress, restoring a layout also restores the view's filter.
        /// </summary>
        public void RestoreLayoutFromStream(Stream stream, OptionsLayoutBase options)
        {
            XDocument doc;
            try { doc = XDocument.Load(stream); } catch (System.Xml.XmlException) { return; }
            string Get(XElement e, string n) => e?.Elements("property").FirstOrDefault(x => (string)x.Attribute("name") == n)?.Value;
            BeginUpdate();
            try
            {
                var columns = doc.Root?.Elements("property").FirstOrDefault(x => (string)x.Attribute("name") == "Columns");
                if (columns != null)
                    foreach (var item in columns.Elements("property"))
                    {
                        var c = Columns[Get(item, "FieldName") ?? Get(item, "Name")];
                        if (c == null) continue;
                        if (int.TryParse(Get(item, "Width"), out var w)) c.Width = w;
                        if (int.TryParse(Get(item, "SortIndex"), out var si)) c.SortIndex = si;
                        if (Enum.TryParse(Get(item, "SortOrder"), out ColumnSortOrder so)) c.SortOrder = so;
                        if (int.TryParse(Get(item, "GroupIndex"), out var gi)) c.GroupIndex = gi;
                        if (int.TryParse(Get(item, "VisibleIndex"), out var vi)) c.VisibleIndex = vi;
                        if (bool.TryParse(Get(item, "Visible"), out var v) && !v) c.Visible = false;
                    }
                if (bool.TryParse(Get(doc.Root, "FindPanelVisible"), out var fp)) FindPanelVisible = fp;
                RestoreOptions(doc.Root);
            }
            finally { EndUpdate(); }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    public class BaseViewInfo
    {
        public BaseViewInfo(BaseView view) { View = view; }
        public BaseView View { get; }
        public BaseAppearanceCollection PaintAppearance => View.Appearance;
    }
}
