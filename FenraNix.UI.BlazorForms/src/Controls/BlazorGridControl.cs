/*
 * Shows a paged, selectable data grid in Blazor on top of a DataSourceAdapter. Assigning
 * DataSource, or changing a column's layout, rebuilds the item layout (a table row or a multi-row
 * card grid, plus a details area). RefreshViewInfo then asks the adapter for a 50-row page,
 * settles the focused and selected rows against it and builds the row and cell snapshots that
 * rendering reads. Focus and selection set from outside are parked in pending fields until the
 * adapter can resolve them to index handles. Hotkeys, clicks, pagination and adapter
 * Refreshed/Reset events all end in that same rebuild path or in a plain re-render.
 */
#region using directives

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using FenraNix.UI.BlazorForms.Controls.Navigators;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components.Styles;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Utils;
using FenraNix.Utils;
using FenraNix.UI.BlazorForms.Resources;

#endregion

namespace FenraNix.UI.BlazorForms.Controls
{
    public partial class BlazorGridControl : ContainerControl, IGridControl, IResponsiveWebControl, IControlWithCleanupBindings
    {
        /// <summary>
        /// A grid column bound to one column descriptor. Changes to visibility, order, grouping,
        /// fixing, sizing or cell placement tell the owning grid to rebuild its layout. A caption
        /// change only re-renders. Sort changes are stored but start nothing. Each setter does
        /// nothing when the new value equals the old one, so assigning an unchanged value causes no
        /// rebuild.
        /// </summary>
        private class Column : IGridControlColumn, IGridControlColumnWithLayout
        {
            private string _caption;
            private bool _visible = true;
            /// <summary>
            /// Stored and reported, but PrepareItemLayout places columns by their order in the
            /// collection, not by this index.
            /// </summary>
            private int _visibleIndex = 0;
            /// <summary>
            /// A value below zero means the column is not grouped. Grouped columns get no table
            /// cell and instead feed the group header text built in PrepareViewData.
            /// </summary>
            private int _groupIndex = -1;
            private int _sortIndex = -1;
            private bool _sortDescending = false;
            private bool _fixed = false;
            private bool _autoSize = false;
            private int _width;

            /// <summary>
            /// Never null, because the constructor rejects null. Its Name is also how detail cells
            /// are matched to row cells.
            /// </summary>
            public IColumnDescriptor ColumnDescriptor { get; }
            public string Caption { get => _caption; set { if (_caption != value) { _caption = value; OnCaptionChanged(); } } }
            public bool Visible { get => _visible; set { if (_visible != value) { _visible = value; OnLayoutChanged(); } } }
            public int VisibleIndex { get => _visibleIndex; set { if (_visibleIndex != value) { _visibleIndex = value; OnLayoutChanged(); } } }
            public int GroupIndex { get => _groupIndex; set { if (_groupIndex != value) { _groupIndex = value; OnLayoutChanged(); } } }
            public string GroupInterval { get; set; }
            public int SortIndex { get => _sortIndex; set { if (_sortIndex != value) { _sortIndex = value; OnSortChanged(); } } }
            public bool SortDescending { get => _sortDescending; set { if (_sortDescending != value) { _sortDescending = value; OnSortChanged(); } } }
            public bool Fixed { get => _fixed; set { if (_fixed != value) { _fixed = value; OnLayoutChanged(); } } }
            public bool AutoSize { get => _autoSize; set { if (_autoSize != value) { _autoSize = value; OnLayoutChanged(); } } }
            public int Width { get => _width; set { if (_width != value) { _width = value; OnLayoutChanged(); } } }

            /// <summary>
            /// The four layout properties place the column in the card grid used in layout view.
            /// LayoutRow and LayoutColumn start at -1, which sends the column to the details area.
            /// The spans start at 1.
            /// </summary>
            public int LayoutRow { get => _layoutRow; set { if (_layoutRow != value) { _layoutRow = value; OnLayoutChanged(); } } }
            public int LayoutRowSpan { get => _layoutRowSpan; set { if (_layoutRowSpan != value) { _layoutRowSpan = value; OnLayoutChanged(); } } }
            public int LayoutColumn { get => _layoutColumn; set { if (_layoutColumn != value) { _layoutColumn = value; OnLayoutChanged(); } } }
            public int LayoutColumnSpan { get => _layoutColumnSpan; set { if (_layoutColumnSpan != value) { _layoutColumnSpan = value; OnLayoutChanged(); } } }

            /// <summary>
            /// Set and cleared only by ColumnCollection. A non-null owner marks the column as
            /// already belonging to a grid.
            /// </summary>
            internal BlazorGridControl Owner { get; set; }
            private int _layoutRow = -1;
            private int _layoutRowSpan = 1;
            private int _layoutColumn = -1;
            private int _layoutColumnSpan = 1;

            public Column(IColumnDescriptor columnDescriptor)
            {
                ColumnDescriptor = columnDescriptor ?? throw new ArgumentNullException(nameof(columnDescriptor));
            }
            private void OnLayoutChanged() => Owner?.OnLayoutChanged();
            private void OnSortChanged() { }
            private void OnCaptionChanged() => Owner?.StateHasChanged();

            public override string ToString() => ColumnDescriptor?.Name ?? "null";
        }
        /// <summary>
        /// Keeps the grid's columns. It attaches each inserted column to the grid and detaches each
        /// removed one, and every insert or remove triggers a layout rebuild.
        /// </summary>
        private class ColumnCollection : FenraNix.Collections.ObjectModel.ListCollection<Column>
        {
            private readonly BlazorGridControl _owner;

            public ColumnCollection(BlazorGridControl owner)
            {
                _owner = owner;
            }

            protected override void OnItemInserting(int index, Column item)
            {
                base.OnItemInserting(index, item);

                // Refuses a column that still has an owner, so a column cannot sit in two grids or
                // twice in one grid. Remove it first to move it.
                if (item.Owner != null)
                    throw new InvalidOperationException();
            }
            protected override void OnItemInserted(int index, Column item)
            {
                base.OnItemInserted(index, item);

                // Owner is set only after the insert succeeds, so the column's own change
                // notifications reach this grid from then on.
                item.Owner = _owner;

                _owner.OnLayoutChanged();
            }
            protected override void OnItemRemoved(int index, Column item)
            {
                base.OnItemRemoved(index, item);

                item.Owner = null;
                _owner.OnLayoutChanged();
            }
        }
        /// <summary>
        /// An immutable window of rows for one page. FirstRowIndex and RowCount are absolute
        /// adapter indexes. RowCount is smaller than PageSize only on a short last page.
        /// </summary>
        private class PageInfo
        {
            public int PageIndex { get; }
            public int PageCount { get; }
            public int PageSize { get; }

            public int FirstRowIndex { get; }
            public int RowCount { get; }

            public PageInfo(int pageIndex, int pageCount, int pageSize, int firstRowIndex, int rowCount)
            {
                PageIndex = pageIndex;
                PageCount = pageCount;
                PageSize = pageSize;
                FirstRowIndex = firstRowIndex;
                RowCount = rowCount;
            }

            /// <summary>
            /// Half-open range check. For FirstRowIndex 50 and RowCount 50, indexes 50 to 99 pass
            /// and 100 fails. An empty page accepts nothing.
            /// </summary>
            public bool HasRowIndex(int index) => index >= FirstRowIndex && index < FirstRowIndex + RowCount;
        }
        /// <summary>
        /// The result of PrepareItemLayout, read by rendering and by PrepareViewData. Columns
        /// mirrors the grid's columns at build time. Groups and ItemCells refer to columns by
        /// position in that list.
        /// </summary>
        private class ItemLayout
        {
            public bool IsLayoutView { get; set; }
            /// <summary>
            /// True when layout view is not set but was switched on because the browser window is
            /// narrow. OnBrowserWindowSizeChanged uses this to switch it back off.
            /// </summary>
            public bool IsForcedLayoutView { get; set; }
            public bool IsSelectedColumnVisible { get; set; }

            public bool HasDetails => DetailsColumns.Count > 0;
            public bool HasExpandDetailsButton { get; set; }

