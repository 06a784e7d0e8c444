/*
 * Wraps a WinForms DataGridView behind the legacy grid-view interface, with row handles equal to
 * DataGridView row indices. The constructor subscribes to the view's key, mouse, selection,
 * current-cell, formatting and post-paint events and turns them into this class's events. Columns
 * is a proxy list that converts between DataGridViewColumn and ProxyColumn. Every selection
 * notification passes through OnSelectChanged, which a BeginSelection/EndSelection pair can hold
 * back and then raise once. Mapping between data-source items and row handles is delegated to the
 * owning GridControl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Components;
using FenraNix.UI.Components.Styles;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Lists
{
    public class GridView : IGridViewLegacy
    {
        public event EventHandler RowEnter;
        public event EventHandler CustomRowInsert;
        public event EventHandler CustomRowDelete;
        public event EventHandler FocusedRowChanged;
        public event EventHandler SelectedItemsChanged;
        public event EventHandler LayoutChanged;
        public event MouseEventHandler CellMouseClick;
        public event EventHandler<GridColumnSortEventArgs> ColumnSort;

        public GridControl Owner { get; }
        public DataGridView View { get; }
        public IList<IListColumn> Columns { get; }

        /// <summary>
        /// The four modes are stored as two DataGridView settings: MultiSelect picks single or
        /// multi, and FullRowSelect versus any other SelectionMode picks row or cell. For example,
        /// MultiSelect true with RowHeaderSelect reads back as MultiCell. The getter never yields
        /// None, and assigning a mode outside the four cases leaves the view unchanged.
        /// </summary>
        public GridControlSelectMode SelectMode
        {
            get
            {
                return View.MultiSelect
                    ? View.SelectionMode == DataGridViewSelectionMode.FullRowSelect ? GridControlSelectMode.MultiRow : GridControlSelectMode.MultiCell
                    : View.SelectionMode == DataGridViewSelectionMode.FullRowSelect ? GridControlSelectMode.SingleRow : GridControlSelectMode.SingleCell;
            }
            set
            {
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
        /// Counts fully selected rows from SelectedRows, while GetSelectedRowsHandles derives rows
        /// from selected cells, so the two numbers can differ.
        /// </summary>
        public int SelectedRowsCount => View.SelectedRows?.Count ?? 0;
        public object FocusedItem
        {
            get => GetRow(FocusedRowHandle);
            // An equal item is ignored. An item the owner cannot map to a valid handle still
            // clears the selection, because the FocusedRowHandle setter clears before it
            // validates.
            set
            {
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
            // With no current cell, a data source whose first item is non-null reports row 0 and
            // anything else reports -1. A bound but unfocused grid therefore reads as focused on
            // row 0.
            get
            {
                if (View.CurrentCell != null)
                    return View.CurrentCell.RowIndex;
                if (View.DataSource != null && CollectionHelper.FirstOrDefault(View.DataSource) != null)
                    return 0;

                return -1;
            }
            set
            {
                // Setting the handle that is already focused does nothing. Otherwise the selection
                // is cleared first, so an out-of-range handle leaves the grid with nothing
                // selected.
                if (FocusedRowHandle != value)
                {
                    View.ClearSelection();
                    if (!IsValidRowHandle(value))
                        return;

                    var row = View.Rows[value];
                    // The new-row placeholder gets no current cell, and neither does a row whose
                    // columns are all hidden. CurrentCell is only moved when a visible cell
                    // exists, and moving it fires CurrentCellChanged.
                    var currentCell = row.IsNewRow ? null : row.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
                    if (currentCell != null)
                        View.CurrentCell = currentCell;
                    row.Selected = true;
                    // Selecting cell 0 as well puts the row into SelectedCells in the cell-select
                    // modes, which is what GetSelectedRowsHandles reads.
                    if (row.Cells.Count > 0)
                        row.Cells[0].Selected = true;

                    // Scrolls so the focused row is the first displayed row.
                    View.FirstDisplayedScrollingRowIndex = value;
                }
            }
        }
        public int RowCount => View.RowCount;
        public int RowHeight
        {
            get => View.RowTemplate.Height;
            set => View.RowTemplate.Height = value;
        }
        public bool ShowColumns
        {
            get => View.ColumnHeadersVisible;
            set => View.ColumnHeadersVisible = value;
        }
        public bool EnableMasterViewMode
        {
            get => false;
            set { }
        }
        public bool Editable
        {
            get => !View.ReadOnly;
            set => View.ReadOnly = !value;
        }
        /// <summary>
        /// Covers row adding and deleting, not cell editing, which Editable handles. It reads true
        /// only when both are off. View_KeyDown uses these same two settings to decide whether
        /// Insert and Delete raise the custom row events.
        /// </summary>
        public bool ReadOnly
        {
            get => !View.AllowUserToAddRows && !View.AllowUserToDeleteRows;
            set
            {
                View.AllowUserToAddRows = !value;
                View.AllowUserToDeleteRows = !value;
            }
        }
        public bool ColumnsAutoWidth { get; set; }

        /// <summary>
        /// Holds Suspended between BeginSelection and EndSelection. Holds SelectChanged while a
        /// notification that arrived during that time is still pending.
        /// </summary>
        private GridViewFlag _flag;
        /// <summary>
        /// Last selected-cell count and focused row seen by the selection handlers. A notification
        /// is raised only when one of them differs from the current state, and -1 matches the
        /// no-row handle.
        /// </summary>
        private int _lastSelectedCellsCount;
        private int _lastFocusedRowIndex = -1;

        public GridView(GridControl owner, DataGridView view)
        {
            Guard.ArgumentNotNull(owner, nameof(owner));
            Guard.ArgumentNotNull(view, nameof(view));

            Owner = owner;
            View = view;
            // The three delegates convert between column types. CreateProxyColumn wraps a
            // DataGridViewColumn, and CreateSourceColumn builds a new DataGridViewColumn from any
            // IListColumn. GetSourceColumn returns the wrapped column only for a ProxyColumn and
            // null for other implementations.
            Columns = CollectionHelper.ToTransformProxyListFormCollection<DataGridViewColumn, IListColumn>(View.Columns, CreateProxyColumn, CreateSourceColumn, GetSourceColumn);

            view.KeyDown += View_KeyDown;
            view.CellMouseClick += View_CellMouseClick;
            view.CellDoubleClick += View_CellDoubleClick;
            view.SelectionChanged += View_SelectionChanged;
            view.CurrentCellChanged += View_CurrentCellChanged;
            view.CellFormatting += View_CellFormatting;
            view.RowPostPaint += View_RowPostPaint;
        }

        /// <summary>
        /// Reads SelectedCells so that rows are found in cell modes too. The HashSet merges several
        /// cells of one row into one handle; cells on rows 2, 2 and 5 give the handles 2 and 5, in
        /// an order the code does not sort.
        /// </summary>
        public int[] GetSelectedRowsHandles()
        {
            if (View.SelectedCells == null || View.SelectedCells.Count == 0)
                return Array.Empty<int>();

            var result = new HashSet<int>();
            foreach (DataGridViewCell cell in View.SelectedCells)
                result.Add(cell.RowIndex);

            return result.ToArray();
        }

        /// <summary>
        /// Calls do not nest: a single EndSelection clears Suspended however many BeginSelection
        /// calls came before it.
        /// </summary>
        public void BeginSelection() => _flag |= GridViewFlag.Suspended;
        public void EndSelection()
        {
            // Suspended is cleared before the check, so OnSelectChanged raises the events instead
            // of deferring them again. This gives one notification for any number of changes made
            // meanwhile.
            _flag &= ~GridViewFlag.Suspended;

            if (_flag.HasFlag(GridViewFlag.SelectChanged))
                OnSelectChanged();
        }
        /// <summary>
        /// SelectRow and UnselectRow ignore handles outside 0 to RowCount-1 instead of throwing.
        /// </summary>
        public void SelectRow(int rowHandle)
        {
            if (IsValidRowHandle(rowHandle))
                View.Rows[rowHandle].Selected = true;
        }
        public void UnselectRow(int rowHandle)
        {
            if (IsValidRowHandle(rowHandle))
                View.Rows[rowHandle].Selected = false;
        }
        public void ClearSelection() => View.ClearSelection();
        public void ClearSorting()
        {
        }

        /// <summary>
        /// RowCount includes the new-row placeholder, so that row counts as a valid handle when
        /// user adding is on.
        /// </summary>
        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < View.RowCount;

        public int GetRowHandle(int dataSourceIndex) => Owner.GetRowHandle(dataSourceIndex);
        public int GetRowHandle(object dataSourceItem) => Owner.GetRowHandle(dataSourceItem);
        /// <summary>
        /// Returns the bound data item of a valid row, or null for an invalid handle.
        /// </summary>
        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? View.Rows[rowHandle].DataBoundItem : null;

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

        private void View_KeyDown(object sender, KeyEventArgs e)
        {
            // Insert and Delete become custom events only when the grid's own add or delete is
            // switched off, and Delete also needs a focused item. Matching on KeyData means a
            // modified key such as Shift+Delete matches neither case.
            switch (e.KeyData)
            {
                case Keys.Insert:
                    if (!View.AllowUserToAddRows)
                        OnCustomRowInsert();
                    break;

                case Keys.Delete:
                    if (!View.AllowUserToDeleteRows && FocusedItem != null)
                        OnCustomRowDelete();
                    break;
            }
        }
        private void View_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // CellMouseClick is forwarded for every button, and a right click also opens the
            // owner's item menu when one is set.
            CellMouseClick?.Invoke(this, e);
            if (e.Button == MouseButtons.Right)
            {
                var itemMenu = Owner.ItemMenu?.Items;
                if (itemMenu != null)
                {
                    // e.X and e.Y are relative to the cell, so adding the cell's display position
                    // gives the click point in view coordinates. For example, a cell at (40, 60)
                    // clicked at (5, 3) gives (45, 63). That point is converted through screen
                    // coordinates into the owner's client space.
                    var cellBounds = View.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    var location = Owner.PointToClient(View.PointToScreen(new System.Drawing.Point(cellBounds.X + e.X, cellBounds.Y + e.Y)));
                    // The returned task is not awaited, so the handler returns while the menu is
                    // being shown.
                    UIAppContext.Current.ShowContextMenuAsync(((object)Owner, location), itemMenu);
                }
            }
        }
        private void View_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The handle check keeps header double-clicks, whose row index is -1, from raising
            // RowEnter.
            if (IsValidRowHandle(e.RowIndex) && RowEnter != null)
                OnRowEnter();
        }
        private void View_SelectionChanged(object sender, EventArgs e)
        {
            var focusedRowIndex = FocusedRowHandle;
            var selectedCellsCount = View.SelectedCells.Count;

            // Reports only while at least one cell is selected, so an emptied selection is not
            // reported from here. View_CurrentCellChanged has no such guard and can report the
            // empty state.
            if (selectedCellsCount > 0)
            {
                if (focusedRowIndex != _lastFocusedRowIndex || selectedCellsCount != _lastSelectedCellsCount)
                {
                    _lastFocusedRowIndex = focusedRowIndex;
                    _lastSelectedCellsCount = selectedCellsCount;
                    OnSelectChanged();
                }
            }
        }
        private void View_CurrentCellChanged(object sender, EventArgs e)
        {
            // Uses the same change test and shared last-seen fields as View_SelectionChanged, so
            // when both events fire for one change only the first one reports it.
            var focusedRowIndex = FocusedRowHandle;
            var selectedCellsCount = View.SelectedCells.Count;

            if (focusedRowIndex != _lastFocusedRowIndex || selectedCellsCount != _lastSelectedCellsCount)
            {
                _lastFocusedRowIndex = focusedRowIndex;
                _lastSelectedCellsCount = selectedCellsCount;
                OnSelectChanged();
            }
        }
        private void View_CellFormatting(object? sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header cells (column -1) and invalid rows keep their default style. Every other cell
            // starts white and then takes the colour from the owner's ItemStateStyleProvider.
            if (!IsValidRowHandle(e.RowIndex) || e.ColumnIndex < 0)
                return;

            e.CellStyle.BackColor = System.Drawing.Color.White;

            var dataStateColorProvider = Owner.ItemStateStyleProvider;
            var row = GetRow(e.RowIndex);
            if (dataStateColorProvider == null || row == null)
                return;

            // When the provider gives no colour, the cell keeps the white set above.
            var color = WinFormsTypesConverter.ToColor(dataStateColorProvider.GetDataStateColor(row), System.Drawing.Color.Empty);
            e.CellStyle.BackColor = color.IsEmpty ? System.Drawing.Color.White : color;
        }
        private void View_RowPostPaint(object? sender, DataGridViewRowPostPaintEventArgs e)
        {
            // After a row is painted, a 3-pixel strip in the row's state colour is drawn at the
            // left edge of the row bounds. The strip sits over the row header when one is shown,
            // and rows with no state colour get no strip.
            if (!IsValidRowHandle(e.RowIndex))
                return;

            var dataStateColorProvider = Owner.ItemStateStyleProvider;
            var row = GetRow(e.RowIndex);
            if (dataStateColorProvider == null || row == null)
                return;

            var color = WinFormsTypesConverter.ToColor(dataStateColorProvider.GetDataStateColor(row), System.Drawing.Color.Empty);
            if (!color.IsEmpty)
            {
                using var brush = new System.Drawing.SolidBrush(color);
                e.Graphics.FillRectangle(brush, e.RowBounds.Left, e.RowBounds.Top, 3, e.RowBounds.Height);
            }
        }

        internal bool TryOnRowEnter()
        {
            // A cell in edit mode only has its edit committed and returns false, so a first Enter
            // ends editing and a later one enters the row. True means a RowEnter handler was
            // queued.
            if (View.IsCurrentCellInEditMode)
            {
                View.EndEdit();
                return false;
            }
            if (FocusedItem == null)
                return false;

            return OnRowEnter();
        }
        private bool OnRowEnter()
        {
            // The handler list is copied to a local and run through BeginInvoke, so subscribers
            // run after the current input event finishes. The return value only says that a
            // handler existed at queue time.
            var ev = RowEnter;
            if (ev != null)
            {
                View.BeginInvoke(new Action(() => ev(this, EventArgs.Empty)));
                return true;
            }
            return false;
        }
        /// <summary>
        /// CustomRowInsert and CustomRowDelete are queued through BeginInvoke in the same way as
        /// RowEnter.
        /// </summary>
        private void OnCustomRowInsert()
        {
            var ev = CustomRowInsert;
            if (ev != null)
                View.BeginInvoke(new Action(() => ev(this, EventArgs.Empty)));
        }
        private void OnCustomRowDelete()
        {
            var ev = CustomRowDelete;
            if (ev != null)
                View.BeginInvoke(new Action(() => ev(this, EventArgs.Empty)));
        }
        private void OnSelectChanged()
        {
            // While suspended, the change is only recorded for EndSelection. Otherwise the pending
            // flag is cleared, then FocusedRowChanged and SelectedItemsChanged are raised in that
            // order, whether or not the view is created or disposed.
            if (_flag.HasFlag(GridViewFlag.Suspended))
            {
                _flag |= GridViewFlag.SelectChanged;
                return;
            }

            _flag &= ~GridViewFlag.SelectChanged;

            if (View.Created && !View.IsDisposed)
            {
                FocusedRowChanged?.Invoke(this, EventArgs.Empty);
                SelectedItemsChanged?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                FocusedRowChanged?.Invoke(this, EventArgs.Empty);
                SelectedItemsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private static ProxyColumn CreateProxyColumn(DataGridViewColumn column) => new ProxyColumn(column);
        /// <summary>
        /// The new source column is wrapped in a temporary ProxyColumn, and that proxy and the
        /// given column are passed to CloneHelper.ShallowInterfaceUpdate. Whatever is written to
        /// the proxy lands on the source column through its pass-through setters. Values the proxy
        /// keeps in its own fields stay in that discarded proxy.
        /// </summary>
        private static DataGridViewColumn CreateSourceColumn(IListColumn column)
        {
            var source = CreateColumn(column.ColumnType ?? typeof(string), column.Editable);
            var proxy = new ProxyColumn(source);
            CloneHelper.ShallowInterfaceUpdate<IListColumn>(column, proxy);
            return source;
        }
        private static DataGridViewColumn? GetSourceColumn(IListColumn column) => column is ProxyColumn proxyColumn ? proxyColumn.SourceColumn : null;
        /// <summary>
        /// Editable enum columns become a flat combo box whose items pair each enum value (Item1,
        /// stored) with its display name (Item2, shown). Bool columns become a two-state check box
        /// column. Everything else, including read-only enums, uses GridUniversalColumn.
        /// </summary>
        private static DataGridViewColumn CreateColumn(Type valueType, bool editable)
        {
            if (valueType != null && valueType.IsEnum && editable)
            {
                return new DataGridViewComboBoxColumn()
                {
                    DataSource = Enum.GetValues(valueType).Cast<object>().Select(x => Tuple.Create(x, UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(x).DisplayName)).ToList(),
                    ValueMember = nameof(Tuple<object, string>.Item1),
                    DisplayMember = nameof(Tuple<object, string>.Item2),
                    FlatStyle = FlatStyle.Flat
                };
            }
            if (valueType != null && valueType == typeof(bool))
                return new DataGridViewCheckBoxColumn(false);

            return new GridUniversalColumn();
        }

        /// <summary>
        /// Most members read and write straight through to SourceColumn. Descriptor, CanWrite,
        /// GroupIndex, Attributes and UseInSearch are held only by the proxy instance, and
        /// CreateProxyColumn builds a new proxy each time.
        /// </summary>
        private class ProxyColumn : IListColumn
        {
            public DataGridViewColumn SourceColumn { get; }

            public IPropertyDescriptor Descriptor { get; set; }
            public string Name { get => SourceColumn.Name; set => SourceColumn.Name = value; }
            public string Caption { get => SourceColumn.HeaderText; set => SourceColumn.HeaderText = value; }
            public string FieldName { get => SourceColumn.DataPropertyName; set => SourceColumn.DataPropertyName = value; }
            public Func<object, bool> CanWrite { get; set; }
            public Type ColumnType { get => SourceColumn.ValueType; set => SourceColumn.ValueType = value; }
            public bool Editable { get => !SourceColumn.ReadOnly; set => SourceColumn.ReadOnly = !value; }
            public bool Visible { get => SourceColumn.Visible; set => SourceColumn.Visible = value; }
            public int VisibleIndex { get => SourceColumn.DisplayIndex; set => SourceColumn.DisplayIndex = value; }
            public bool Fixed { get => SourceColumn.Frozen; set => SourceColumn.Frozen = value; }
            public int GroupIndex { get; set; }
            public bool AutoSize { get => SourceColumn.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill; set => SourceColumn.AutoSizeMode = value ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.None; }
            /// <summary>
            /// Clamped to at least MinimumWidth, which never reads below 10. For example, setting
            /// Width to 4 on a column with no minimum stores 10.
            /// </summary>
            public int Width { get => SourceColumn.Width; set => SourceColumn.Width = Math.Max(MinimumWidth, value); }
            public int MinimumWidth { get => Math.Max(10, SourceColumn.MinimumWidth); set => SourceColumn.MinimumWidth = Math.Max(10, value); }
            /// <summary>
            /// Both alignment axes share one DataGridViewContentAlignment, so each setter rebuilds
            /// it from the new axis and the current value of the other. Setting horizontal to End
            /// while vertical reads Center gives MiddleRight.
            /// </summary>
            public UIAlignment HorizontalAlignment { get => GetHorizontalAlignment(SourceColumn.DefaultCellStyle.Alignment); set => SourceColumn.DefaultCellStyle.Alignment = GetAligment(value, VerticalAlignment); }
            public UIAlignment VerticalAlignment { get => GetVerticalAlignment(SourceColumn.DefaultCellStyle.Alignment); set => SourceColumn.DefaultCellStyle.Alignment = GetAligment(HorizontalAlignment, value); }
            public string DisplayFormat { get => SourceColumn.DefaultCellStyle.Format; set => SourceColumn.DefaultCellStyle.Format = value; }

            public IList<Attribute> Attributes { get; set; } = Array.Empty<Attribute>();
            /// <summary>
            /// Only GridUniversalColumn has an icon-only mode. For any other column the getter is
            /// false and the setter does nothing; the discard lets the conditional assignment stand
            /// in an expression body.
            /// </summary>
            public bool IsIconOnly { get => SourceColumn is GridUniversalColumn g && g.ImageOnly; set => _ = SourceColumn is GridUniversalColumn g && (g.ImageOnly = value); }
            public IImageProvider CustomImageProvider
            {
                get => SourceColumn is GridUniversalColumn g ? g.ImageProvider : null;
                set
                {
                    if (SourceColumn is GridUniversalColumn g)
                        g.ImageProvider = value;
                }
            }
            public ILinkProvider CustomLinkProvider { get => null; set { } }
            public bool UseInSearch { get; set; }

            public ProxyColumn(DataGridViewColumn column)
            {
                Guard.ArgumentNotNull(column, nameof(column));

                SourceColumn = column;
            }

            /// <summary>
            /// Start and any unlisted horizontal value map to the left alignments, where a vertical
            /// value other than Start or End means middle. In the Center and End branches, anything
            /// other than Center or End means top.
            /// </summary>
            private static DataGridViewContentAlignment GetAligment(UIAlignment horizontal, UIAlignment vertical)
            {
                switch (horizontal)
                {
                    case UIAlignment.Center: return vertical == UIAlignment.Center ? DataGridViewContentAlignment.MiddleCenter : vertical == UIAlignment.End ? DataGridViewContentAlignment.BottomCenter : DataGridViewContentAlignment.TopCenter;
                    case UIAlignment.End: return vertical == UIAlignment.Center ? DataGridViewContentAlignment.MiddleRight : vertical == UIAlignment.End ? DataGridViewContentAlignment.BottomRight : DataGridViewContentAlignment.TopRight;
                    default: return vertical == UIAlignment.Start ? DataGridViewContentAlignment.TopLeft : vertical == UIAlignment.End ? DataGridViewContentAlignment.BottomLeft : DataGridViewContentAlignment.MiddleLeft;
                }
            }
            /// <summary>
            /// NotSet and the left alignments read as Start.
            /// </summary>
            private static UIAlignment GetHorizontalAlignment(DataGridViewContentAlignment alignment)
            {
                switch (alignment)
                {
                    case DataGridViewContentAlignment.TopCenter:
                    case DataGridViewContentAlignment.MiddleCenter:
                    case DataGridViewContentAlignment.BottomCenter:
                        return UIAlignment.Center;

                    case DataGridViewContentAlignment.TopRight:
                    case DataGridViewContentAlignment.MiddleRight:
                    case DataGridViewContentAlignment.BottomRight:
                        return UIAlignment.End;

                    default:
                        return UIAlignment.Start;
                }
            }
            /// <summary>
            /// NotSet and the middle alignments read as Center, so a fresh column reads as
            /// vertically centred.
            /// </summary>
            private static UIAlignment GetVerticalAlignment(DataGridViewContentAlignment alignment)
            {
                switch (alignment)
                {
                    case DataGridViewContentAlignment.TopLeft:
                    case DataGridViewContentAlignment.TopCenter:
                    case DataGridViewContentAlignment.TopRight:
                        return UIAlignment.Start;

                    case DataGridViewContentAlignment.BottomLeft:
                    case DataGridViewContentAlignment.BottomCenter:
                    case DataGridViewContentAlignment.BottomRight:
                        return UIAlignment.End;

                    default:
                        return UIAlignment.Center;
                }
            }
        }
        /// <summary>
        /// Bit values let Suspended and a pending SelectChanged be set in _flag at the same time.
        /// </summary>
        [Flags]
        private enum GridViewFlag
        {
            None = 0,
            Suspended = 1,
            SelectChanged = 1 << 1,
        }
    }
}
