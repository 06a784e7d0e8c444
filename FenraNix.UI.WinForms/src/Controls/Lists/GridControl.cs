/*
 * Wraps a DataGridView, hosted inside a bordered frame panel, as a list control bound to an
 * enumerable data source, and turns grid row indexes ("row handles"), selection, keys and mouse
 * clicks into item-level events. Setting DataSource rebinds the grid through RecreateGrid once the
 * handle exists; before that, OnLoad does the binding, and the focused item is restored by
 * equality after each rebind. View_SelectionChanged and View_CurrentCellChanged share the last
 * reported row and selected-cell count to drop repeats, then call OnSelectChanged, which
 * BeginSelection and EndSelection can defer. Cell formatting and row painting ask
 * ItemStateStyleProvider for a color per item, and item click, insert and delete events are queued
 * with BeginInvoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components.Styles;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.WinForms.Controls.Panels;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Lists
{
    [DefaultProperty("DataSource")]
    public partial class GridControl : UserControl,
        IGridControl, IGridViewLegacy
    {
        #region Fields

        /// <summary>
        /// Highlight for the grid's current cell, applied by the CellFormatting handler set up in
        /// the constructor.
        /// </summary>
        private static readonly Color TableRowBackColorSelectedCurrentCell = Color.FromArgb(201, 216, 255);
        /// <summary>
        /// Highlight for every other selected cell, and also the default SelectionBackColor in both
        /// cell styles.
        /// </summary>
        private static readonly Color TableRowBackColorSelectedCell = Color.FromArgb(226, 234, 253);

        /// <summary>
        /// The value as the caller gave it; the grid itself is bound to the form returned by
        /// WinFormsTypesConverter.ToWinFormsDataSource.
        /// </summary>
        private object _dataSource;
        private IItemStateStyleProvider _stateStyleProvider;
        /// <summary>
        /// Bits used by BeginSelection, EndSelection and OnSelectChanged to hold back selection
        /// notifications and remember that one was missed.
        /// </summary>
        private GridViewFlag _flag = GridViewFlag.None;
        /// <summary>
        /// The row handle and selected-cell count last reported, so the two View handlers raise
        /// only when one of them changes; starting at -1 and 0 makes the first real selection
        /// report.
        /// </summary>
        private int _lastSelectedCellsCount = 0;
        private int _lastFocusedRowIndex = -1;
        /// <summary>
        /// These four flags are combined by RefreshReadOnly into the grid's ReadOnly,
        /// AllowUserToAddRows and AllowUserToDeleteRows.
        /// </summary>
        private bool _readOnly, _allowEditItems, _allowEditCollection, _allowNewItem;

        #endregion
        #region Properties

        public IControlVisualController VisualController { get; }

        public DataGridView View => DGV_Data;
        
        public FrameControlEdge FrameControlEdge
        {
            get => P_Border.Edges;
            set => P_Border.Edges = value;
        }
        public bool ShowBorder
        {
            // Any edge set other than None reads as true, not only FrameControlEdge.All.
            get => P_Border.Edges != FrameControlEdge.None;
            set => P_Border.Edges = value ? FrameControlEdge.All : FrameControlEdge.None;
        }

        public ContextMenuSource ItemMenu { get; set; }
        public IItemStateStyleProvider ItemStateStyleProvider
        {
            get => _stateStyleProvider;
            set
            {
                if (_stateStyleProvider != value)
                {
                    _stateStyleProvider = value;
                    // Repainting makes View_CellFormatting and View_RowPostPaint ask the new
                    // provider for row colors.
                    View.Invalidate();
                }
            }
        }

        #region IGridControl

        public object DataSource
        {
            get => _dataSource;
            set
            {
                // DBNull is treated the same as no data source.
                if (value == DBNull.Value)
                    value = null;

                // Only null or an IEnumerable gets past here, so a plain int throws
                // ArgumentException before any state changes, while a string passes because it is
                // enumerable.
                if (value != null && !(value is IEnumerable))
                    throw new ArgumentException("Invalid argument type.", nameof(value));

                // This is a reference comparison on object, so setting the same instance again
                // does nothing: no rebind and no DataSourceChanged.
                if (_dataSource != value)
                {
                    _dataSource = value;
                    // Without a handle the new source is only stored; OnLoad's RecreateGrid binds
                    // it later, but the change event fires at once either way.
                    if (IsHandleCreated)
                        RecreateGrid();
                    DataSourceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public IList<IGridControlColumn> Columns { get; }

        public GridControlSelectMode SelectMode
        {
            get
            {
                // Derived from two grid settings: MultiSelect picks single or multi, and only
                // FullRowSelect counts as a row mode, so any other SelectionMode reads back as a
                // cell mode.
                if (View.MultiSelect)
                {
                    if (View.SelectionMode == DataGridViewSelectionMode.FullRowSelect)
                        return GridControlSelectMode.MultiRow;
                    else
                        return GridControlSelectMode.MultiCell;
                }
                else
                {
                    if (View.SelectionMode == DataGridViewSelectionMode.FullRowSelect)
                        return GridControlSelectMode.SingleRow;
                    else
                        return GridControlSelectMode.SingleCell;
                }
            }
            set
            {
                // A value outside these four cases leaves the grid unchanged.
                switch (value)
                {
                    case GridControlSelectMode.SingleCell:
                        View.MultiSelect = false;
                        View.SelectionMode = DataGridViewSelectionMode.CellSelect;
                        break;
                    case GridControlSelectMode.MultiCell:
                        View.MultiSelect = true;
                        View.SelectionMode = DataGridViewSelectionMode.CellSelect;
                        break;
                    case GridControlSelectMode.SingleRow:
                        View.MultiSelect = false;
                        View.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                        break;
                    case GridControlSelectMode.MultiRow:
                        View.MultiSelect = true;
                        View.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                        break;
                }
            }
        }

        /// <summary>
        /// Counts rows whose own Selected flag is set, unlike GetSelectedRowsHandles, which
        /// collects the rows of selected cells.
        /// </summary>
        public int SelectedRowsCount => View.SelectedRows?.Count ?? 0;
        public object FocusedItem
        {
            // The data-bound object of the focused row, or null when the handle is not valid.
            get => GetRow(FocusedRowHandle);
            set
            {
                // Equal items are skipped; an item not found gives handle -1, which only clears
                // the selection.
                if (!Equals(FocusedItem, value))
                    FocusedRowHandle = GetRowHandle(value);
            }
        }
        public IList SelectedItems
        {
            get => this.GetSelectedRows();
            set => this.SetSelectedRows(value);
        }
        public int FocusedRowHandle
        {
            get
            {
                // With no current cell, handle 0 is still reported when the grid's data source has
                // a non-null first element; otherwise -1.
                if (View.CurrentCell != null)
                    return View.CurrentCell.RowIndex;
                else if (View.DataSource != null && CollectionHelper.FirstOrDefault(View.DataSource) != null)
                    return 0;

                return -1;
            }
            set
            {
                if (FocusedRowHandle != value)
                {
                    // The selection is cleared before the handle is checked, so setting an invalid
                    // handle such as -1 leaves nothing selected.
                    View.ClearSelection();

                    if (!IsValidRowHandle(value))
                        return;

                    var row = View.Rows[value];
                    // The placeholder new row gets no current cell; for any other row the first
                    // visible cell becomes current, and if no cell is visible the current cell
                    // stays where it was.
                    var cell = row.IsNewRow ? null : row.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
                    if (cell != null)
                        View.CurrentCell = cell;
                    // Selecting the first cell as well gives a highlight in cell selection modes,
                    // where row selection alone shows nothing.
                    row.Selected = true;
                    if (row.Cells.Count > 0)
                        row.Cells[0].Selected = true;

                    // Scrolls so the focused row becomes the first displayed row.
                    View.FirstDisplayedScrollingRowIndex = value;
                }
            }
        }
        /// <summary>
        /// Counts every grid row, including the new-row placeholder when adding is allowed, so
        /// IsValidRowHandle accepts that row and GetRow returns its bound item.
        /// </summary>
        public int RowCount => View.RowCount;
        public int RowHeight
        {
            get => View.RowTemplate.Height;
            // A template height applies to rows the grid creates from the template afterwards.
            set => View.RowTemplate.Height = value;
        }
        public bool ColumnHeadersVisible
        {
            get => View.ColumnHeadersVisible;
            set => View.ColumnHeadersVisible = value;
        }

        public bool EnableMasterViewMode { get => false; set { } }
        public bool AllowSorting { get; set; }
        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                if (_readOnly != value)
                {
                    _readOnly = value;
                    // Each of the four edit setters recomputes all three grid permissions
                    // together.
                    RefreshReadOnly();
                }
            }
        }
        public bool AllowEditItems
        {
            get => _allowEditItems;
            set
            {
                if (_allowEditItems != value)
                {
                    _allowEditItems = value;
                    RefreshReadOnly();
                }
            }
        }
        public bool AllowEditCollection
        {
            get => _allowEditCollection;
            set
            {
                if (_allowEditCollection != value)
                {
                    _allowEditCollection = value;
                    RefreshReadOnly();
                }
            }
        }
        public bool AllowNewItem
        {
            get => _allowNewItem;
            set
            {
                if (_allowNewItem != value)
                {
                    _allowNewItem = value;
                    RefreshReadOnly();
                }

            }
        }

        public bool FindPanelVisible { get; set; }
        public string FindFilterText { get; set; }
        public string FilterExpression { get; set; }
        public bool FooterVisible { get; set; }
        public bool GroupByVisible { get; set; }
        public bool GroupFooterVisible { get; set; }
        public bool AutoCollapseGroups { get; set; }

        #endregion

        #endregion
        #region Events

        public event EventHandler CustomColumnsCustomization;
        public event EventHandler DataSourceChanged;
        public event EventHandler<UIItemEventArgs> ItemClick;
        public event EventHandler CustomItemInsert;
        public event EventHandler<UIItemEventArgs> CustomItemDelete;
        public event EventHandler FocusedItemChanged;
        public event EventHandler SelectedItemsChanged;
        public event EventHandler LayoutChanged;

        public event MouseEventHandler CellMouseClick;
        public event EventHandler<GridColumnSortEventArgs> ColumnSort;

        #endregion
        #region Constructor

        public GridControl()
        {
            // Created before InitializeComponent, so it exists while child controls are set up.
            VisualController = new WinFormsControlInfo(this);

            InitializeComponent();

            // Double buffored
            DGV_Data.GetType().GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(DGV_Data, true, null);

            View.BorderStyle = BorderStyle.None;
            // Selection colors are set in both default styles; the CellFormatting handler below
            // then chooses between the two colors per cell.
            View.DefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleLeft,
                BackColor = SystemColors.Window,
                Font = new Font("Verdana", 8.25F),
                ForeColor = SystemColors.ControlText,
                SelectionBackColor = TableRowBackColorSelectedCell,
                SelectionForeColor = SystemColors.ControlText,
                WrapMode = DataGridViewTriState.False
            };
            View.RowsDefaultCellStyle = new DataGridViewCellStyle
            {
                SelectionBackColor = TableRowBackColorSelectedCell,
                SelectionForeColor = SystemColors.ControlText
            };
            View.AllowUserToResizeRows = false;
            View.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            View.VirtualMode = true;
            View.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

            // Runs before View_CellFormatting because it is subscribed first; this one sets only
            // the selection color and the later one sets only the back color.
            View.CellFormatting += delegate (object s, DataGridViewCellFormattingEventArgs e)
            {
                if (View.CurrentCell != null && View.CurrentCell.RowIndex == e.RowIndex && View.CurrentCell.ColumnIndex == e.ColumnIndex)
                    e.CellStyle.SelectionBackColor = TableRowBackColorSelectedCurrentCell;
                else
                    e.CellStyle.SelectionBackColor = TableRowBackColorSelectedCell;
            };
            // Forwards the inner grid's GotFocus so this control raises its own GotFocus when the
            // grid gains focus.
            View.GotFocus += (s, e) => OnGotFocus(e);

            // The list is built from three delegates: CreateProxyColumn wraps a grid column,
            // GetSourceColumn maps one back and returns null for anything that is not a
            // ProxyColumn, and the middle one always throws NotSupportedException.
            Columns = View.Columns.ToTransformProxyListFormCollection<DataGridViewColumn, IGridControlColumn>(CreateProxyColumn,
                x => throw new NotSupportedException(),
                GetSourceColumn);

            #region Events

            View.KeyDown += View_KeyDown;
            View.CellMouseClick += View_CellMouseClick;
            View.CellDoubleClick += View_CellDoubleClick;
            View.SelectionChanged += View_SelectionChanged;
            View.CurrentCellChanged += View_CurrentCellChanged;
            View.CellFormatting += View_CellFormatting;
            View.RowPostPaint += View_RowPostPaint;

            #endregion

            // Seeded from the grid's own state, which with DataGridView defaults makes both flags
            // true; until a flag setter runs RefreshReadOnly, the grid keeps its own add and
            // delete settings.
            _allowEditItems = !View.ReadOnly;
            _allowEditCollection = View.AllowUserToAddRows && View.AllowUserToDeleteRows;
        }

        #endregion
        #region IControl

        public void ShowDesigner()
        {
        }

        #endregion

        #region Load

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Binds any data source that was set before the handle existed, when the DataSource
            // setter skipped binding.
            RecreateGrid();
        }
        private void RecreateGrid()
        {
            // Captured before rebinding and put back through the FocusedItem setter, which
            // searches the new rows with Equals; if the item is gone, the selection is cleared.
            var focusedItem = FocusedItem;

            // Turned off before binding so the grid does not add a column per member and only the
            // columns added through Columns appear.
            DGV_Data.AutoGenerateColumns = false;
            View.DataSource = WinFormsTypesConverter.ToWinFormsDataSource(DataSource);
            View.VirtualMode = true;

            FocusedItem = focusedItem;
        }

        #endregion

        #region Refreh

        public void RefreshItems()
        {
            // Only repaints the control and does not rebind the data source.
            Refresh();
        }
        private void RefreshReadOnly()
        {
            // ReadOnly overrides the rest. For example, ReadOnly false, AllowEditItems true,
            // AllowEditCollection true and AllowNewItem false give editable cells, deletion
            // allowed and no new-row placeholder.
            View.ReadOnly = !_allowEditItems || _readOnly;
            View.AllowUserToAddRows = _allowEditCollection && _allowNewItem && !_readOnly;
            View.AllowUserToDeleteRows = _allowEditCollection && !_readOnly;
        }

        #endregion

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter is consumed only when TryOnRowEnter queued an ItemClick; otherwise the grid
            // gets its usual Enter handling.
            if (keyData == Keys.Return)
            {
                if (TryOnRowEnter())
                    return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Selection

        public int[] GetSelectedRowsHandles()
        {
            var cells = View.SelectedCells;
            if (cells == null || cells.Count == 0)
                return Array.Empty<int>();

            // A set removes repeated rows, so selected cells in rows 2, 2 and 5 give {2, 5}, in no
            // guaranteed order; this works in both cell and row selection modes.
            var result = new HashSet<int>();

            foreach (DataGridViewCell cell in cells)
                result.Add(cell.RowIndex);

            return result.ToArray();
        }

        public void BeginSelection()
        {
            // This is a flag and not a counter, so nested BeginSelection calls are resumed by a
            // single EndSelection.
            _flag |= GridViewFlag.Suspended;
        }
        public void EndSelection()
        {
            _flag &= ~GridViewFlag.Suspended;
            // Raises one notification if any selection change was recorded while suspended.
            if (_flag.HasFlag(GridViewFlag.SelectChanged))
                OnSelectChanged();
        }

        public void SelectRow(int rowHandle)
        {
            // Invalid handles are ignored without an error.
            if (IsValidRowHandle(rowHandle))
                View.Rows[rowHandle].Selected = true;
        }
        public void UnselectRow(int rowHandle)
        {
            if (IsValidRowHandle(rowHandle))
                View.Rows[rowHandle].Selected = false;
        }
        public void ClearSelection()
        {
            View.ClearSelection();
        }

        #endregion
        #region Sorting

        public void ClearSorting()
        {
        }

        #endregion

        #region Row Utils

        public bool IsValidRowHandle(int rowHandle)
        {
            // Valid handles run from 0 to RowCount - 1.
            return rowHandle >= 0 && rowHandle < View.RowCount;
        }
        public int GetRowHandle(int dataSourceIndex)
        {
            // The index is looked up in the grid's bound data source only when it is an IList;
            // otherwise a null item is searched for.
            var item = View.DataSource is IList list ? list[dataSourceIndex] : null;
            return GetRowHandle(item);
        }
        public int GetRowHandle(object dataSourceItem)
        {
            // A linear scan with Equals, so among equal items the lowest row wins; -1 when no row
            // matches.
            foreach (DataGridViewRow row in View.Rows)
                if (Equals(row.DataBoundItem, dataSourceItem))
                    return row.Index;

            return -1;
        }

        public object GetRow(int rowHandle)
        {
            if (!IsValidRowHandle(rowHandle))
                return null;

            return View.Rows[rowHandle].DataBoundItem;
        }

        #endregion

        #region Layout

        public void SaveLayoutToStream(Stream stream)
        {
        }
        public string SaveLayoutToString()
        {
            return null;
        }

        public void RestoreLayoutFromStream(Stream stream)
        {
        }
        public void RestoreLayoutFromString(string layout)
        {
        }

        #endregion

        #region Private
        #region View Events

        private void View_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Insert:
                    // Insert and Delete raise the custom events only when the grid is not allowed
                    // to add or delete rows itself; Delete also needs a focused item.
                    if (!View.AllowUserToAddRows)
                        OnCustomRowInsert();
                    break;
                case Keys.Delete:
                    if (!View.AllowUserToDeleteRows)
                    {
                        var item = FocusedItem;
                        if (item != null)
                            OnCustomRowDelete(item);
                    }
                    break;
            }
        }
        private void View_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Raised for every mouse button, before the context menu is handled.
            CellMouseClick?.Invoke(this, e);

            if (e.Button == MouseButtons.Right)
            {
                var menu = ItemMenu?.Items;
                if (menu != null)
                {
                    // e.X and e.Y are relative to the cell, so adding the cell's origin gives grid
                    // coordinates, which are then converted to this control's coordinates through
                    // screen space; for example, a cell at (40, 60) clicked at (5, 3) gives (45,
                    // 63) in the grid.
                    var cellBounds = View.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    var location = PointToClient(View.PointToScreen(new Point(cellBounds.X + e.X, cellBounds.Y + e.Y)));
                    UIAppContext.Current.ShowContextMenuAsync(((object)this, location), menu);
                }
            }
        }
        private void View_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header double-clicks have RowIndex -1 and fail the handle check; nothing happens
            // when ItemClick has no subscribers.
            if (IsValidRowHandle(e.RowIndex) && ItemClick != null)
            {
                var item = GetRow(e.RowIndex);
                if (item != null)
                    OnRowEnter(item);
            }
        }

        private void View_SelectionChanged(object sender, EventArgs e)
        {
            var rowIndex = FocusedRowHandle;
            var selectedCellCount = View.SelectedCells.Count;

            // Nothing is reported when the selection drops to zero cells; View_CurrentCellChanged
            // covers that case because it has no cell-count check.
            if (selectedCellCount > 0)
            {
                if (rowIndex != _lastFocusedRowIndex || selectedCellCount != _lastSelectedCellsCount)
                {
                    _lastFocusedRowIndex = rowIndex;
                    _lastSelectedCellsCount = selectedCellCount;

                    OnSelectChanged();
                }
            }
        }
        private void View_CurrentCellChanged(object sender, EventArgs e)
        {
            int rowIndex = FocusedRowHandle;
            int selectedCellCount = View.SelectedCells.Count;

            if (rowIndex != _lastFocusedRowIndex || selectedCellCount != _lastSelectedCellsCount)
            {
                _lastFocusedRowIndex = rowIndex;
                _lastSelectedCellsCount = selectedCellCount;

                OnSelectChanged();
            }
        }

        private void View_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header cells have a row or column index of -1 and keep their own style.
            if (!IsValidRowHandle(e.RowIndex) || e.ColumnIndex < 0)
                return;

            // Reset to white on each pass so a row whose state color is gone does not keep an old
            // color.
            e.CellStyle.BackColor = Color.White;

            var provider = ItemStateStyleProvider;
            if (provider == null)
                return;

            var source = GetRow(e.RowIndex);
            if (source == null)
                return;

            var color = WinFormsTypesConverter.ToColor(provider.GetDataStateColor(source), Color.Empty);
            // An empty color from the provider falls back to white.
            e.CellStyle.BackColor = color.IsEmpty ? Color.White : color;
        }
        private void View_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (!IsValidRowHandle(e.RowIndex))
                return;

            var provider = ItemStateStyleProvider;
            if (provider == null)
                return;

            var source = GetRow(e.RowIndex);
            if (source == null)
                return;

            var color = WinFormsTypesConverter.ToColor(provider.GetDataStateColor(source), Color.Empty);
            if (color.IsEmpty)
                return;

            using var brush = new SolidBrush(color);
            // Draws a 3-pixel strip in the state color down the left edge of the row, after the
            // row has been painted, so it lies over the first cell.
            e.Graphics.FillRectangle(brush, e.RowBounds.Left, e.RowBounds.Top, 3, e.RowBounds.Height);
        }

        #endregion

        internal bool TryOnRowEnter()
        {
            // While a cell is being edited, Enter only commits the edit and returns false, so the
            // key still reaches the base handling.
            if (View.IsCurrentCellInEditMode)
            {
                View.EndEdit();
                return false;
            }

            var item = FocusedItem;
            // True only when a focused item exists and ItemClick has subscribers.
            return item != null && OnRowEnter(item);
        }
        private bool OnRowEnter(object item)
        {
            var ev = ItemClick;
            if (ev != null)
            {
                // The handler list and the item are captured now, but they are invoked only after
                // the current key or mouse message has been processed.
                View.BeginInvoke((Action)(() => ev.Invoke(this, new UIItemEventArgs(item))));
                return true;
            }

            return false;
        }
        private void OnCustomRowInsert()
        {
            var ev = CustomItemInsert;
            if (ev != null)
                View.BeginInvoke((Action)(() => ev.Invoke(this, EventArgs.Empty)));
        }
        private void OnCustomRowDelete(object item)
        {
            var ev = CustomItemDelete;
            if (ev != null)
                View.BeginInvoke((Action)(() => ev.Invoke(this, new UIItemEventArgs(item))));
        }
        private void OnSelectChanged()
        {
            // While suspended, the change is only recorded; the bit is cleared before raising, so
            // a later EndSelection does not raise it again.
            if (_flag.HasFlag(GridViewFlag.Suspended))
                _flag |= GridViewFlag.SelectChanged;
            else
            {
                _flag &= ~GridViewFlag.SelectChanged;

                if (!View.Created || View.IsDisposed)
                {
                    FocusedItemChanged?.Invoke(this, EventArgs.Empty);
                    SelectedItemsChanged?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    FocusedItemChanged?.Invoke(this, EventArgs.Empty);
                    SelectedItemsChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #region Static

        public IGridControlColumn CreateColumn(IColumnDescriptor descriptor)
        {
            // Passing true as editable makes an enum type produce a combo box column; the proxy is
            // returned with its descriptor but is not added to the grid here.
            var column = CreateColumn(descriptor.Type, true);
            // The column reads the member the descriptor names.
            column.DataPropertyName = descriptor.Name;
            return new ProxyColumn(column)
            {
                ColumnDescriptor = descriptor
            };
        }

        private static ProxyColumn CreateProxyColumn(DataGridViewColumn column)
        {
            return new ProxyColumn(column);
        }
        private static DataGridViewColumn GetSourceColumn(IGridControlColumn column)
        {
            if (!(column is ProxyColumn))
                return null;

            return ((ProxyColumn)column).SourceColumn;
        }

        private static DataGridViewColumn CreateColumn(Type valueType, bool editable)
        {
            // A null type falls through to GridUniversalColumn.
            if (valueType != null && valueType.IsEnum && editable)
            {
                // Each enum value becomes a tuple of the value and its display name, bound through
                // Item1 as the value and Item2 as the text; an enum with three values gives three
                // entries.
                return new DataGridViewComboBoxColumn
                {
                    DataSource = Enum.GetValues(valueType).Cast<object>().Select(x => Tuple.Create(x, UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(x).DisplayName)).ToList(),
                    ValueMember = "Item1",
                    DisplayMember = "Item2",
                    FlatStyle = FlatStyle.Flat
                };
            }
            else if (valueType != null && valueType == typeof(bool))
            {
                // The false argument makes a two-state check box.
                return new DataGridViewCheckBoxColumn(false);
            }

            return new GridUniversalColumn();
        }

        #endregion
        #endregion
        #region Types

        /// <summary>
        /// Caption, visibility, display order, frozen state, fill sizing and width are read from
        /// and written to the wrapped grid column; the grouping and sorting properties are only
        /// stored in the proxy.
        /// </summary>
        private class ProxyColumn : IGridControlColumn
        {
            public DataGridViewColumn SourceColumn { get; }
            public IColumnDescriptor ColumnDescriptor { get; set; }

            public string Caption
            {
                get => SourceColumn.HeaderText;
                set => SourceColumn.HeaderText = value;
            }
            public bool Visible
            {
                get => SourceColumn.Visible;
                set => SourceColumn.Visible = value;
            }
            public int VisibleIndex
            {
                get => SourceColumn.DisplayIndex;
                set => SourceColumn.DisplayIndex = value;
            }
            public int GroupIndex { get; set; }
            public string GroupInterval { get; set; }
            public int SortIndex { get; set; }
            public bool SortDescending { get; set; }
            public bool Fixed
            {
                get => SourceColumn.Frozen;
                set => SourceColumn.Frozen = value;
            }

            public bool AutoSize
            {
                // Only Fill reads as true, and setting false writes None, which replaces any other
                // mode such as AllCells.
                get => SourceColumn.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill;
                set => SourceColumn.AutoSizeMode = value ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.None;
            }
            public int Width
            {
                get => SourceColumn.Width;
                set => SourceColumn.Width = value;
            }

            public ProxyColumn(DataGridViewColumn column)
            {
                Guard.ArgumentNotNull(column, nameof(column));

                SourceColumn = column;
            }
        }

        /// <summary>
        /// Independent bits, set with | and cleared with &amp; ~.
        /// </summary>
        [Flags]
        private enum GridViewFlag
        {
            None = 0,
            Suspended = 1 << 0,
            SelectChanged = 1 << 1
        }

        #endregion
    }
}