            public List<Column> Columns { get; set; }
            public List<(Column Column, int ColumnIndex)> Groups { get; set; }
            public int TableColumnCount { get; set; }
            /// <summary>
            /// Adds the checkbox column and the expand-details column when shown, and one
            /// placeholder column when no data columns exist. So three data columns with both
            /// extras gives 5, and zero data columns with no extras gives 1.
            /// </summary>
            public int TotalTableColumnCount => TableColumnCount + (IsSelectedColumnVisible ? 1 : 0) + (HasExpandDetailsButton ? 1 : 0) + (TableColumnCount == 0 ? 1 : 0);
            public IList<string> TableColumnWidths { get; set; }

            public bool IsMultiRowItem => ItemRowCount > 1;
            /// <summary>
            /// No visible column has a cell position in layout view, so each item shows only its
            /// details block and no expand button.
            /// </summary>
            public bool IsDetailsOnly => ItemRowCount == 0 && DetailsColumns.Count > 0;
            public int ItemRowCount { get; set; }
            /// <summary>
            /// Counts the details block as one extra row when any columns go to details.
            /// </summary>
            public int TotalItemRowCount => ItemRowCount + (DetailsColumns.Count > 0 ? 1 : 0);
            /// <summary>
            /// Indexed [table column, item row], not [row, column].
            /// </summary>
            public ItemLayoutCell[,] ItemCells { get; set; }
            public List<Column> DetailsColumns { get; set; } = new List<Column>();
        }
        /// <summary>
        /// One slot of the item grid. A default-initialised cell means "no column here", because
        /// ColumnIndex is stored shifted up by one.
        /// </summary>
        private struct ItemLayoutCell
        {
            private int _columnIndex;
            private bool _skip;

            /// <summary>
            /// Only an empty slot covered by another column's span is skipped. A slot where a
            /// column starts keeps rendering even if a span also covers it.
            /// </summary>
            public bool Skip { get => _skip && _columnIndex == 0; set => _skip = value; }
            /// <summary>
            /// Stored as value + 1, so a new struct reads -1 and setting 0 stores 1.
            /// </summary>
            public int ColumnIndex { get => _columnIndex - 1; set => _columnIndex = value + 1; }
            public int ColumnSpan { get; set; }
            public int RowSpan { get; set; }
        }
        /// <summary>
        /// A snapshot of one displayed row: its adapter handle, its focus, selection and error
        /// state, its group header text, and one cell per grid column.
        /// </summary>
        private class RowInfo
        {
            public DataSourceItemHandle Handle { get; }
            public int Index => Handle.Index;
            public object RowData => Handle.Item;

            public bool IsFocused { get; set; }
            public bool IsSelected { get; set; }

            public string GroupText { get; set; }
            public bool HasError { get; set; }
            public IList<CellInfo> Cells { get; } = new List<CellInfo>();

            public RowInfo(int index, object rowData)
                => Handle = new DataSourceItemHandle(index, rowData);

            /// <summary>
            /// Value equality over handle, focus, selection, error and cells lets PrepareViewData
            /// skip re-rendering when a rebuilt page matches the last one. GroupText takes no part
            /// in it.
            /// </summary>
            private bool Equals(RowInfo other) => Equals(Handle, other.Handle) && IsFocused.Equals(other.IsFocused) && IsSelected.Equals(other.IsSelected) && HasError.Equals(other.HasError) && Cells.SequenceEqual(other.Cells);
            public override bool Equals(object obj) => obj != null && (ReferenceEquals(this, obj) || obj.GetType() == GetType() && Equals((RowInfo)obj));
            /// <summary>
            /// Only the handle feeds the hash, which stays consistent with Equals because equal
            /// rows have equal handles.
            /// </summary>
            public override int GetHashCode() => Handle.GetHashCode();
        }
        /// <summary>
        /// A snapshot of one cell's content for one row and column. Equality compares the row's
        /// handle, the same column object and the content through
        /// ColumnDescriptorHelper.EqualsCells.
        /// </summary>
        private class CellInfo
        {
            public RowInfo Row { get; }
            public Column Column { get; }
            public UICell Content { get; }

            public CellInfo(RowInfo row, Column column, UICell content)
            {
                Row = row;
                Column = column;
                Content = content;
            }

            private bool Equals(CellInfo other) => Equals(Row.Handle, other.Row.Handle) && Equals(Column, other.Column) && ColumnDescriptorHelper.EqualsCells(Content, other.Content);
            public override bool Equals(object obj) => obj != null && (ReferenceEquals(this, obj) || obj.GetType() == GetType() && Equals((CellInfo)obj));
            /// <summary>
            /// The multiply binds tighter than the XOR, so the row hash is scaled by 397 before the
            /// column hash is mixed in.
            /// </summary>
            public override int GetHashCode() => Row.Handle.GetHashCode() * 397 ^ Column.GetHashCode();
        }

        public event EventHandler DataSourceChanged;
        public event EventHandler FocusedItemChanged;
        public event EventHandler SelectedItemsChanged;
        public event EventHandler<UIItemEventArgs> ItemClick;
        public event EventHandler CustomItemInsert;
        public event EventHandler<UIItemEventArgs> CustomItemDelete;
        public event EventHandler CustomColumnsCustomization;
        public event EventHandler<GridColumnSortEventArgs> ColumnSort;

        private readonly ColumnCollection _columns;
        private DataSourceAdapter _dataSourceAdapter;
        /// <summary>
        /// The last value given to DataSource. The getter prefers it over the adapter's own
        /// DataSource.
        /// </summary>
        private object _pendingDataSource;
        private IItemStateStyleProvider _itemStateStyleProvider;

        private ItemLayout _itemLayout;

        /// <summary>
        /// Only a value that is itself a DataSourceAdapter becomes the grid's adapter (see
        /// OnDataSourceChanged). Any other value is kept and returned, but no adapter drives the
        /// grid.
        /// </summary>
        public object DataSource
        {
            get
            {
                var value = _pendingDataSource;
                if (value == null)
                {
                    var adapter = _dataSourceAdapter;
                    if (adapter == null)
                        return null;

                    value = adapter.DataSource;
                }

                return value;
            }
            set
            {
                // Compared by reference for objects, so setting the same instance again is
                // ignored.
                if (DataSource != value)
                {
                    // Clearing the adapter first unsubscribes its events before the new value is
                    // looked at.
                    DataSourceAdapter = null;
                    _pendingDataSource = value;

                    OnDataSourceChanged();
                }
            }
        }
        /// <summary>
        /// Swaps the Refreshed and Reset subscriptions when the adapter instance changes. Setting
        /// the same instance again keeps the existing subscriptions and adds no duplicates.
        /// </summary>
        private DataSourceAdapter DataSourceAdapter
        {
            get => _dataSourceAdapter;
            set
            {
                if (!ReferenceEquals(_dataSourceAdapter, value))
                {
                    if (_dataSourceAdapter != null)
                    {
                        _dataSourceAdapter.Refreshed -= OnDataSourceAdapterRefreshed;
                        _dataSourceAdapter.Reset -= OnDataSourceAdapterReset;
                    }

                    _dataSourceAdapter = value;

                    if (_dataSourceAdapter != null)
                    {
                        _dataSourceAdapter.Refreshed += OnDataSourceAdapterRefreshed;
                        _dataSourceAdapter.Reset += OnDataSourceAdapterReset;
                    }
                }
            }
        }
        public IList<IGridControlColumn> Columns { get; }

        /// <summary>
        /// While an assigned item is still being resolved to a handle, the getter returns that
        /// item, so a caller reads back what it just set.
        /// </summary>
        public object FocusedItem
        {
            get
            {
                var value = _focusedRowPending;
                if (value == null)
                {
                    var handle = _focusedItemHandle;
                    if (handle == null)
                        return null;

                    value = handle.Item;
                }

                return value;
            }
            set => SetFocusedRow(value);
        }
        /// <summary>
        /// The resolved focus: an adapter index and its item. Null when nothing is focused.
        /// </summary>
        private DataSourceItemHandle _focusedItemHandle;
        /// <summary>
        /// An item assigned through FocusedItem that has not been resolved yet. SetFocusedRow
        /// clears it once the adapter answers. If the adapter is not initialised yet,
        /// RefreshFocusedRowAsync consumes it later.
        /// </summary>
        private object _focusedRowPending;

        /// <summary>
        /// Returns pending items first, then the stored selection. With nothing selected and a
        /// select mode other than None, the focused item counts as the selection, so a caller
        /// always gets at least the focused row in those modes.
        /// </summary>
        public IList SelectedItems
        {
            get => _selectionPending ?? (_selection.Count > 0 ? _selection.Items :
                       _focusedItemHandle != null && SelectMode != GridControlSelectMode.None ? new[] { _focusedItemHandle.Item } :
                       Array.Empty<object>()
                   );
            set => SetSelectedRows(value);
        }
        /// <summary>
        /// Items assigned through SelectedItems that are waiting to be matched to handles. It plays
        /// the same role as _focusedRowPending.
        /// </summary>
        private IList _selectionPending;

        /// <summary>
        /// The fixed page size. RefreshPageInfo and the focus fallbacks use it to turn a row index
        /// into a page, for example index 137 / 50 is page 2.
        /// </summary>
        private readonly int _pageRowCount = 50;
        private readonly PaginationControl _pagination = new PaginationControl();
        /// <summary>
        /// An empty page with 0 pages until the first RefreshPageInfo runs.
        /// </summary>
        private PageInfo _currentPage = new PageInfo(0, 0, 50, 0, 0);
        private IList<RowInfo> _currentViewRows = new List<RowInfo>();
        /// <summary>
        /// False while the data source changes or while RefreshViewInfo rebuilds. RefreshItems
        /// returns early then, so it cannot work on a half-built page.
        /// </summary>
        private bool _currentViewReady = true;
        /// <summary>
        /// Selected rows keyed by adapter index, each with its item.
        /// </summary>
        readonly DataSourceItemHandleSet _selection = new DataSourceItemHandleSet();
        /// <summary>
        /// Row indexes whose details are toggled one at a time. They are absolute indexes, so they
        /// follow positions, not items.
        /// </summary>
        private readonly HashSet<int> _expandedDetailsRowIndexes = new HashSet<int>();
        /// <summary>
        /// The state of the header's expand-all button. Toggling it clears the per-row set above.
        /// </summary>
        private bool _expandedAllDetails = false;

        /// <summary>
        /// Icon markup built lazily on first use and shared by the header button and every row
        /// button.
        /// </summary>
        private HtmlImage _expandDetailsImage;
        private HtmlImage _collapseDetailsImage;

        public bool FindPanelVisible { get; set; }

        public bool AutoCollapseGroups { get; set; }
        public string FindFilterText { get; set; }
        public string FilterExpression { get; set; }
        public bool AllowSorting { get; set; }
        public bool ReadOnly { get; set; }
        public bool AllowEditItems { get; set; }
        public bool AllowEditCollection { get; set; }
        public bool LayoutView { get; set; }
        public GridControlSelectMode SelectMode { get; set; }
        public bool ColumnHeadersVisible { get; set; }

        /// <summary>
        /// The checkbox column shows in every select mode except CellSelect and RowSelect. That
        /// includes the default branch and so any other mode.
        /// </summary>
        private bool HasSelectedColumn => SelectMode switch
        {
            GridControlSelectMode.CellSelect => false,
            GridControlSelectMode.RowSelect => false,
            _ => true
        };

        public ContextMenuSource ItemMenu { get; set; }

        public IItemStateStyleProvider ItemStateStyleProvider
        {
            get => _itemStateStyleProvider;
            set => SetValue(ref _itemStateStyleProvider, value);
        }

        public SearchBarControl SearchBar { get; set; }

        /// <summary>
        /// Columns gives outside callers a view of the internal collection typed as
        /// IGridControlColumn, so adding through it runs the same ownership checks.
        /// </summary>
        public BlazorGridControl()
        {
            _columns = new ColumnCollection(this);
            Columns = _columns.ToCastList<Column, IGridControlColumn>();

            // The pagination control sends page requests back into OnGoToPage and is rendered as a
            // child of the grid.
            _pagination.GoToPageAction = OnGoToPage;
            Children.Add(_pagination);
        }
        /// <summary>
        /// Only raises CustomColumnsCustomization. With no handler attached, nothing happens.
        /// </summary>
        public void ShowDesigner()
        {
            CustomColumnsCustomization?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes one header tr for each item row. Spanned slots are left out, and slots without a
        /// column get an empty th so the grid keeps its shape. The checkbox and expand-details
        /// headers appear only in the first tr, with a rowspan that covers the others.
        /// </summary>
        private void RenderColumnsHeader(DynamicRenderTreeBuilder builder)
        {
            for (var i = 0; i < _itemLayout.ItemRowCount; i++)
            {
                builder.OpenElement("tr");

                #region Selected

                if (_itemLayout.IsSelectedColumnVisible && i == 0)
                    RenderSelectedColumnHeader(builder);

                for (var j = 0; j < _itemLayout.TableColumnCount; j++)
                {
                    // ItemCells is indexed column first, so j picks the table column and i the
                    // item row.
                    ref var cell = ref _itemLayout.ItemCells[j, i];
                    // Skip is true only for empty slots covered by a span, so leaving them out
                    // keeps the colspan and rowspan of the starting cell correct.
                    if (cell.Skip)
                        continue;

                    var column = cell.ColumnIndex >= 0 ? _itemLayout.Columns[cell.ColumnIndex] : null;
                    builder.OpenElement("th");

                    // Attributes
                    if (cell.ColumnSpan > 1)
                        builder.AddAttribute("colspan", cell.ColumnSpan.ToString());
                    if (cell.RowSpan > 1)
                        builder.AddAttribute("rowspan", cell.RowSpan.ToString());
                    // When users may customise the layout, the browser's context menu is turned
                    // off on header cells, and the mouse-up goes to OnMenu, which reacts only to
                    // the right button.
                    if (BlazorFormsSettings.Current.AllowUserToCustomizeLayout)
                    {
                        builder.AddAttribute("oncontextmenu", "return false");
                        builder.AddMouseEvent("onmouseup", OnMenu);
                        builder.AddEventStopPropagationAttribute("onmouseup");
                    }

                    // Content
                    if (column != null)
                        builder.AddContent(column.Caption);

                    // End
                    builder.CloseElement();
                }

                #endregion

                #region ExpandDetails

                if (_itemLayout.HasExpandDetailsButton && i == 0)
                    RenderExpandDetailsColumnHeader(builder);

                #endregion

                builder.CloseElement();
            }
        }
        /// <summary>
        /// Renders the details block as a two-column table: the caption in a 140px column and the
        /// value in the rest. A click on a caption selects and clicks the row like a normal cell
        /// does.
        /// </summary>
        private void RenderDetailContent(DynamicRenderTreeBuilder builder, RowInfo row)
        {
            builder.OpenElement("table");
            builder.AddAttribute("class", "table");

            #region Colspan

            builder.OpenElement("colgroup");
            builder.OpenElement("col");
            builder.AddAttribute("style", "width: 140px;");
            builder.CloseElement();

            builder.OpenElement("col");
            builder.AddAttribute("style", "width: 100%;");
            builder.CloseElement();

            builder.CloseElement();

            #endregion

            builder.OpenElement("tbody");

            for (var i = 0; i < _itemLayout.DetailsColumns.Count; i++)
            {
                var column = _itemLayout.DetailsColumns[i];

                builder.OpenElement("tr");

                #region Column

                builder.OpenElement("td");
                builder.AddMouseEvent("onclick", e => OnRowClick(row, e));
                builder.AddEventStopPropagationAttribute("onclick");
                builder.AddContent(column.Caption);
                builder.CloseElement();

                #endregion

                #region Value

                builder.OpenElement("td");

                // The row's cell is found by descriptor name, not by position. If no cell matches,
                // the value cell is left empty.
                var cell = row.Cells.FirstOrDefault(x => x.Column.ColumnDescriptor.Name == column.ColumnDescriptor.Name);
                if (cell != null)
                    RenderCellContent(builder, cell);

                builder.CloseElement();

                #endregion

                builder.CloseElement();
            }

            builder.CloseElement();

            builder.CloseElement();
        }
        private void RenderSelectedColumnHeader(DynamicRenderTreeBuilder builder)
        {
            // The header box is checked only when the page has rows and every one of them is
            // selected. An empty page shows it unchecked.
            var checkBoxState = _currentViewRows.Count > 0 && _currentViewRows.All(x => x.IsSelected);

            builder.OpenElement("th");
            if (_itemLayout.ItemRowCount > 1)
                builder.AddAttribute("rowspan", _itemLayout.ItemRowCount.ToString());

            // Index -1 makes the id "row-all-selected" instead of a per-row id.
            RenderCheckBox(builder, -1, checkBoxState, OnSelectAllToggle);

            builder.CloseElement();
        }
        /// <summary>
        /// The row's selection checkbox. Its rowspan covers every item row plus the details row
        /// when details are expanded, so two item rows with open details give rowspan 3.
        /// </summary>
        private void RenderSelectedColumnCell(DynamicRenderTreeBuilder builder, RowInfo row, bool hasDetails)
        {
            // The expand-details cell does not add the details row to its rowspan, so the two
            // extra columns end at different heights when details are open.
            var rowspan = _itemLayout.ItemRowCount + (hasDetails ? 1 : 0);

            builder.OpenElement("td");
            if (rowspan > 1)
                builder.AddAttribute("rowspan", rowspan.ToString());

            RenderDataStateAttributes(builder, row);

            RenderCheckBox(builder, row.Index, row.IsSelected, () => OnRowSelectToggle(row));

            builder.CloseElement();
        }
        private void RenderExpandDetailsColumnHeader(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("th");
            if (_itemLayout.ItemRowCount > 1)
                builder.AddAttribute("rowspan", _itemLayout.ItemRowCount.ToString());
            builder.AddAttribute(CssClasses.CellIcon);

            builder.OpenElement("a");
            builder.AddEmptyHrefAttribute();
            builder.AddAttribute("onclick", (Action)OnToggleRowsDetails);
            builder.AddEventStopPropagationAttribute("onclick");

            // Shows the expand icon while expand-all is off and the collapse icon while it is on.
            // The markup is cached in the shared fields.
            var image = !_expandedAllDetails
                ? _expandDetailsImage ?? (_expandDetailsImage = BlazorFormsTypeConverter.GetImageMarkup(UIPlatformIcons.ExpandMore))
                : _collapseDetailsImage ?? (_collapseDetailsImage = BlazorFormsTypeConverter.GetImageMarkup(UIPlatformIcons.ExpandLess));
            BlazorRenderHelper.RenderImage(builder, image);

            builder.CloseElement(); // a
            builder.CloseElement(); // th
        }
        /// <summary>
        /// Each row's toggle for its own details. hasDetails tells whether the details are
        /// currently open and picks the collapse icon if so.
        /// </summary>
        private void RenderExpandDetailsColumnCell(DynamicRenderTreeBuilder builder, RowInfo row, bool hasDetails)
        {
            builder.OpenElement("td");
            if (_itemLayout.ItemRowCount > 1)
                builder.AddAttribute("rowspan", _itemLayout.ItemRowCount.ToString());
            builder.AddAttribute(CssClasses.CellIcon);

            builder.OpenElement("a");
            builder.AddEmptyHrefAttribute();
            builder.AddAttribute("onclick", (Action)(() => OnToggleRowDetails(row)));
            builder.AddEventStopPropagationAttribute("onclick");

            var image = !hasDetails
                ? _expandDetailsImage ?? (_expandDetailsImage = BlazorFormsTypeConverter.GetImageMarkup(UIPlatformIcons.ExpandMore))
                : _collapseDetailsImage ?? (_collapseDetailsImage = BlazorFormsTypeConverter.GetImageMarkup(UIPlatformIcons.ExpandLess));
            BlazorRenderHelper.RenderImage(builder, image);

            builder.CloseElement(); // a
            builder.CloseElement(); // td
        }

        private void RenderCheckBox(DynamicRenderTreeBuilder builder, int index, bool selected, Action toggleAction)
        {
            // Ids are built through GetChildId, so checkboxes are unique per grid, and the label's
            // for attribute makes the whole label toggle the input.
            var id = GetChildId("row" + (index == -1 ? "-all" : index.ToString()) + "-selected");

            builder.OpenElement("div");
            builder.AddAttribute("class", "custom-control custom-checkbox");

            builder.OpenElement("input");
            builder.AddAttribute("type", "checkbox");
            builder.AddAttribute("tabindex", "-1"); // Disable tab-order
            builder.AddAttribute("class", "custom-control-input");
            builder.AddAttribute("id", id);
            if (selected)
                builder.AddAttribute("checked", string.Empty);
            else
                builder.Skip();
            builder.AddAttribute("onclick", toggleAction);
            builder.CloseElement();

            builder.OpenElement("label");
            builder.AddAttribute("class", "custom-control-label");
            builder.AddAttribute("for", id);
            builder.CloseElement();

            builder.CloseElement();
        }
        /// <summary>
        /// Draws a 3px coloured left border for rows the style provider marks with a data-state
        /// colour. It adds nothing when no provider is set or when the colour is null or the
        /// default.
        /// </summary>
        private void RenderDataStateAttributes(DynamicRenderTreeBuilder builder, RowInfo row)
        {
            var dataStateColor = ItemStateStyleProvider?.GetDataStateColor(row.RowData);
            if (dataStateColor == null || dataStateColor.Value.IsDefault)
                return;

            var platform = VisualController.Platform;
            var color = platform.StyleManager.ResolveColor(dataStateColor.Value);
            builder.AddAttribute("style", "border-left: 3px solid " + color.ToHexRgb());
        }

        /// <summary>
        /// Reloads the visible page after the adapter's data may have changed, without changing the
        /// page. It is async void, so callers cannot wait for it and exceptions are not returned to
        /// them.
        /// </summary>
        public async void RefreshItems()
        {
            // Returns early while the view is not ready, so it never overlaps a rebuild or runs
            // before the first data source setup ends.
            if (!_currentViewReady)
                return;

            var adapter = _dataSourceAdapter;
            if (adapter == null)
                return;

            // Drops the adapter's cached values so the reads below see current data.
            adapter.ClearCache();

            var current = _currentPage;
            // On the last page, a different row count means rows were added or removed at the end.
            // Example: page index 2 of 3 with rows 100 to 119 and the adapter now at 125 rows, so
            // 120 != 125 and a full rebuild follows.
            if (current.PageIndex + 1 == current.PageCount && current.FirstRowIndex + current.RowCount != adapter.RowCount)
            {
                RefreshViewInfo();
            }
            else
            {
                // If another read is already under way, this refresh is dropped and not queued.
                if (adapter.IsPreparing)
                    return;

                // Check rows count
                var oldCount = adapter.RowCount;
                // Reading the current window can also change the adapter's row count. Any change
                // is treated as a structural change and sent to the full rebuild.
                await adapter.PrepareToReadAsync(current.FirstRowIndex, current.RowCount);
                var newCount = adapter.RowCount;
                if (oldCount != newCount)
                {
                    OnDataSourcePrepared();
                    return;
                }

                // Focus is kept on the current page here, because the page itself does not move in
                // this path.
                var focusedRowChanged = await RefreshFocusedRowAsync(true);
                var selectedRowsChanged = await RefreshSelectedRowsAsync();

                // Re-renders only when the rebuilt rows differ by value or focus or selection
                // moved. The change events are raised after that render.
                if (PrepareViewData() || focusedRowChanged || selectedRowsChanged)
                    StateHasChanged();

                if (focusedRowChanged) OnFocusedRowChanged();
                if (selectedRowsChanged) OnSelectedRowsChanged();
            }
        }
        public void Refresh() => StateHasChanged();

        #region Actions

        /// <summary>
        /// Resolves an item to a handle and focuses it. The item is shown as pending right away,
        /// and the lookup starts near the currently focused index.
        /// </summary>
        private async void SetFocusedRow(object rowData)
        {
            // Null is ignored, so focus cannot be cleared through FocusedItem.
            if (rowData == null)
                return;

            if (!Equals(_focusedItemHandle?.Item, rowData))
            {
                _focusedRowPending = rowData;

                var adapter = _dataSourceAdapter;
                // Before the adapter is initialised, the pending item stays in place and
                // RefreshFocusedRowAsync consumes it in the next rebuild.
                if (adapter?.IsInitialized == true)
                {
                    try
                    {
                        var handle = await adapter.FindRowHandleAsync(rowData, _focusedItemHandle?.Index ?? -1);
                        // Applying the handle starts RefreshViewInfo. Exceptions thrown here are
                        // swallowed so the finally block still clears the pending item. A null
                        // handle means the item was not found, and focus stays as it was.
                        try { SetFocusedRow(handle); }
                        catch { }
                    }
                    finally
                    {
                        _focusedRowPending = null;
                    }
                }
            }
        }
        /// <summary>
        /// Applies a handle that is already resolved. The forced flag makes RefreshViewInfo scroll
        /// to the row and raise FocusedItemChanged even when the item stays the same. That is how a
        /// row on another page comes into view.
        /// </summary>
        private void SetFocusedRow(DataSourceItemHandle handle)
        {
            if (handle != null && !Equals(handle, _focusedItemHandle))
            {
                _focusedItemHandle = handle;
                RefreshViewInfo(forceFocusedRowChanged: true);
            }
        }

        /// <summary>
        /// Turns a list of items into selected handles. The list is first compared with the current
        /// selection as a set, so order and duplicates do not count and an equal set does nothing.
        /// </summary>
        private async void SetSelectedRows(IList value)
        {
            if (value == null)
                return;
            // The same list instance the selection already exposes counts as no change.
            if (ReferenceEquals(_selection.Items, value))
                return;

            // Duplicates collapse here. For example [a, a, b] becomes {a, b} and is compared with
            // a selection of two items.
            var values = new HashSet<object>(value.Count);
            for (var i = 0; i < value.Count; i++)
                values.Add(value[i]);
            if (values.Count == _selection.Count)
            {
                var equal = true;
                foreach (var item in _selection.Items)
                {
                    if (!values.Contains(item))
                    {
                        equal = false;
                        break;
                    }
                }

                if (equal)
                    return;
            }

            // The list is exposed as SelectedItems while it waits. Without an initialised adapter
            // it stays pending for RefreshSelectedRowsAsync.
            _selectionPending = value;

            var adapter = _dataSourceAdapter;
            if (adapter?.IsInitialized == true)
            {
                try
                {
                    var handles = await adapter.FindRowHandlesAsync(values, _focusedItemHandle?.Index ?? -1);
                    // When nothing was selected and nothing was found, no refresh and no event
                    // happen.
                    if (_selection.Count > 0 || handles.Length > 0)
                    {
                        try
                        {
                            // Replaces the whole selection. Items that cannot be found are dropped
                            // without notice. Exceptions from the refresh or from event handlers
                            // are swallowed.
                            _selection.ClearAndAddRange(handles);
                            RefreshViewInfo();
                            OnSelectedRowsChanged();
                        }
                        catch { }
                    }
                }
                finally
                {
                    _selectionPending = null;
                }
            }
        }

        private void OnFocusedRowChanged() => FocusedItemChanged?.Invoke(this, EventArgs.Empty);
        private void OnSelectedRowsChanged() => SelectedItemsChanged?.Invoke(this, EventArgs.Empty);

        #endregion

        #region Hotkeys

        /// <summary>
        /// Registers keys only while an adapter is attached. Space, Ctrl+A and the arrow keys are
        /// always offered. Enter, Insert, Delete and Ctrl+F are offered only when a handler or
        /// search bar can act on them.
        /// </summary>
        protected internal override IList<UIKey> GetHotkeys()
        {
            var result = new List<UIKey>();
            if (DataSourceAdapter != null)
            {
                result.Add(UIKey.Space);
                result.Add(UIKey.ControlA);
                if (SearchBar != null)
                    result.Add(UIKey.ControlF);
                if (ItemClick != null)
                    result.Add(UIKey.Enter);
                if (CustomItemInsert != null)
                    result.Add(UIKey.Insert);
                if (CustomItemDelete != null)
                    result.Add(UIKey.Delete);
                result.Add(UIKey.ArrowUp);
                result.Add(UIKey.ArrowDown);
            }
            return result;
        }
        /// <summary>
        /// Returns true when the grid handled the key. Keys it does not know go to the base
        /// control.
        /// </summary>
        protected internal override bool ProcessHotkey(UIKey hotkey)
        {
            switch (hotkey)
            {
                case UIKey.Enter: return OnEnter();
                case UIKey.Space: return OnSpace();
                case UIKey.ControlA: return OnCtrlA();
                case UIKey.ControlF: return OnCtrlF();
                case UIKey.ArrowUp: return OnArrowUpOrDown(false);
                case UIKey.ArrowDown: return OnArrowUpOrDown(true);
                case UIKey.Insert: return OnInsert();
                case UIKey.Delete: return OnDelete();

                default: return base.ProcessHotkey(hotkey);
            }
        }

        /// <summary>
        /// Claims Enter whenever an ItemClick handler exists, even with no focused row, in which
        /// case nothing is raised.
        /// </summary>
        private bool OnEnter()
        {
            if (DataSourceAdapter != null && ItemClick != null)
            {
                if (_focusedItemHandle != null)
                    ItemClick.Invoke(this, new UIItemEventArgs(_focusedItemHandle.Item));

                return true;
            }
            return false;
        }
        /// <summary>
        /// Toggles selection only when the focused row is on the visible page. The key is consumed
        /// either way.
        /// </summary>
        private bool OnSpace()
        {
            if (DataSourceAdapter != null && _focusedItemHandle != null)
            {
                var row = _currentViewRows.FirstOrDefault(x => x.Handle.Index == _focusedItemHandle.Index);
                if (row != null)
                    OnRowSelectToggle(row);

                return true;
            }
            return false;
        }
        private bool OnCtrlA()
        {
            if (DataSourceAdapter != null)
            {
                OnSelectAllToggle();
                return true;
            }
            return false;
        }
        private bool OnCtrlF()
        {
            if (SearchBar != null)
            {
                SearchBar.RequestFocus();
                return true;
            }

            return false;
        }
        /// <summary>
        /// Moves focus one row up or down across page edges. SetFocusedRow starts RefreshViewInfo,
        /// which derives the page from the new index.
        /// </summary>
        private bool OnArrowUpOrDown(bool down)
        {
            if (DataSourceAdapter != null)
            {
                var change = down ? 1 : -1;
                // With no focus the start index is 0, so Down focuses row 1 and Up gives -1, which
                // is rejected.
                var rowHandle = (_focusedItemHandle?.Index ?? 0) + change;
                // Moves beyond the first or last row are ignored, but the key still counts as
                // handled.
                if (rowHandle >= 0 && rowHandle < DataSourceAdapter.RowCount)
                {
                    var handle = DataSourceAdapter.GetRowHandle(rowHandle);
                    SetFocusedRow(handle);
                }

                return true;
            }

            return false;
        }
        private bool OnInsert()
        {
            if (DataSourceAdapter != null && CustomItemInsert != null)
            {
                CustomItemInsert.Invoke(this, EventArgs.Empty);

                return true;
            }
            return false;
        }
        /// <summary>
        /// Raises CustomItemDelete for the focused item, then calls RequestGoTo with the grid's Id.
        /// The key is consumed even with no focused row.
        /// </summary>
        private bool OnDelete()
        {
            if (DataSourceAdapter != null && CustomItemDelete != null)
            {
                if (_focusedItemHandle != null)
                {
                    CustomItemDelete.Invoke(this, new UIItemEventArgs(_focusedItemHandle.Item));
                    RequestGoTo(Id);
                }

                return true;
            }
            return false;
        }

        #endregion

        #region Select

        /// <summary>
        /// Rows outside the current page are refused. This guards against events from rows of a
        /// page that has already been replaced.
        /// </summary>
        private bool OnRowSelect(RowInfo row)
        {
            if (!_currentPage.HasRowIndex(row.Index))
                return false;

            SetFocusedRow(row.Handle);
            return true;
        }
        /// <summary>
        /// Only the primary mouse button (0) selects and raises ItemClick.
        /// </summary>
        private void OnRowClick(RowInfo row, MouseEventArgs e)
        {
            if (e.Button != 0) return;
            if (OnRowSelect(row))
                ItemClick?.Invoke(this, new UIItemEventArgs(row.Handle.Item));
        }
        /// <summary>
        /// Only the right mouse button (2) acts. It focuses the row first, so the menu's commands
        /// apply to that row, and the menu opens only if it has items.
        /// </summary>
        private void OnRowMenu(RowInfo row, MouseEventArgs e)
        {
            if (e.Button != 2) return;
            if (OnRowSelect(row))
            {
                if (ItemMenu?.Items.Count > 0)
                    Section?.AppContext.ShowContextMenuAsync(this, ItemMenu.Items);
            }
        }

        private void OnLinkEnter(CellInfo cell)
        {
            Section.ExecuteLinkAsync(cell.Content.Link);
        }
        /// <summary>
        /// Flips one row's selection and moves focus to it. The handle is set directly rather than
        /// through SetFocusedRow, so a single rebuild covers both changes.
        /// </summary>
        private void OnRowSelectToggle(RowInfo row)
        {
            if (!_currentPage.HasRowIndex(row.Index))
                return;

            row.IsSelected = !row.IsSelected;

            if (row.IsSelected)
                _selection.Add(row.Index, row.RowData);
            else
                _selection.Remove(row.Index);

            // FocusedItemChanged is forced only when the focus really moved to a different index.
            // SelectedItemsChanged is always forced.
            var fc = row.Index != _focusedItemHandle?.Index;
            _focusedItemHandle = row.Handle;
            RefreshViewInfo(forceFocusedRowChanged: fc, forceSelectedRowsChanged: true);
        }
        /// <summary>
        /// Selects the whole page, or clears it when every row on it is already selected. Only rows
        /// of the current page are touched.
        /// </summary>
        private void OnSelectAllToggle()
        {
            var state = _currentViewRows.Count > 0 && _currentViewRows.All(x => x.IsSelected);
            foreach (var row in _currentViewRows)
            {
                row.IsSelected = !state;

                if (row.IsSelected)
                    _selection.Add(row.Index, row.RowData);
                else
                    _selection.Remove(row.Index);
            }

            RefreshViewInfo(forceSelectedRowsChanged: true);
        }

        private void OnToggleRowsDetails()
        {
            _expandedAllDetails = !_expandedAllDetails;
            // Per-row overrides are cleared so that every row follows the new expand-all state.
            _expandedDetailsRowIndexes.Clear();

            StateHasChanged();
        }
        private void OnToggleRowDetails(RowInfo row)
        {
            // HashSet.Add returns false when the index is already there, so a second click removes
            // it. That turns the set into a toggle.
            if (!_expandedDetailsRowIndexes.Add(row.Index))
                _expandedDetailsRowIndexes.Remove(row.Index);

            StateHasChanged();
        }

        #endregion

        #region Menu

        /// <summary>
        /// Builds the header context menu on right-click. It holds a column chooser when a
        /// customisation handler exists, plus whatever the platform adds for this control.
        /// Section.ExecuteLinkAsync then shows it.
        /// </summary>
        private void OnMenu(MouseEventArgs e)
        {
            if (e.Button != 2) return;

            var menu = new UIMenu();

            if (CustomColumnsCustomization != null)
                menu.Items.Add(new UIMenuItem(Strings.BlazorGridControl_ColumnChooser, ShowDesigner));

            var itemMenu = BlazorFormsPlatform.Instance?.GetCustomControlMenu(this);
            if (itemMenu != null && itemMenu.Count > 0)
                menu.AddRange(itemMenu);

            Section?.ExecuteLinkAsync(menu);
        }

        #endregion

        #region Pagination

        /// <summary>
        /// The pagination control's callback. RefreshViewInfo treats a request for the current page
        /// as a normal refresh.
        /// </summary>
        private void OnGoToPage(int pageIndex)
        {
            RefreshViewInfo(pageIndex);
        }

        #endregion

        #region Data

        /// <summary>
        /// Disposes the adapter when the grid's bindings are cleaned up. The reference and its
        /// event subscriptions stay in place.
        /// </summary>
        [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
        void IControlWithCleanupBindings.CleanupBindings()
        {
            _dataSourceAdapter?.Dispose();
        }

        /// <summary>
        /// Blocks RefreshItems, adopts the new adapter if the value is one, rebuilds the layout
        /// (which starts initialisation or a refresh), and then raises DataSourceChanged.
        /// </summary>
        private void OnDataSourceChanged()
        {
            _currentViewReady = false;

            DataSourceAdapter = _pendingDataSource as DataSourceAdapter;
            OnLayoutChanged();

            DataSourceChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Called once initialisation ends, or when RefreshItems finds a changed row count. It
        /// always rebuilds from the focused row's page.
        /// </summary>
        private void OnDataSourcePrepared()
        {
            RefreshViewInfo();
        }

        /// <summary>
        /// A Refreshed signal from the adapter only re-renders from the current snapshots and reads
        /// no new data.
        /// </summary>
        private void OnDataSourceAdapterRefreshed(object sender, EventArgs e)
        {
            Refresh();
        }
        /// <summary>
        /// A reset marks the view not ready, re-renders that state, and then initialises the
        /// adapter again, which ends in a full rebuild.
        /// </summary>
        private void OnDataSourceAdapterReset(object sender, EventArgs e)
        {
            _currentViewReady = false;

            Refresh();
            PrepareDataSource();
        }

        /// <summary>
        /// Initialisation errors are swallowed and the rebuild runs anyway, so the grid still
        /// renders whatever the adapter can report.
        /// </summary>
        private async void PrepareDataSource()
        {
            try
            {
                await _dataSourceAdapter.InitializeAsync();
            }
            catch
            {
                // ignored
            }

            OnDataSourcePrepared();
        }
        /// <summary>
        /// The central rebuild. It reads the row count, picks the page, settles focus and
        /// selection, builds row snapshots, renders, scrolls and raises events. Any exception ends
        /// it quietly with the view marked ready again. It is async void and needs a non-null
        /// adapter.
        /// </summary>
        private async void RefreshViewInfo(int? goToPage = null, bool forceFocusedRowChanged = false, bool forceSelectedRowsChanged = false)
        {
            try
            {
                _currentViewReady = false;

                // For asynchronous adapters, the not-ready state is rendered before the awaits
                // below.
                if (_dataSourceAdapter.IsAsync)
                    StateHasChanged();

                var focusedRowChanged = false;
                var selectedRowsChanged = false;
                var scroll = false;

                // Explicit navigation: the requested page wins, and focus moves to that page's
                // first row if it lies elsewhere.
                if (goToPage != null && goToPage.Value != _currentPage.PageIndex)
                {
                    // The parameterless PrepareToReadAsync comes first because RefreshPageInfo
                    // reads adapter.RowCount. The windowed call then loads just the page's rows.
                    await _dataSourceAdapter.PrepareToReadAsync();
                    RefreshPageInfo(goToPage.Value);
                    await _dataSourceAdapter.PrepareToReadAsync(_currentPage.FirstRowIndex, _currentPage.RowCount);
                    focusedRowChanged = await RefreshFocusedRowAsync(true);
                    selectedRowsChanged = await RefreshSelectedRowsAsync();
                    scroll = true;
                }
                else
                {
                    // Focus-driven path: focus is settled first, and the page is the one that
                    // holds the focused index. For example index 137 selects page 137 / 50 = 2.
                    // With no focus, page 0 is used.
                    await _dataSourceAdapter.PrepareToReadAsync();
                    focusedRowChanged = await RefreshFocusedRowAsync();
                    RefreshPageInfo((_focusedItemHandle?.Index ?? 0) / _pageRowCount);
                    await _dataSourceAdapter.PrepareToReadAsync(_currentPage.FirstRowIndex, _currentPage.RowCount);
                    selectedRowsChanged = await RefreshSelectedRowsAsync();
                }

                PrepareViewData();
                _currentViewReady = true;

                StateHasChanged();

                // Scrolls to the focused row's element after the render, either after page
                // navigation or when focus was forced.
                if ((scroll || forceFocusedRowChanged) && _focusedItemHandle != null)
                    RequestGoTo(Id, GetRowId(_focusedItemHandle.Index));
                if (focusedRowChanged || forceFocusedRowChanged)
                    OnFocusedRowChanged();
                if (selectedRowsChanged || forceSelectedRowsChanged)
                    OnSelectedRowsChanged();
            }
            catch
            {
                // Ignored
                _currentViewReady = true;
            }
        }
        /// <summary>
        /// Clamps the requested page and computes the row window. For 120 rows, pageCount is (120 +
        /// 49) / 50 = 3, a request for 5 becomes 2, and the window is rows 100 to 119 (RowCount
        /// 20). With 0 rows there is one empty page.
        /// </summary>
        private void RefreshPageInfo(int currentPageIndex)
        {
            var rowCount = _dataSourceAdapter.RowCount;
            var pageCount = Math.Max(1, (rowCount + _pageRowCount - 1) / _pageRowCount);
            var pageIndex = Math.Max(0, Math.Min(pageCount - 1, currentPageIndex));
            var firstRowIndex = pageIndex * _pageRowCount;

            // Keeps the pagination control in step with the page that was chosen.
            _currentPage = new PageInfo(pageIndex, pageCount, _pageRowCount, firstRowIndex, Math.Min(firstRowIndex + _pageRowCount, rowCount) - firstRowIndex);

            _pagination.Current = _currentPage.PageIndex;
            _pagination.Count = _currentPage.PageCount;
        }
        /// <summary>
        /// Settles the focused handle after the data may have changed. It returns true when the
        /// focused item changed, and always true when a pending item was consumed. With
        /// currentPageOnly, focus is kept inside the current page.
        /// </summary>
        private async Task<bool> RefreshFocusedRowAsync(bool currentPageOnly = false)
        {
            // Refresh
            var changed = false;
            object expected;
            // A pending item takes priority. If it cannot be found, focus falls back to the
            // current page's first row, or to null when the adapter is empty.
            if (_focusedRowPending != null)
            {
                expected = _focusedRowPending;
                _focusedRowPending = null;

                var newHandle = await _dataSourceAdapter.FindRowHandleAsync(expected, _focusedItemHandle?.Index ?? -1).ConfigureAwait(false);
                _focusedItemHandle = newHandle ?? (_dataSourceAdapter.RowCount > 0 && _currentPage.PageIndex * _pageRowCount < _dataSourceAdapter.RowCount ? _dataSourceAdapter.GetRowHandle(_currentPage.PageIndex * _pageRowCount) : null);
                changed = true;
            }
            else
            {
                expected = _focusedItemHandle?.Item;

                // An existing handle is rechecked only when its index no longer holds its item.
                // Fallbacks then run in order: find the item elsewhere, keep the same index, step
                // back one index, then use the page's first row. For example, deleting focused row
                // 10 of 11 leaves index 10 invalid, so focus lands on 9.
                if (_focusedItemHandle == null || !_dataSourceAdapter.Exists(_focusedItemHandle.Index, _focusedItemHandle.Item))
                {
                    var newHandle = _focusedItemHandle?.Item != null ? await _dataSourceAdapter.FindRowHandleAsync(_focusedItemHandle.Item, _focusedItemHandle.Index) : null;
                    _focusedItemHandle = newHandle ??
                                        ( _focusedItemHandle != null && IsValidRowHandle(_focusedItemHandle.Index) ? _dataSourceAdapter.GetRowHandle(_focusedItemHandle.Index) : null ) ??
                                        ( _focusedItemHandle != null && IsValidRowHandle(_focusedItemHandle.Index - 1) ? _dataSourceAdapter.GetRowHandle(_focusedItemHandle.Index - 1) : null ) ??
                                        ( _dataSourceAdapter.RowCount > 0 && _currentPage.PageIndex * _pageRowCount < _dataSourceAdapter.RowCount ? _dataSourceAdapter.GetRowHandle(_currentPage.PageIndex * _pageRowCount) : null );
                }
            }

            // Current page
            if (currentPageOnly && _dataSourceAdapter.RowCount > 0)
            {
                // Forces focus onto the page's first row when it lies outside the page. That is
                // skipped for an empty adapter, where focus may stay null.
                if (_focusedItemHandle == null || !_currentPage.HasRowIndex(_focusedItemHandle.Index))
                    _focusedItemHandle = _dataSourceAdapter.GetRowHandle(_currentPage.PageIndex * _pageRowCount);
            }

            // End
            return changed || !Equals(_focusedItemHandle?.Item, expected);
        }
        /// <summary>
        /// Reconciles the selection with the current page. Returns true when pending items replaced
        /// it or when an entry was dropped.
        /// </summary>
        private async Task<bool> RefreshSelectedRowsAsync()
        {
            // Refresh
            var changed = false;

            if (_selectionPending != null)
            {
                var rows = _selectionPending;
                _selectionPending = null;

                // Pending items are searched from index 0. Items that are not found are dropped
                // without notice.
                var handles = await _dataSourceAdapter.FindRowHandlesAsync(rows.Cast<object>().ToHashSet(), 0);
                _selection.ClearAndAddRange(handles);
                changed = true;
            }
            else
            {
                // Each entry outside the page, or whose index no longer holds its item, is removed
                // and searched for again. It is re-added only if its new index is on the current
                // page. An entry that moves within the page does not count as a change.
                foreach (var rowIndex in _selection.Indexes)
                {
                    var rowData = _selection.GetItem(rowIndex);
                    if (!_currentPage.HasRowIndex(rowIndex) || !_dataSourceAdapter.Exists(rowIndex, rowData))
                    {
                        _selection.Remove(rowIndex);
                        var handle = await _dataSourceAdapter.FindRowHandleAsync(rowData, rowIndex);
                        if (handle != null && _currentPage.HasRowIndex(handle.Index))
                            _selection.Add(handle);
                        else
                            changed = true;
                    }
                }
            }

            // End
            return changed;
        }
        /// <summary>
        /// Builds the page's row snapshots and marks group headers. It returns true, and replaces
        /// _currentViewRows, only when the rows differ by value from the previous ones. Needs
        /// _itemLayout from PrepareItemLayout.
        /// </summary>
        private bool PrepareViewData()
        {
            var groups = _itemLayout.Groups;

            // Build rows
            var rows = new List<RowInfo>();
            for (var i = 0; i < _currentPage.RowCount; i++)
            {
                var row = CreateRow(_currentPage.FirstRowIndex + i);
                rows.Add(row);

                // Groups refer to cells by their position in the column list. This works because
                // CreateRow adds one cell per grid column in collection order, the same order
                // Groups was built from.
                if (groups.Count > 0)
                {
                    // A row starts a group when it is the page's first row or when any grouped
                    // value differs from the previous row's. Values are first mapped through the
                    // column's GroupInterval, so for example two dates in the same interval stay
                    // together.
                    var newGroup = i == 0 || groups.Any(x =>
                    {
                        var oldCell = row.Cells[x.ColumnIndex];
                        var oldColumn = oldCell.Column;
                        var oldValue = oldCell.Content.Value;
                        var newValue = rows[rows.Count - 2].Cells[x.ColumnIndex].Content.Value;

                        oldValue = DataSourceAdapter.GetCustomGroupingValue(oldColumn.ColumnDescriptor, oldColumn.GroupInterval, oldValue) ?? oldValue;
                        newValue = DataSourceAdapter.GetCustomGroupingValue(oldColumn.ColumnDescriptor, oldColumn.GroupInterval, newValue) ?? newValue;

                        return !Equals(oldValue, newValue);
                    });
                    // The header text joins the display value of each group level with " - ". It
                    // uses the custom interval display if there is one, then the cell caption,
                    // then an empty string.
                    if (newGroup)
                        row.GroupText = string.Join(" - ", groups.Select(x =>
                        {
                            var cell = row.Cells[x.ColumnIndex];
                            var column = cell.Column;
                            var value = cell.Content.Value;

                            return DataSourceAdapter.GetCustomGroupingDisplay(column.ColumnDescriptor, column.GroupInterval, value) ?? cell.Content.Caption ?? string.Empty;
                        }));
                }
            }

            // End
            if (!_currentViewRows.SequenceEqual(rows))
            {
                _currentViewRows = rows;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Creates one cell per grid column, hidden and grouped columns included, so cell positions
        /// always match column positions.
        /// </summary>
        private RowInfo CreateRow(int index)
        {
            var source = new RowInfo(index, _dataSourceAdapter.GetItem(index));
            FillRowInfo(source);

            for (var i = 0; i < _columns.Count; i++)
            {
                var column = _columns[i];
                var cell = DataSourceAdapter.GetCell(source.Index, column.ColumnDescriptor);
                var cellInfo = new CellInfo(source, column, cell);
                source.Cells.Add(cellInfo);
            }

            return source;
        }
        /// <summary>
        /// An exception while reading focus or selection marks the row as an error row and does not
        /// abort the page build.
        /// </summary>
        private void FillRowInfo(RowInfo rowInfo)
        {
            try
            {
                rowInfo.IsFocused = _focusedItemHandle?.Index == rowInfo.Index;
                rowInfo.IsSelected = _selection.ContainsKey(rowInfo.Index);
            }
            catch
            {
                rowInfo.HasError = true;
            }
        }
        
        /// <summary>
        /// Computes the item layout from the columns and the window width. It decides table or card
        /// mode, grid size, span skipping, the details columns and the CSS width of each table
        /// column. The result is stored before it is filled in.
        /// </summary>
        private void PrepareItemLayout()
        {
            // Layout view is forced only when it was not asked for and the narrow-window rule
            // prefers it.
            var isForcedLayoutView = !LayoutView && IsLayoutViewPreferred();

            var result = new ItemLayout
            {
                IsLayoutView = LayoutView || isForcedLayoutView,
                IsForcedLayoutView = isForcedLayoutView,
                IsSelectedColumnVisible = HasSelectedColumn
            };
            _itemLayout = result;

            // A snapshot of the columns. Later column changes trigger a new layout, not a change
            // to this one.
            result.Columns = _columns.ToList();
            result.Groups = result.Columns
                .Select((x, i) => (Column: x, ColumnIndex: i))
                .Where(x => x.Column.GroupIndex >= 0)
                .OrderBy(x => x.Column.GroupIndex)
                .ToList();

            // Hidden and grouped columns never take cells in either mode.
            var itemRowCount = 0;
            var tableColumnCount = 0;
            if (result.IsLayoutView)
            {
                foreach (var column in result.Columns)
                {
                    if (column.Visible && column.GroupIndex < 0)
                    {
                        // In card mode, the grid widens to LayoutColumn + LayoutColumnSpan
                        // whenever a column starts at or beyond the current width. Columns with a
                        // negative LayoutColumn leave the width unchanged.
                        if (column.LayoutColumn >= tableColumnCount)
                            tableColumnCount = column.LayoutColumn + column.LayoutColumnSpan;
                        // The row count grows only from each column's starting row. Row spans
                        // below it are clipped by the span loop further down.
                        if (column.LayoutRow >= itemRowCount)
                            itemRowCount = column.LayoutRow + 1;
                    }
                }
            }
            else
            {
                // In table mode, each visible ungrouped column becomes one table column in a
                // single item row.
                foreach (var column in result.Columns)
                {
                    if (column.Visible && column.GroupIndex < 0)
                        tableColumnCount++;
                }
                itemRowCount = 1;
            }

            result.ItemRowCount = itemRowCount;
            result.TableColumnCount = tableColumnCount;

            // Widths are kept as signed numbers: negative means a percentage for auto-size
            // columns, positive means pixels.
            var widths = new int[tableColumnCount];
            result.TableColumnWidths = new string[tableColumnCount];

            result.ItemCells = new ItemLayoutCell[tableColumnCount, itemRowCount];

            var tableColumnIndex = 0;
            for (var i = 0; i < result.Columns.Count; i++)
            {
                var column = result.Columns[i];
                if (!column.Visible || column.GroupIndex >= 0)
                    continue;

                if (result.IsLayoutView)
                {
                    // A column needs a non-negative position and spans of at least 1 to get a
                    // cell. Any other visible column is shown in the details block.
                    if (column.LayoutColumn >= 0 && column.LayoutRow >= 0 && column.LayoutColumnSpan >= 1 && column.LayoutRowSpan >= 1)
                    {
                        ref var cell = ref result.ItemCells[column.LayoutColumn, column.LayoutRow];
                        cell.ColumnIndex = i;
                        cell.ColumnSpan = column.LayoutColumnSpan;
                        cell.RowSpan = column.LayoutRowSpan;

                        // Marks every slot the span covers, except the starting slot, as Skip,
                        // clipped to the grid. Example: a column at (0,0) with column span 2 and
                        // row span 2 marks (1,0), (0,1) and (1,1).
                        for (var rowOffset = 0; rowOffset < column.LayoutRowSpan && column.LayoutRow + rowOffset < itemRowCount; rowOffset++)
                        {
                            for (var columnOffset = 1; columnOffset < column.LayoutColumnSpan && column.LayoutColumn + columnOffset < tableColumnCount; columnOffset++)
                                result.ItemCells[column.LayoutColumn + columnOffset, column.LayoutRow + rowOffset].Skip = true;

                            if (rowOffset > 0)
                                result.ItemCells[column.LayoutColumn, column.LayoutRow + rowOffset].Skip = true;
                        }

                        // When several columns share a layout column, a percentage beats pixels
                        // and the larger value of the same kind wins. AutoSize with Width 30 gives
                        // -30, which renders as "30%".
                        widths[column.LayoutColumn] = column.AutoSize || widths[column.LayoutColumn] < 0 ? Math.Min(widths[column.LayoutColumn], -column.Width) : Math.Max(widths[column.LayoutColumn], column.Width);
                    }
                    else
                        result.DetailsColumns.Add(column);
                }
                else
                {
                    // tableColumnIndex counts only placed columns, so in table mode cells stay
                    // packed with no gaps for hidden or grouped columns.
                    result.ItemCells[tableColumnIndex, 0].ColumnIndex = i;
                    widths[tableColumnIndex] = column.AutoSize ? -column.Width : column.Width;
                }

                tableColumnIndex++;
            }

            // Set details buttons visible
            result.HasExpandDetailsButton = result.HasDetails && result.ItemRowCount > 0;

            // Calculate widths
            if (result.TableColumnWidths.Count == 1)
                result.TableColumnWidths[0] = "100%";
            else
            {
                for (var i = 0; i < result.TableColumnWidths.Count; i++)
                {
                    var width = widths[i];
                    // Negative values become percentages and positive values become pixels through
                    // GetPixels. Zero gives a pixel width of GetPixels(0).
                    result.TableColumnWidths[i] = width < 0 ? $"{-width}%" : $"{BlazorFormsTypeConverter.GetPixels(width)}px";
                }
            }
        }
        /// <summary>
        /// Prefers layout view when the window is under 768px wide and more than two columns would
        /// show. With no known window size, the comparison is false.
        /// </summary>
        private bool IsLayoutViewPreferred()
        {
            if (BrowserWindow?.Width < 768)
                return Columns.Count(x => x.Visible && x.GroupIndex < 0) > 2;

            return false;
        }
        /// <summary>
        /// Ignored until an adapter or an earlier layout exists, so setting up columns before the
        /// data source costs nothing. Otherwise the rebuild is deferred through
        /// ExecuteWhenNotUpdating until any batch update ends.
        /// </summary>
        private void OnLayoutChanged()
        {
            if (DataSourceAdapter != null || _itemLayout != null)
                ExecuteWhenNotUpdating(OnLayoutChangedCore);
        }
        /// <summary>
        /// Rebuilds the layout, then initialises the adapter on first use or refreshes the data.
        /// Without an adapter it only re-renders.
        /// </summary>
        private void OnLayoutChangedCore()
        {
            PrepareItemLayout();

            var dataSource = DataSourceAdapter;
            if (dataSource != null)
            {
                if (!dataSource.IsInitialized)
                    PrepareDataSource();
                else
                    RefreshViewInfo();
            }
            else
            {
                StateHasChanged();
            }
        }

        /// <summary>
        /// On resize, the layout is rebuilt only when the narrow-window preference crosses over:
        /// into a forced layout view, or out of one that was forced. A layout view set through
        /// LayoutView is never switched off here.
        /// </summary>
        void IResponsiveWebControl.OnBrowserWindowSizeChanged()
        {
            if (_itemLayout == null)
                return;

            if (IsLayoutViewPreferred() ? !_itemLayout.IsLayoutView : _itemLayout.IsForcedLayoutView)
                OnLayoutChanged();
        }

        #endregion

        #region IGridControl

        /// <summary>
        /// The new column has no owner and takes effect only once it is added to Columns.
        /// </summary>
        public IGridControlColumn CreateColumn(IColumnDescriptor descriptor) => new Column(descriptor);
        
        /// <summary>
        /// The element id used for scrolling in RefreshViewInfo. For index 12 it is the child id of
        /// "row12".
        /// </summary>
        public string GetRowId(int index) => GetChildId($"row{index}");

        #endregion

        #region Not supported

        public int RowHeight { get; set; } = 0;
        public bool ShowBorder { get; set; }

        public bool FooterVisible { get; set; }
        public bool GroupByVisible { get; set; }
        public bool GroupFooterVisible { get; set; }

        #endregion

        #region FenraNix.UI.Controls.IGridControl

        /// <summary>
        /// Checks an absolute adapter index against the current row count. Requires an attached
        /// adapter.
        /// </summary>
        public bool IsValidRowHandle(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < _dataSourceAdapter.RowCount;
        }
        /// <summary>
        /// Returns null for an index outside the adapter's rows, and otherwise reads the item
        /// straight from the adapter.
        /// </summary>
        public object GetRow(int rowHandle)
        {
            if (!IsValidRowHandle(rowHandle))
                return null;

            return _dataSourceAdapter.GetItem(rowHandle);
        }

        #endregion
    }
}
