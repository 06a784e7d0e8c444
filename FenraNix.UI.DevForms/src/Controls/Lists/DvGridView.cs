/*
 * Adapts a DevExpress ColumnView (plain grid, advanced banded grid or layout view) to
 * IGridViewLegacy, turning the view's focus, selection, columns, layout, context menu, cell
 * styling, custom drawing, editing and drag and drop into calls on the DataSourceAdapter held by
 * the owning DvGridControl. Each GridColumn is paired with a ProxyColumn stored in its Tag, and
 * that proxy carries the IColumnDescriptor the adapter uses to return a UICell for a data source
 * index; display text, styles, icons and links all come from that cell. Focus and selection set
 * before the view raises its first FocusedRowChanged after a data source change are kept in fields
 * and applied when that event arrives, and OnDataSourceChanging restarts that cycle. Row enter,
 * insert, delete and LayoutChanged notifications are posted to the grid control with BeginInvoke,
 * so subscribers run after the triggering key, mouse or layout event has finished.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Components.Styles;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.DevForms.Controls.Menus;
using FenraNix.UI.DevForms.Resources;
using FenraNix.UI.Styles;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls.Lists;
using FenraNix.UI.WinForms.Drawing;
using FenraNix.UI.WinForms.Utils;
using FenraNix.UI.WinForms.Windows;
using FenraNix.Utils;
using GridView = DevExpress.XtraGrid.Views.Grid.GridView;

namespace FenraNix.UI.DevForms.Controls.Lists
{
    /// <summary>
    /// Most members forward to View; members that need GridView-only options check the view type
    /// and return a neutral value (false, -1, empty) for other views.
    /// </summary>
    internal class DvGridView : IGridViewLegacy
    {
        /// <summary>
        /// Incremented on every Layout event; a posted callback raises LayoutChanged only if its
        /// captured value is still current, so three quick Layout events (versions 1, 2, 3) give
        /// one LayoutChanged, from the callback holding 3.
        /// </summary>
        private int _layoutChangedVersion = 0;
        /// <summary>
        /// Live proxy list over View.Columns built in the constructor; Columns exposes the same
        /// list cast to IGridControlColumn.
        /// </summary>
        private IList<IGridControlColumn> _columns;
        private ColumnView _view;
        /// <summary>
        /// Holds the newest requested find text; the posted assignment in FindFilterText reads this
        /// field when it runs, so a later set made before the post runs wins.
        /// </summary>
        private string _findFilterText;

        /// <summary>
        /// False until the first FocusedRowChanged after a data source change (or a change to an
        /// empty source); while false, FocusedItem and SelectedItems read and write _focusedRow and
        /// _selectedRows instead of the view.
        /// </summary>
        private bool _focusedRowInitialized;
        private object _focusedRow;
        private System.Collections.IList _selectedRows;

        /// <summary>
        /// The editor opened by ShownEditor, kept so HiddenEditor can detach its EditValueChanged
        /// handler; _activeEditorValueChanged records whether that editor changed any value.
        /// </summary>
        private BaseEdit _activeEditor;
        private bool _activeEditorValueChanged;
        /// <summary>
        /// Nesting count of running async prefetches from TopRowChanged; the loading panel appears
        /// when it goes from 0 to 1 and hides when it returns to 0.
        /// </summary>
        private int _loadingLevel;

        /// <summary>
        /// Nesting counter; while above zero, RefreshItems does nothing.
        /// </summary>
        private int _suppressRefreshItems;

        public event EventHandler FocusedRowChanged;
        public event EventHandler SelectedRowsChanged;
        public event EventHandler<UIItemEventArgs> RowEnter;
        public event EventHandler CustomRowInsert;
        public event EventHandler<UIItemEventArgs> CustomRowDelete;
        public event EventHandler LayoutChanged;

        public ColumnView View => _view;
        public DvGridControl GridControl { get; }
        internal DataSourceAdapter DataSourceAdapter => GridControl.DataSourceAdapter;

        public GridViewType ViewType => DvGridControl.GetViewType(View);

        /// <summary>
        /// Views whose OptionsSelection is not GridOptionsSelection (such as a layout view) can
        /// report only MultipleRow or SingleRow, since cell and checkbox modes are read from
        /// GridOptionsSelection.
        /// </summary>
        public GridControlSelectMode SelectMode
        {
            get
            {
                var optionsSelection = View.OptionsSelection;
                var xmode = optionsSelection as GridOptionsSelection;

                if (optionsSelection.MultiSelect)
                {
                    if (xmode != null && xmode.MultiSelectMode == GridMultiSelectMode.CellSelect)
                        return GridControlSelectMode.MultipleCell;
                    if (xmode != null && xmode.MultiSelectMode == GridMultiSelectMode.CheckBoxRowSelect)
                        return GridControlSelectMode.MultipleCheckBox;
                    return GridControlSelectMode.MultipleRow;
                }

                if (xmode != null && xmode.MultiSelectMode == GridMultiSelectMode.CellSelect)
                    return GridControlSelectMode.SingleCell;
                return GridControlSelectMode.SingleRow;
            }
            set
            {
                var optionsSelection = View.OptionsSelection;
                var xmode = optionsSelection as GridOptionsSelection;

                // Without GridOptionsSelection just the multi-select flag can be set: MultipleRow
                // turns it on and every other mode turns it off.
                if (xmode == null)
                {
                    optionsSelection.MultiSelect = value == GridControlSelectMode.MultipleRow;
                    return;
                }

                switch (value)
                {
                    case GridControlSelectMode.MultipleCell:
                        xmode.MultiSelect = true;
                        xmode.MultiSelectMode = GridMultiSelectMode.CellSelect;
                        break;
                    case GridControlSelectMode.SingleCell:
                        xmode.MultiSelect = false;
                        xmode.MultiSelectMode = GridMultiSelectMode.CellSelect;
                        break;
                    case GridControlSelectMode.MultipleRow:
                        xmode.MultiSelect = true;
                        xmode.MultiSelectMode = GridMultiSelectMode.RowSelect;
                        break;
                    case GridControlSelectMode.MultipleCheckBox:
                        xmode.MultiSelect = true;
                        xmode.MultiSelectMode = GridMultiSelectMode.CheckBoxRowSelect;

                        // Checkbox selection gets a 30 px selector column that is left out of
                        // printing and export, and selected and focused rows get transparent
                        // backgrounds so rows are not painted in a highlight colour.
                        xmode.CheckBoxSelectorColumnWidth = 30;
                        xmode.ShowCheckBoxSelectorInPrintExport = DefaultBoolean.False;

                        if (View is GridView gridView)
                        {
                            gridView.Appearance.SelectedRow.BackColor2 = Color.Transparent;
                            gridView.Appearance.SelectedRow.BackColor = Color.Transparent;
                            gridView.Appearance.FocusedRow.BackColor2 = Color.Transparent;
                            gridView.Appearance.FocusedRow.BackColor = Color.Transparent;
                        }

                        break;
                    default:
                        // Covers SingleRow and any value not listed above.
                        xmode.MultiSelect = false;
                        xmode.MultiSelectMode = GridMultiSelectMode.RowSelect;
                        break;
                }
            }
        }

        public int SelectedRowsCount => View.SelectedRowsCount;

        public object FocusedItem
        {
            // Before initialization the requested item is returned unchanged, even if no row holds
            // it yet.
            get => _focusedRowInitialized ? GetRow(FocusedRowHandle) : _focusedRow;
            set
            {
                // Before the view is ready the item is kept and applied by View_FocusedRowChanged.
                if (!_focusedRowInitialized)
                {
                    _focusedRow = value;
                    return;
                }

                if (!Equals(FocusedItem, value))
                {
                    // The search starts from the currently focused row's data source index, which
                    // GetFocusedRowHandle passes as a hint.
                    var focusedRowHandle = GetFocusedRowHandle(value);
                    if (!IsValidRowHandle(focusedRowHandle))
                    {
                        // An item not found in the grid is kept in _focusedRow; it is read again
                        // only after OnDataSourceChanging makes the field pending once more.
                        _focusedRow = value;
                        return;
                    }

                    View.FocusedRowHandle = focusedRowHandle;

                    if (IsValidRowHandle(focusedRowHandle))
                    {
                        // If the view did not take the new handle, the data is refreshed with the
                        // adapter cache cleared and the focus is set a second time.
                        if (View.FocusedRowHandle != focusedRowHandle)
                        {
                            RefreshItems(true);
                            View.FocusedRowHandle = focusedRowHandle;
                        }
                    }
                }
            }
        }
        public System.Collections.IList SelectedItems
        {
            // Before initialization this returns the list last assigned, not what the view has
            // selected.
            get => _focusedRowInitialized ? this.GetSelectedRows() : _selectedRows;
            set
            {
                // Stored even after initialization, so the last assigned list becomes the pending
                // selection after the next OnDataSourceChanging.
                _selectedRows = value;

                if (_focusedRowInitialized)
                    SetSelectedRowsCore(value);
            }
        }

        public int FocusedRowHandle
        {
            get => View.FocusedRowHandle;
            set => View.FocusedRowHandle = value;
        }

        public bool Editable
        {
            get => View.OptionsBehavior.Editable;
            set
            {
                // Cell focus is drawn in either cell selection mode or while editing is allowed;
                // row focus otherwise. Example: SingleRow with Editable false gives RowFocus.
                if (View is GridView xgrid)
                {
                    var selectMode = SelectMode;
                    xgrid.FocusRectStyle = selectMode == GridControlSelectMode.SingleCell ||
                                           selectMode == GridControlSelectMode.MultipleCell ||
                                           value
                        ? DrawFocusRectStyle.CellFocus
                        : DrawFocusRectStyle.RowFocus;
                }

                View.OptionsBehavior.Editable = value;

                // The indicator column depends on Editable, see RefreshIndicator.
                RefreshIndicator();
            }
        }
        public bool ReadOnly
        {
            // Read-only is judged from AllowAddRows alone, while the setter writes both
            // AllowAddRows and AllowDeleteRows.
            get => View.OptionsBehavior.AllowAddRows == DefaultBoolean.False;
            set
            {
                View.OptionsBehavior.AllowAddRows = value ? DefaultBoolean.False : DefaultBoolean.True;
                View.OptionsBehavior.AllowDeleteRows = value ? DefaultBoolean.False : DefaultBoolean.True;
                // The new-item row depends on ReadOnly, so it is recalculated here together with
                // the indicator.
                RefreshNewItemRowPosition();

                RefreshIndicator();
            }
        }

        public bool ColumnsAutoWidth
        {
            get => View is GridView { OptionsView: { ColumnAutoWidth: true } };
            set
            {
                var xgrid = View as GridView;
                if (xgrid != null)
                    xgrid.OptionsView.ColumnAutoWidth = value;
            }
        }

        public int RowCount => View.RowCount;
        public int RowHeight
        {
            // -1 is returned for views that are not a GridView; setting the value on those views
            // has no effect.
            get => View is GridView gridView ? gridView.RowHeight : -1;
            set
            {
                var gridView = View as GridView;
                if (gridView != null)
                    gridView.RowHeight = value;
            }
        }

        public bool ShowIndicator
        {
            get => View is GridView gridView && gridView.OptionsView.ShowIndicator;
            set
            {
                var gridView = View as GridView;
                if (gridView != null)
                    gridView.OptionsView.ShowIndicator = value;
            }
        }

        public string FindFilterText
        {
            get => View.FindFilterText;
            set
            {
                // Assignments equal to the current text, or made while
                // SuppressFindFilterTextChangedInternal is above zero, are ignored.
                if (View.FindFilterText != value && SuppressFindFilterTextChangedInternal == 0)
                {
                    _findFilterText = value;

                    // When the view has no find text yet, the assignment is posted through
                    // UIManager.Post instead of being applied at once; an existing text is
                    // replaced directly.
                    if (string.IsNullOrEmpty(View.FindFilterText))
                        UIManager.Post(this, () => View.FindFilterText = _findFilterText);
                    else
                        View.FindFilterText = _findFilterText;
                }
            }
        }
        /// <summary>
        /// Counter read by FindFilterText; any value other than zero blocks its setter.
        /// </summary>
        internal int SuppressFindFilterTextChangedInternal { get; set; }

        public bool EnableMasterViewMode
        {
            get => View is GridView gridView && gridView.OptionsDetail.EnableMasterViewMode;
            set
            {
                var gridView = View as GridView;
                if (gridView != null)
                    gridView.OptionsDetail.EnableMasterViewMode = value;
            }
        }

        public bool GroupByVisible
        {
            get => (View as GridView)?.OptionsView.ShowGroupPanel == true;
            set
            {
                var gridView = View as GridView;
                if (gridView != null)
                    gridView.OptionsView.ShowGroupPanel = value;
            }
        }
        public bool GroupFooterVisible
        {
            get => (View as GridView)?.OptionsView.GroupFooterShowMode == GroupFooterShowMode.VisibleAlways;
            set
            {
                var gridView = View as GridView;
                if (gridView != null)
                    gridView.OptionsView.GroupFooterShowMode = value
                        ? GroupFooterShowMode.VisibleAlways
                        : GroupFooterShowMode.Hidden;
            }
        }
        public bool FooterVisible
        {
            get => (View as GridView)?.OptionsView.ShowFooter == true;
            set
            {
                var gridView = View as GridView;
                if (gridView != null)
                    gridView.OptionsView.ShowFooter = value;
            }
        }

        public IList<IGridControlColumn> Columns { get; }
        /// <summary>
        /// Read by RefreshColumnSettings; setting it does not change the view until that method
        /// runs.
        /// </summary>
        public bool ColumnHeadersVisible { get; set; } = true;

        public DvGridView(DvGridControl gridControl, ColumnView view)
        {
            // Both arguments are required; a null one throws ArgumentNullException before any
            // handler is attached.
            GridControl = gridControl ?? throw new ArgumentNullException(nameof(gridControl));
            _view = view ?? throw new ArgumentNullException(nameof(view));

            // CreateProxyColumn turns each GridColumn into the proxy found in its Tag (or a new
            // one), and GetColumn maps a proxy back to its GridColumn.
            _columns = _view.Columns.ToTransformProxyListFormCollection<GridColumn, IGridControlColumn>(
                CreateProxyColumn,
                (x) => throw new NotSupportedException(),
                GetColumn);
            Columns = ((System.Collections.IList)_columns).ToCastListUnsafeFormCollection<ProxyColumn, IGridControlColumn>();

            // These handlers are attached for every view type; the block below adds styling,
            // drawing, menu and drag-and-drop handlers for GridView-based views.
            _view.KeyDown += View_KeyDown;
            _view.MouseDown += View_MouseDown;
            _view.MouseUp += View_MouseUp;
            _view.DoubleClick += View_DoubleClick;

            _view.FocusedRowChanged += View_FocusedRowChanged;
            _view.SelectionChanged += View_SelectionChanged;

            _view.RowCountChanged += View_RowCountChanged;
            _view.Layout += View_Layout;

            _view.CustomColumnDisplayText += View_CustomColumnDisplayText;

            _view.DataSourceChanged += View_DataSourceChanged;

            _view.ShowingEditor += View_ShowingEditor;
            _view.ShownEditor += View_ShownEditor;
            _view.HiddenEditor += View_HiddenEditor;

            _view.ColumnPositionChanged += View_ColumnPositionChanged;

            if (_view is GridView)
            {
                var v = (GridView)_view;
                v.PopupMenuShowing += ProxyXtraGridView_PopupMenuShowing;

                // Two RowCellStyle handlers run in the order attached: the row object's style
                // first, then the UICell's own style, so cell values set on the UICell override
                // the row object's.
                v.RowStyle += View_RowStyle;
                v.RowCellStyle += View_ObjectCellStyle;
                v.RowCellStyle += View_CellStyle;
                // The icon handler runs before the state strip handler, so the strip is painted
                // after the cell content.
                v.CustomDrawCell += View_CustomDrawCell;
                v.CustomDrawCell += View_CustomDrawCell_ModelState;
                v.TopRowChanged += View_TopRowChanged;

                // Drag
                v.MouseDown += View_Drag_MouseDown;
                v.MouseUp += View_Drag_MouseUp;
                v.MouseMove += View_Drag_MouseMove;

                // Drop
                gridControl.DragEnter += View_DragObjectStart;
                gridControl.DragLeave += View_DragObjectLeave;
                gridControl.DragOver += View_DragObjectOver;
                gridControl.DragDrop += View_DragObjectDrop;
            }

            // Once the control has a window handle, the focused row is scrolled into view.
            gridControl.HandleCreated += GridControl_HandleCreated;
        }

        public void RefreshItems(bool clearCache)
        {
            // Returns at once while a SuppressRefreshItems call is open, for example while
            // View_FocusedRowChanged raises its events.
            if (_suppressRefreshItems > 0)
                return;

            // Nothing is refreshed when there is no adapter or the adapter is in read-only mode;
            // clearCache drops the adapter's cached items before the grid reloads.
            if (DataSourceAdapter?.IsReadOnlyMode == false)
            {
                if (clearCache)
                    DataSourceAdapter.ClearCache();

                GridControl.RefreshDataSource();
            }
        }
        private void SuppressRefreshItems()
        {
            _suppressRefreshItems++;
        }
        private void ResumeRefreshItems(bool suppressRefresh = false)
        {
            // The refresh runs only when the last nested suppression closes and the caller did not
            // ask to skip it.
            if (--_suppressRefreshItems == 0 && !suppressRefresh)
                RefreshItems(true);
        }

        public int[] GetSelectedRowsHandles()
        {
            return View.GetSelectedRows();
        }

        public void BeginSelection()
        {
            View.BeginSelection();
        }
        public void EndSelection()
        {
            View.EndSelection();
        }

        public void SelectRow(int rowHandle)
        {
            View.SelectRow(rowHandle);
        }
        public void UnselectRow(int rowHandle)
        {
            View.UnselectRow(rowHandle);
        }

        public void ClearSelection()
        {
            View.ClearSelection();
        }
        public void ClearSorting()
        {
            View.ClearSorting();
        }

        public bool IsValidRowHandle(int rowHandle)
        {
            // Only InvalidRowHandle fails this check, so the negative handles of group rows count
            // as valid here.
            return rowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle;
        }

        public int GetRowHandle(int dataSourceIndex)
        {
            return View.GetRowHandle(dataSourceIndex);
        }
        public int GetRowHandle(object dataSourceItem)
        {
            return GetRowHandle(dataSourceItem, -1);
        }
        private int GetFocusedRowHandle(object dataSourceItem)
        {
            // The focused row's data source index is the search hint; a negative index (for a
            // group row or no focus) is normalised to -1. Example: focus on the row with data
            // source index 42 gives hint 42.
            var lastIndex = View.ViewRowHandleToDataSourceIndex(View.FocusedRowHandle);
            if (lastIndex < 0)
                lastIndex = -1;

            return GetRowHandle(dataSourceItem, lastIndex);
        }
        private int GetRowHandle(object dataSourceItem, int lastIndex)
        {
            // A null item or a grid with no data rows gives InvalidRowHandle without asking the
            // adapter.
            if (dataSourceItem == null || View.DataRowCount == 0)
                return DevExpress.XtraGrid.GridControl.InvalidRowHandle;

            // The adapter returns a handle whose Index is a data source index; without an adapter
            // the result is null, and the comparison with 0 is then false, giving
            // InvalidRowHandle.
            var rowHandle = DataSourceAdapter?.AdapterContext.FindRowHandle(dataSourceItem, new DataSourceItemHandle(lastIndex, dataSourceItem))?.Index;

            return rowHandle >= 0
                ? View.GetRowHandle(rowHandle.Value)
                : DevExpress.XtraGrid.GridControl.InvalidRowHandle;
        }

        public object GetRow(int rowHandle)
        {
            // Group rows and invalid handles have a negative data source index and give null, as
            // does a missing adapter.
            var index = View.ViewRowHandleToDataSourceIndex(rowHandle);
            return index >= 0
                ? DataSourceAdapter?.GetItem(index)
                : null;
        }

        /// <summary>
        /// Columns of a source the view named none for: the columns the source offers (a report's
        /// columns, not its folders), each told of the source before its rows are read.
        /// </summary>
        public void PopulateColumns(bool force = false)
        {
            var adapter = GridControl.DataSource as DataSourceAdapter;
            // Does nothing unless the grid is bound to a DataSourceAdapter whose source provides
            // column descriptors.
            if (!(adapter?.DataSource is ICustomItemTypeColumnsDescriptorProvider provider))
                return;
            // Columns made for an earlier source tell the new one what they read.
            if (Columns.Count > 0 && !force)
            {
                foreach (var column in Columns)
                    column.ColumnDescriptor.PrepareContext(adapter.DataContext);
                return;
            }
            // Reached when there are no columns or force is set; force is what
            // RestoreLayoutFromString passes, so existing columns are replaced.
            Columns.Clear();
            // Descriptors with a CustomColumnProvider are left out.
            foreach (var descriptor in provider.GetTypeColumnsDescriptor().Columns.Where(x => x.Column.CustomColumnProvider == null))
            {
                descriptor.Column.PrepareContext(adapter.DataContext);
                var column = CreateColumn(descriptor.Column);
                column.Caption = descriptor.DisplayName;
                Columns.Add(column);
                // Columns appear in descriptor order: three descriptors get VisibleIndex 0, 1 and
                // 2.
                column.VisibleIndex = Columns.Count - 1;
            }
        }
        private OptionsLayoutBase GetLayoutOptions()
        {
            // Plain grids use the options configured on the view; banded and layout views save and
            // restore the full layout.
            return ViewType == GridViewType.GridView
                ? View.OptionsLayout
                : OptionsLayoutBase.FullLayout;
        }
        public void SaveLayoutToStream(Stream stream)
        {
            View.SaveLayoutToStream(stream, GetLayoutOptions());
        }
        public string SaveLayoutToString()
        {
            using (var stream = new MemoryStream())
            {
                View.SaveLayoutToStream(stream, GetLayoutOptions());
                // The stream is rewound before reading because saving leaves the position at its
                // end.
                stream.Seek(0, SeekOrigin.Begin);

                using (var sr = new StreamReader(stream))
                    return sr.ReadToEnd();
            }
        }
        public void RestoreLayoutFromStream(Stream stream)
        {
            View.RestoreLayoutFromStream(stream, GetLayoutOptions());
        }
        public void RestoreLayoutFromString(string layout)
        {
            // The layout is laid over the columns the source gives, as on the grid's first showing;
            // with none, those columns show as they come.
            PopulateColumns(true);
            if (layout == null)
                return;
            // The string is encoded as UTF-8, which is what the StreamReader in SaveLayoutToString
            // decodes by default, so saved text restores unchanged.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(layout)))
                View.RestoreLayoutFromStream(stream, GetLayoutOptions());
        }

        private void ProxyXtraGridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Menus are changed only for a non-null menu on a GridView.
            if (e.Menu == null)
                return;

            if (!(_view is GridView gridView))
                return;

            // Insertion point for the items added after the sort entry; each insertion moves it
            // one further so groups keep the order they are added in.
            var index = 0;

            // Standard items are found by their localized caption from GridLocalizer.Active, so
            // matching follows the active localization; the ascending item is preferred, the
            // descending one used if it is missing.
            var miColumnSortAscending = e.Menu.Items.FirstOrDefault(x => x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnSortAscending))
                                        ?? e.Menu.Items.FirstOrDefault(x => x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnSortDescending));
            if (miColumnSortAscending != null)
            {
                // The sort item goes to the top; Settings, when offered, is inserted right below
                // it.
                e.Menu.Items.Move(miColumnSortAscending, 0);
                index++;

                // Settings
                if (DataSourceAdapter?.DataSource is IDataSourceWithSettings dws && dws.HasSettings)
                {
                    e.Menu.Items.Insert(1, new DXMenuItem(Strings.Settings, (s, e2) => dws.ShowSettingsAsync()));
                    index++;
                }

                // Reset
                if (DataSourceAdapter != null)
                    e.Menu.Items.Insert(index++, new DXMenuItem(Strings.Reset, (s, e2) => ResetLayout()));

                if (index < e.Menu.Items.Count)
                    e.Menu.Items[index].BeginGroup = true;
            }

            // Model Menu
            if (e.Menu.Items.Count > 0)
            {
                // Items from the platform's CustomControlMenuProvider go at the insertion point,
                // the first one starting a group; any exception while building them is caught so
                // the standard menu still opens.
                var cm = DevFormsPlatform.Instance?.CustomControlMenuProvider;
                if (cm != null)
                {
                    try
                    {
                        var sources = cm(GridControl).ToList();
                        if (sources.Count > 0)
                        {
                            var items = FormContextMenuHelper.CreateItems(sources, () => new DvContextMenuButton(), () => new DvContextSubMenuButton()).ToList();
                            for (var i = 0; i < items.Count; i++)
                            {
                                var item = (DXMenuItem)items[i];
                                if (i == 0)
                                    item.BeginGroup = true;

                                e.Menu.Items.Insert(index++, item);
                            }
                        }
                    }
                    // ReSharper disable once EmptyGeneralCatchClause
                    catch { }
                }
            }

            // Custom Menu
            if (e.Menu.Items.Count > 0)
            {
                // Platform custom items are turned into menu sources whose links run through the
                // section controller, and inserted after the model items.
                var customMenuItems = ((UIPlatform)DevFormsPlatform.Instance)?.GetCustomControlMenu(GridControl);
                if (customMenuItems != null && customMenuItems.Count > 0)
                {
                    var items = FormContextMenuHelper.CreateItems(customMenuItems.Select(x => x.ToMenuSource(a => GridControl.SectionController.ExecuteLinkAsync(a))).ToList(), () => new DvContextMenuButton(), () => new DvContextSubMenuButton()).ToList();
                    for (var i = 0; i < items.Count; i++)
                    {
                        var item = (DXMenuItem)items[i];
                        if (i == 0)
                            item.BeginGroup = true;

                        e.Menu.Items.Insert(index++, item);
                    }
                }
            }

            // Remove Standard Settings Menu
            var miStandardLayout = e.Menu.Items.FirstOrDefault(x => x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnGridLayout));
            if (miStandardLayout != null)
                e.Menu.Items.Remove(miStandardLayout);

            // Remove Standard Format Menu
            var miStandardFormat = e.Menu.Items.FirstOrDefault(x => x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuGroupFormatRules));
            if (miStandardFormat != null)
                e.Menu.Items.Remove(miStandardFormat);

            // Remove Standard Summary Menu
            var miStandardSummary = e.Menu.Items.FirstOrDefault(x => x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuFooterSumMenu));
            if (miStandardSummary != null)
                e.Menu.Items.Remove(miStandardSummary);

            var miStandardRuleColumn = e.Menu.Items.FirstOrDefault(x => x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnFormatRules));
            if (miStandardRuleColumn != null)
                e.Menu.Items.Remove(miStandardRuleColumn);

            var miFixedLeft = e.Menu.Items.FirstOrDefault(x => x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnFixedLeft));
            if (miFixedLeft != null)
            {
                // The fixed-left item is replaced at its own position by the width options below.
                var miIndex = e.Menu.Items.IndexOf(miFixedLeft);
                e.Menu.Items.Remove(miFixedLeft);

                // Column Auto Size
                if (e.HitInfo.InColumn && e.HitInfo.Column != null)
                {
                    var column = e.HitInfo.Column;
                    var caption = column.OptionsColumn.FixedWidth
                        ? Strings.TurnOffColumnFixedSize
                        : Strings.TurnOnColumnFixedSize;

                    e.Menu.Items.Insert(miIndex, new DXMenuItem(caption, (s, e2) => SwitchColumnAutoSize(column))
                    {
                        BeginGroup = false
                    });
                }

                // Inserted at the same position after the toggle, so "turn off auto size" ends up
                // above the column toggle; offered only with auto width on and more than one
                // column.
                if (View is GridView ev && ev.OptionsView.ColumnAutoWidth && View.Columns.Count > 1)
                {
                    e.Menu.Items.Insert(miIndex, new DXMenuItem(Strings.TurnOffColumnsAutoSize, (s, e2) => TurnOffColumnsAutoSize())
                    {
                        BeginGroup = true
                    });
                }
            }

            // Standard Layout Submenu
            var miGroupBy = e.Menu.Items.FirstOrDefault(x => x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuGroupPanelShow)
                                                             || x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuGroupPanelHide));
            // When the group panel item exists, group footer and footer toggles are appended at
            // the end; their captions reflect the current state when the menu opens.
            if (miGroupBy != null)
            {
                var id = gridView.OptionsView.GroupFooterShowMode == GroupFooterShowMode.VisibleAlways ? Strings.HideGroupFooter : Strings.ShowGroupFooter;
                EventHandler click1 = (s, e2) => gridView.OptionsView.GroupFooterShowMode = gridView.OptionsView.GroupFooterShowMode == GroupFooterShowMode.VisibleAlways ? GroupFooterShowMode.Hidden : GroupFooterShowMode.VisibleAlways;
                e.Menu.Items.Add(new DXMenuItem(id, click1)
                {
                    BeginGroup = true
                });

                var it = gridView.OptionsView.ShowFooter ? Strings.HideFooter : Strings.ShowFooter;
                EventHandler click2 = (s, e2) => gridView.OptionsView.ShowFooter = !gridView.OptionsView.ShowFooter;
                e.Menu.Items.Add(new DXMenuItem(it, click2)
                {
                    BeginGroup = false
                });
            }

            // The first item never starts a group, whatever the inserted items set.
            if (e.Menu.Items.Count > 0)
                e.Menu.Items[0].BeginGroup = false;

            // Expanding or collapsing all groups from the menu also sets the grid control's
            // AutoCollapseGroups to match.
            var miAll = e.Menu.Items.FirstOrDefault(x => x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuGroupPanelFullExpand));
            if (miAll != null)
                miAll.Click += (s, e2) => GridControl.AutoCollapseGroups = false;

            var miCollapseAll = e.Menu.Items.FirstOrDefault(x => x.Caption == GridLocalizer.Active.GetLocalizedString(GridStringId.MenuGroupPanelFullCollapse));
            if (miCollapseAll != null)
                miCollapseAll.Click += (s, e2) => GridControl.AutoCollapseGroups = true;
        }

        private void GridControl_HandleCreated(object sender, EventArgs e)
        {
            if (View is GridView gridView && View.IsValidRowHandle(View.FocusedRowHandle))
                gridView.MakeRowVisible(View.FocusedRowHandle);
        }

        private void View_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Return:
                {
                    // Return raises RowEnter for the focused item when there is a subscriber; the
                    // key is marked handled since the event is posted.
                    var item = FocusedItem;
                    if (item != null && OnRowEnter(item))
                    {
                        e.Handled = true;
                        return;
                    }

                    break;
                }
                case Keys.Insert:
                {
                    // Insert is handled only when CustomRowInsert has a subscriber; otherwise the
                    // grid handles the key.
                    if (OnCustomRowInsert())
                    {
                        e.Handled = true;
                        return;
                    }

                    break;
                }
                case Keys.Delete:
                {
                    var item = FocusedItem;
                    if (item != null)
                    {
                        // A CustomRowDelete subscriber takes the Delete key; otherwise a writable
                        // GridView deletes the row itself.
                        if (OnCustomRowDelete(item))
                        {
                            e.Handled = true;
                            return;
                        }

                        if (View is GridView && !ReadOnly)
                        {
                            // The deletion is posted; it removes whichever row is focused when the
                            // posted action runs and then asks the section to refresh.
                            View.GridControl.BeginInvoke(new Action(() =>
                            {
                                ((GridView)View).DeleteRow(FocusedRowHandle);
                                e.Handled = true;

                                GridControl.SectionController.RequestRefresh();
                            }));
                        }
                    }
                    break;
                }
            }
        }
        private void View_MouseDown(object sender, MouseEventArgs e)
        {
            if (!(sender is GridView gridView))
                return;

            var info = gridView.CalcHitInfo(e.Location);
            // Only presses inside a row cell are handled here.
            if (!info.InRowCell)
                return;

            if (e.Button == MouseButtons.Right)
            {
                // A right click shows the grid's item menu at the click position, posted so the
                // grid finishes its own mouse handling first; without an item menu nothing
                // appears.
                GridControl.BeginInvoke(new Action(() =>
               {
                   var items = GridControl.ItemMenu?.Items;
                   if (items == null)
                       return;

                   UIAppContext.Current.ShowContextMenuAsync(((object)GridControl, e.Location), items);
               }));
                return;
            }

            // A press on an editable checkbox column focuses that cell, opens its editor and
            // toggles it, so one click flips the value; the mouse event is then marked handled.
            if (info.Column.RealColumnEdit is RepositoryItemCheckEdit && info.Column.RealColumnEdit.Editable)
            {
                gridView.FocusedColumn = info.Column;
                gridView.FocusedRowHandle = info.RowHandle;

                gridView.ShowEditor();

                if (gridView.ActiveEditor is CheckEdit tb)
                {
                    tb.Toggle();
                    DXMouseEventArgs.GetMouseArgs(e).Handled = true;
                }
            }
        }
        private void View_MouseUp(object sender, MouseEventArgs e)
        {
            // Raised for every mouse up, before any of the checks below.
            CellMouseClick?.Invoke(this, e);

            // Only left clicks that are not the end of a column resize or drag go further.
            if (e.Button != MouseButtons.Left || View.IsSizingState || View.IsDraggingState)
                return;

            GridColumn hitColumn = null;
            var hitRowHandle = -1;

            if (sender is GridView gridView)
            {
                var info = gridView.CalcHitInfo(e.Location);
                if (info.InColumn)
                {
                    // With sorting off, the header click's sort is reset to None and the click is
                    // consumed.
                    if (!GridControl.AllowSorting)
                    {
                        info.Column.SortOrder = ColumnSortOrder.None;
                        DXMouseEventArgs.GetMouseArgs(e).Handled = true;
                        return;
                    }

                    var descriptor = GetProxyColumn(info.Column)?.ColumnDescriptor;
                    if (descriptor != null)
                    {
                        // When the adapter sorts this column itself, the grid's sort is cleared
                        // and the data source rebuilt so rows come in the adapter's order.
                        if (DataSourceAdapter?.AdapterContext.CustomSort(descriptor) == true)
                        {
                            info.Column.SortOrder = ColumnSortOrder.None;
                            DXMouseEventArgs.GetMouseArgs(e).Handled = true;

                            GridControl.RecreateDataSource(DataSourceAdapter);
                            return;
                        }
                    }

                    // Otherwise the adapter context is switched to prepare-all mode before the
                    // grid applies its own sort.
                    if (DataSourceAdapter != null)
                        DataSourceAdapter.AdapterContext.IsPrepareAllMode = true;
                }
                else if (info.InRowCell)
                {
                    hitColumn = info.Column;
                    hitRowHandle = info.RowHandle;
                }
            }
            else
            {
                if (sender is LayoutView view)
                {
                    var info = view.CalcHitInfo(e.Location);
                    if (info.InFieldValue)
                    {
                        hitColumn = info.Column;
                        hitRowHandle = info.RowHandle;
                    }
                }
            }

            // A cell whose UICell has a link runs it, through the section controller when there is
            // one, otherwise as a UICommand through UIManager; the click goes no further.
            var link = hitColumn != null && IsValidRowHandle(hitRowHandle)
                ? GetCell(hitColumn, View.GetDataSourceRowIndex(hitRowHandle))?.Link
                : null;
            if (link != null)
            {
                DXMouseEventArgs.GetMouseArgs(e).Handled = true;

                if (GridControl.SectionController != null)
                    GridControl.SectionController?.ExecuteLinkAsync(link);
                else
                    UIManager.ExecuteAsync(this, UICommand.Link(link));

                return;
            }

            // In one-click mode a plain left click in a cell is treated as a double click, which
            // raises RowEnter.
            if (GridControl.OneClickMode)
                View_DoubleClick(sender, e);
        }
        private void View_DoubleClick(object sender, EventArgs e)
        {
            // The current cursor position is used, since EventArgs carries no location.
            var point = View.GridControl.PointToClient(Control.MousePosition);

            var hit = false;
            var rowHandle = FocusedRowHandle;
            if (View is GridView)
            {
                var info = ((GridView)View).CalcHitInfo(point);
                var column = info.Column;
                // Double clicks on checkbox cells are ignored so toggling a box does not also
                // enter the row.
                if (info.InRowCell && column.RealColumnEdit is RepositoryItemCheckEdit)
                    return;

                // RowEnter is raised only when the clicked row is the focused row.
                hit = IsValidRowHandle(info.RowHandle) && info.RowHandle == rowHandle;
            }
            else if (View is LayoutView)
            {
                var info = ((LayoutView)View).CalcHitInfo(point);
                hit = IsValidRowHandle(info.RowHandle) && info.RowHandle == rowHandle;
            }

            if (hit)
            {
                var item = GetRow(rowHandle);
                if (item != null)
                    OnRowEnter(item);
            }
        }

        private void View_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // First event after a data source change: the view is now ready, and pending focus and
            // selection are applied to it.
            if (!_focusedRowInitialized)
            {
                _focusedRowInitialized = true;

                if (_focusedRow != null || _selectedRows != null)
                {
                    var item = _focusedRow;
                    var items = _selectedRows;
                    _selectedRows = null;
                    _focusedRow = null;

                    // Pending focus is applied before pending selection; when anything was
                    // pending, this event returns without raising FocusedRowChanged or
                    // SelectedRowsChanged.
                    if (item != null)
                        View.FocusedRowHandle = GetFocusedRowHandle(item);

                    if (items != null)
                        SetSelectedRowsCore(items);

                    return;
                }
            }
            else if (IsNeedGoToFocusedRow(View.FocusedRowHandle))
            {
                // A focused row that is not fully visible is scrolled to in a posted action, which
                // checks again when it runs since the view may have changed.
                GridControl.BeginInvoke(new Action(() =>
                {
                    if (IsNeedGoToFocusedRow(View.FocusedRowHandle))
                        ((GridView)View).MakeRowVisible(View.FocusedRowHandle);
                }));
            }

            // Handlers of the two events cannot trigger RefreshItems; afterwards a refresh with
            // cleared cache runs only when no valid row is focused.
            SuppressRefreshItems();
            try
            {
                OnFocusedRowChanged();
                OnSelectedRowsChanged();
            }
            finally
            {
                ResumeRefreshItems(IsValidRowHandle(FocusedRowHandle));
            }
        }
        private void View_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            // The DevExpress selection arguments are forwarded as the event arguments.
            SelectedRowsChanged?.Invoke(this, e);
        }
        private void View_RowCountChanged(object sender, EventArgs e)
        {
            // The row under the focused handle can change with the row count, so focus subscribers
            // are told.
            OnFocusedRowChanged();
        }
        private void View_Layout(object sender, EventArgs e)
        {
            var version = ++_layoutChangedVersion;

            // Without a window handle nothing is posted and no LayoutChanged is raised.
            if (View.GridControl.IsHandleCreated)
                View.GridControl.BeginInvoke(new Action(() =>
                {
                    if (version == _layoutChangedVersion)
                        LayoutChanged?.Invoke(this, e);
                }));
        }

        internal void OnDataSourceChanging()
        {
            // _focusedRow and _selectedRows keep their values and become the pending focus and
            // selection for the new source.
            _focusedRowInitialized = false;
        }
        private void View_DataSourceChanged(object sender, EventArgs e)
        {
            // The new-item row depends on the data source, so it is recalculated first.
            RefreshNewItemRowPosition();

            // With zero rows the pending focus and selection are not applied by
            // View_FocusedRowChanged.
            if (View.RowCount == 0)
                // Fix ignore FocusedRowChanged event when DataSource is not GridDataSource
                _focusedRowInitialized = true;
        }

        private async void View_TopRowChanged(object sender, EventArgs e)
        {
            // Only async adapters need rows prepared as the view scrolls.
            if (DataSourceAdapter is { IsAsync: true })
            {
                var view = (GridView)View;
                var loaded = false;

                if (_loadingLevel++ == 0)
                    view.ShowLoadingPanel();
                try
                {
                    // The prefetch starts 10 rows above the top row and covers the rows on screen
                    // plus 10. Example: top row 50 with 30 rows shown gives PrepareAsync(40, 40);
                    // top row 3 starts at 0.
                    var prefetch = ((GridViewInfo)view.GetViewInfo()).RowsInfo.Count;
                    loaded = await DataSourceAdapter.PrepareAsync(Math.Max(0, view.TopRowIndex - 10), prefetch + 10);
                }
                finally
                {
                    // The last running prefetch hides the panel and, if it loaded rows, posts a
                    // data refresh so they appear.
                    if (--_loadingLevel == 0)
                    {
                        view.HideLoadingPanel();
                        if (GridControl?.IsHandleCreated == true && loaded)
                            GridControl.BeginInvoke(new Action(() => _view.RefreshData()));
                    }
                }
            }
        }
        private void View_RowStyle(object sender, RowStyleEventArgs e)
        {
        }
        /// <summary>
        /// A row that styles itself (IGridRowObjectStyleProvider, IGridCellObjectStyleProvider)
        /// colours its cells as the tree does: a cell's own value wins over the row's unless it is
        /// default.
        /// </summary>
        private void View_ObjectCellStyle(object sender, RowCellStyleEventArgs e)
        {
            var row = GetRow(e.RowHandle);
            var cellStyle = (row as IGridCellObjectStyleProvider)?.GetCellStyle(e.Column.FieldName);
            var rowStyle = (row as IGridRowObjectStyleProvider)?.GetRowStyle();
            if (rowStyle == null && cellStyle == null)
                return;

            // Example: cell back colour default and row red gives red; cell blue gives blue. With
            // no row style the cell's value is used, and a default value then leaves the
            // appearance unchanged.
            var bg = cellStyle != null && (rowStyle == null || !cellStyle.BackColor.IsDefault) ? cellStyle.BackColor : rowStyle.BackColor;
            if (!bg.IsDefault)
            {
                var color = bg.ToColor(e.Appearance.BackColor);
                e.Appearance.BackColor = color;
                e.Appearance.BackColor2 = color;
            }
            var fg = cellStyle != null && (rowStyle == null || !cellStyle.ForeColor.IsDefault) ? cellStyle.ForeColor : rowStyle.ForeColor;
            if (!fg.IsDefault)
                e.Appearance.ForeColor = fg.ToColor(e.Appearance.ForeColor);
            var font = cellStyle != null && (rowStyle == null || !cellStyle.Font.IsDefault) ? cellStyle.Font : rowStyle.Font;
            // From the font only the style (bold, italic and so on) is applied, as a delta on the
            // current font.
            if (!font.IsDefault)
                e.Appearance.FontStyleDelta = font.ToFont(e.Appearance.Font).Style;
            if (cellStyle?.Alignment != null)
                e.Appearance.TextOptions.HAlignment = DevFormsTypeConverter.ToHorzAlignment(cellStyle.Alignment.Value);
        }
        private void View_CellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Runs after View_ObjectCellStyle, so UICell values override the row object's; here
            // the whole font is replaced, not just its style.
            var cell = GetCell(e.Column, View.GetDataSourceRowIndex(e.RowHandle));
            if (cell == null)
                return;

            if (!cell.Font.IsDefault)
                e.Appearance.Font = cell.Font.ToFont(e.Appearance.Font);

            if (!cell.Color.IsDefault)
                e.Appearance.ForeColor = cell.Color.ToColor(e.Appearance.ForeColor);

            if (!cell.BackgroundColor.IsDefault)
            {
                var color = cell.BackgroundColor.ToColor(e.Appearance.BackColor);
                e.Appearance.BackColor = color;
                e.Appearance.BackColor2 = color;
            }

            if (cell.Alignment != null)
                e.Appearance.TextOptions.HAlignment = DevFormsTypeConverter.ToHorzAlignment(cell.Alignment.Value);
            if (cell.VerticalAlignment != null)
                e.Appearance.TextOptions.VAlignment = DevFormsTypeConverter.ToVertAlignment(cell.VerticalAlignment.Value);

            // Link cells are underlined and drawn in the link colour unless the cell gives its own
            // font or colour.
            if (cell.Link != null)
            {
                if (cell.Font.IsDefault)
                    e.Appearance.FontStyleDelta = FontStyle.Underline;

                if (cell.Color.IsDefault)
                    e.Appearance.ForeColor = UIStyleManager.LinkColor.ToColor();
            }
        }

        private void View_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // ListSourceRowIndex is already a data source index, which is what GetCell expects.
            var cell = GetCell(e.Column, e.ListSourceRowIndex);
            if (cell == null)
                return;

            // A caption the column gave the cell is shown; a cell whose caption is its plain value
            // (the adapter's, where the column gave none) shows the value in the column's format.
            // The cell's row is given to the editor meanwhile, for a dictionary with a list per row.
            DvListHelper.DisplayTextRow = cell.Component;
            try
            {
                // Example: value 12.5 with caption "12.5" in a culture using a point separator is
                // formatted by the column's editor; a caption such as "High" is shown as it is.
                e.DisplayText = cell.Caption == Convert.ToString(cell.Value, System.Globalization.CultureInfo.CurrentCulture)
                    ? e.Column.RealColumnEdit.GetDisplayText(cell.Value)
                    : cell.Caption;
            }
            finally
            {
                DvListHelper.DisplayTextRow = null;
            }
        }
        private void View_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            var cell = GetCell(e.Column, View.GetDataSourceRowIndex(e.RowHandle));
            if (cell == null)
                return;

            // Cells with neither icon nor image keep the grid's default drawing.
            if (cell.Icon == null && cell.Image == null)
                return;

            var column = GetProxyColumn(e.Column);
            // imageOnly is true for Image and Icon display types. For those the image may be
            // centred and no text is drawn. For other types the icon sits at the left and the text
            // is drawn after it.
            var imageOnly = column.ColumnDescriptor.DisplayType.In(UIColumnDisplayType.Image, UIColumnDisplayType.Icon);
            // Margins: 2 px across, and 2 px down when the cell is at least 20 px high, else 1.
            // Example: a 100 x 18 cell gives lx 2, ly 1, box 96 x 16.
            var lx = 2;
            var ly = e.Bounds.Height >= 20 ? 2 : 1;
            var sx = e.Bounds.Width - lx * 2;
            var sy = e.Bounds.Height - ly * 2;
            Image image;
            // The cell's colour, or the primary text colour when it is default, is passed to the
            // image conversion, with black as fallback.
            var color = cell.Color.IsDefault ? UIStyleManager.PrimaryTextColor : cell.Color;
            // An Image column draws only the cell's Image and every other display type only its
            // Icon; if the matching one is missing, default drawing is kept.
            if (column.ColumnDescriptor.DisplayType == UIColumnDisplayType.Image)
            {
                if (cell.Image == null)
                    return;

                image = WinFormsTypesConverter.ToImage(cell.Image, Math.Min(sx, sy), WinFormsTypesConverter.ToColor(color, Color.Black));
            }
            else
            {
                if (cell.Icon == null)
                    return;

                // The icon box is at least 16 x 16 even in a small cell.
                sx = Math.Max(sx, 16);
                sy = Math.Max(sy, 16);
                image = WinFormsTypesConverter.ToImage(cell.Icon, Math.Min(sx, sy), WinFormsTypesConverter.ToColor(color, Color.Black));
            }
            if (image != null)
            {
                // The image is scaled to fit the box; the scaled size is used for placement and
                // drawing.
                var scale = ImageHelper.ImageScale(image.Width, image.Height, sx, sy);
                var isz = (int)scale.Width;
                var isy = (int)scale.Height;

                // The image is centred across only in Image and Icon columns with centre
                // alignment; otherwise it starts at the left margin.
                var x = e.Appearance.TextOptions.HAlignment == HorzAlignment.Center && imageOnly
                    ? e.Bounds.X + (e.Bounds.Width - isz) / 2
                    : e.Bounds.X + lx;

                var y = e.Appearance.TextOptions.VAlignment == VertAlignment.Center
                    ? e.Bounds.Y + (e.Bounds.Height - isy) / 2
                    : e.Bounds.Y + ly;

                // Because the event is marked handled below, the grid paints nothing itself, so
                // the background and focus rectangle are drawn here.
                if (e.Cell is GridCellInfo info)
                {
                    e.Cache.Paint.FillRectangle(e.Graphics, e.Appearance.GetBackColor(), info.Bounds);

                    if ((info.State & GridRowCellState.FocusedCell) != 0)
                        e.Cache.Paint.DrawFocusRectangle(e.Graphics, info.Bounds, e.Appearance.GetForeColor(), e.Appearance.GetBackColor());
                }

                e.Graphics.DrawImage(image, new Rectangle(x, y, isz, isy));

                if (!imageOnly)
                {
                    // Text starts 22 px from the cell's left edge whatever the scaled icon width;
                    // a 16 px icon at x + 2 ends at x + 18.
                    var textDestinationRect = new Rectangle(e.Bounds.X + 22, e.Bounds.Y, e.Bounds.Width - 24, e.Bounds.Height);
                    e.Appearance.DrawString(e.Cache, e.DisplayText, textDestinationRect);
                }

                e.Handled = true;
            }
        }
        private void View_CustomDrawCell_ModelState(object sender, RowCellCustomDrawEventArgs e)
        {
            // The strip is drawn on the first visible column only.
            if (e.Column.VisibleIndex != 0)
                return;

            var styleProvider = GridControl.ItemStateStyleProvider;
            if (styleProvider == null)
                return;

            var row = GetRow(e.RowHandle);
            if (row == null)
                return;

            // The row's data state colour comes from the grid control's provider; an empty colour
            // draws nothing.
            var color = styleProvider.GetDataStateColor(row).ToColor(Color.Empty);
            if (color.IsEmpty)
                return;

            // A 3 px strip from one pixel left of the cell over its full height plus one pixel
            // above and below.
            using (var sb = new SolidBrush(color))
                e.Graphics.FillRectangle(sb, e.Bounds.Left - 1, e.Bounds.Top - 1, 3, e.Bounds.Height + 2);
        }

        private void View_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Editing is left to the grid when there is no proxy column, focused item or adapter.
            var column = GetProxyColumn(View.FocusedColumn);
            if (column == null)
                return;

            var item = FocusedItem;
            if (item == null)
                return;

            var adapter = DataSourceAdapter;
            if (adapter == null)
                return;

            try
            {
                // The descriptor decides per item whether the value can be written; false cancels
                // the editor.
                if (!column.ColumnDescriptor.CanWrite(adapter.DataContext, item))
                {
                    e.Cancel = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                // A failing check is shown to the user, and the editor is still allowed to open.
                GridControl.SectionController.ShowExceptionAsync(ex);
            }
        }
        private void View_ShownEditor(object sender, EventArgs e)
        {
            _activeEditor = View.ActiveEditor;
            _activeEditorValueChanged = false;

            // The handler is detached in View_HiddenEditor, so each opened editor carries it at
            // most once.
            if (_activeEditor != null)
                _activeEditor.EditValueChanged += ActiveEditor_EditValueChanged;
        }
        private void View_HiddenEditor(object sender, EventArgs e)
        {
            if (_activeEditor != null)
            {
                _activeEditor.EditValueChanged -= ActiveEditor_EditValueChanged;
                _activeEditor = null;

                // The section is asked to refresh only when the closed editor changed a value.
                if (_activeEditorValueChanged)
                    GridControl.SectionController?.RequestRefresh();
            }
        }
        private void View_ColumnPositionChanged(object sender, EventArgs e)
        {
        }
        private void ActiveEditor_EditValueChanged(object sender, EventArgs e)
        {
            _activeEditorValueChanged = true;

            // Each change is posted to the data source at once instead of when the editor closes.
            View.PostEditor();
        }

        internal void OnSummaryChanged(GridColumn column, GridSummaryItem summaryItem)
        {
            // CreateProxyColumn returns the proxy already in the column's Tag, or attaches a new
            // one.
            CreateProxyColumn(column)?.RefreshSummaryDisplayFormat(summaryItem);
        }
        internal void OnFocusedRowChanged()
        {
            FocusedRowChanged?.Invoke(this, EventArgs.Empty);
        }
        internal void OnSelectedRowsChanged()
        {
            SelectedRowsChanged?.Invoke(this, EventArgs.Empty);
        }
        private void SetSelectedRowsCore(System.Collections.IList items)
        {
            // Nothing happens without data rows or adapter; a null list is treated as empty and
            // clears the selection.
            if (View.DataRowCount == 0 || DataSourceAdapter == null)
                return;

            if (items == null)
                items = Array.Empty<object>();
            if (items.Count == 0)
            {
                ClearSelection();
                return;
            }

            var currentItems = SelectedItems ?? Array.Empty<object>();
            // With the same count and every requested item present in the current selection,
            // nothing changes. Example: current A, B and requested B, A. A null requested item
            // never matches.
            if (currentItems.Count == items.Count)
            {
                if (currentItems.Count == 0)
                    return;

                var setEquals = true;

                var currentSet = new HashSet<object>();
                for (var i = 0; i < currentItems.Count; i++)
                {
                    var obj = currentItems[i];
                    if (obj != null)
                        currentSet.Add(obj);
                }

                for (var i = 0; i < items.Count; i++)
                {
                    var obj = items[i];
                    if (obj == null || !currentSet.Contains(obj))
                    {
                        setEquals = false;
                        break;
                    }
                }

                if (setEquals)
                    return;
            }

            // Null items are dropped and duplicates merge in the set that is selected.
            var set = new HashSet<object>(items.Cast<object>().Where(x => x != null));

            try
            {
                // BeginSelection and EndSelection wrap the changes so the view reports one
                // selection change; the finally block also runs on the early return below.
                BeginSelection();
                ClearSelection();

                // A single item that is, by reference, the focused item is selected through the
                // focused handle without asking the adapter.
                if (set.Count == 1 && IsValidRowHandle(FocusedRowHandle) && set.First() == FocusedItem)
                {
                    SelectRow(FocusedRowHandle);
                    return;
                }

                // Otherwise the adapter finds each item's data source index, which is turned into
                // a view handle; items without a valid handle are skipped.
                foreach (var handle in DataSourceAdapter.AdapterContext.FindRowHandles(set, null, true))
                {
                    var rowHandle = View.GetRowHandle(handle.Index);
                    if (IsValidRowHandle(rowHandle))
                        SelectRow(rowHandle);
                }
            }
            finally
            {
                EndSelection();
            }
        }
        internal bool OnRowEnter(object item)
        {
            // The handler present now is captured and posted; true tells the key handler to mark
            // the key handled. OnCustomRowInsert and OnCustomRowDelete follow the same pattern.
            var ev = RowEnter;
            if (ev != null)
            {
                View.GridControl.BeginInvoke(new Action(() => ev(this, new UIItemEventArgs(item))));
                return true;
            }

            return false;
        }
        private bool OnCustomRowInsert()
        {
            var ev = CustomRowInsert;
            if (ev != null)
            {
                View.GridControl.BeginInvoke(new Action(() => ev(this, EventArgs.Empty)));
                return true;
            }

            return false;
        }
        private bool OnCustomRowDelete(object item)
        {
            var ev = CustomRowDelete;
            if (ev != null)
            {
                View.GridControl.BeginInvoke(new Action(() => ev(this, new UIItemEventArgs(item))));
                return true;
            }

            return false;
        }

        private void RefreshNewItemRowPosition()
        {
            if (View is GridView gridView)
            {
                var source = DataSourceAdapter?.DataSource;

                // The new-item row is shown at the bottom only when the view is writable and
                // editable, no CustomRowInsert handler exists, the source is present and not
                // async, and the source allows adding. It is recalculated when ReadOnly is set and
                // when the data source changes.
                var allow = !ReadOnly && Editable && CustomRowInsert == null && source != null
                            && DataSourceAdapter?.IsAsync != true
                            && CollectionDescriptorHelper.AllowAddNew(source);

                gridView.OptionsView.NewItemRowPosition = allow
                    ? NewItemRowPosition.Bottom
                    : NewItemRowPosition.None;
            }
        }
        private void RefreshIndicator()
        {
            if (View is GridView gridView)
                gridView.OptionsView.ShowIndicator = !ReadOnly || Editable;
        }

        private void ResetLayout()
        {
            // The adapter context clears its own layout state before the grid layout is replaced.
            DataSourceAdapter?.AdapterContext.ResetLayout();
            // The grid takes the source's default layout (with none, the columns it gives) and
            // reads the source's rows anew, as after its own sort.
            RestoreLayoutFromString((DataSourceAdapter?.DataSource as IDataSourceWithDefaultLayout)?.GetDefaultLayout() as string);
            GridControl.RecreateDataSource(DataSourceAdapter);
        }

        private void TurnOffColumnsAutoSize()
        {
            // Every column gets a fixed width, so the recalculation below keeps auto width off
            // unless headers are hidden or there is one column.
            foreach (GridColumn column in View.Columns)
                column.OptionsColumn.FixedWidth = true;
            if (View is GridView gridView)
                gridView.OptionsView.ColumnAutoWidth = false;

            RefreshColumnSettings();
        }
        private void SwitchColumnAutoSize(GridColumn column)
        {
            // After the toggle, auto width comes back on if any visible column is no longer fixed.
            column.OptionsColumn.FixedWidth = !column.OptionsColumn.FixedWidth;
            RefreshColumnSettings();
        }

        internal void RefreshColumnSettings()
        {
            var showColumnHeaders = ColumnHeadersVisible;
            // Auto width is on when headers are hidden, the view has exactly one column, or any
            // visible column is not fixed. Example: three visible columns all fixed, headers
            // shown, gives false.
            var columnAutoWidth = !showColumnHeaders || View.Columns.Count == 1 || View.Columns.Any(x => x.VisibleIndex >= 0 && !x.OptionsColumn.FixedWidth);

            if (View is GridView gridView)
            {
                gridView.OptionsView.ShowColumnHeaders = showColumnHeaders;
                gridView.OptionsView.ColumnAutoWidth = columnAutoWidth;
            }

            if (View is AdvBandedGridView bandedGridView)
            {
                // Banded columns get a minimum width of 20 px.
                foreach (BandedGridColumn column in bandedGridView.Columns)
                    column.MinWidth = 20;
            }
        }

        public IGridControlColumn CreateColumn(IColumnDescriptor descriptor)
        {
            GridColumn column = null;

            // Layout view fields navigate sort and filter with buttons, cannot be filtered and
            // have fixed width.
            if (View is LayoutView)
            {
                column = new CustomLayoutViewColumn
                {
                    OptionsField =
                    {
                        SortFilterButtonShowMode = SortFilterButtonShowMode.NavigationButtons
                    },
                };

                column.OptionsFilter.AllowFilter = false;
                column.OptionsColumn.FixedWidth = true;
            }
            else if (View is AdvBandedGridView v)
            {
                var c = new CustomBandedGridColumn();
                // The first band is created when missing; banded columns go into band 0, fill
                // downward and have fixed width.
                if (v.Bands.Count == 0)
                    v.Bands.AddBand("");

                c.AutoFillDown = true;
                c.OptionsColumn.FixedWidth = true;

                v.Bands[0].Columns.Add(c);
                column = c;
            }
            else
            {
                column = new CustomGridColumn();
            }
            // Every new column filters on display text with a contains match; the descriptor
            // setter then adjusts filtering per display type.
            column.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            column.FilterMode = ColumnFilterMode.DisplayText;

            // The proxy stores itself in the column's Tag, and its descriptor setter configures
            // field name, type, sorting, filtering and editor.
            return new ProxyColumn(this, column)
            {
                ColumnDescriptor = descriptor
            };
        }
        private ProxyColumn GetProxyColumn(GridColumn column)
        {
            // Columns not made through a ProxyColumn have no proxy in their Tag and give null.
            return column.Tag as ProxyColumn;
        }
        private GridColumn GetColumn(IGridControlColumn column)
        {
            return (column as ProxyColumn)?.SourceColumn;
        }
        private GridColumn GetColumn(string name)
        {
            // Matches by descriptor name; the first match wins.
            return Columns.FirstOrDefault(x => x.ColumnDescriptor.Name == name) is ProxyColumn proxy
                ? proxy.SourceColumn
                : null;
        }
        internal UICell GetCell(GridColumn c, int index)
        {
            // A null column, a negative index (such as a group row) or a column without proxy
            // gives no cell.
            if (c == null)
                return null;
            if (index < 0)
                return null;

            var proxyColumn = GetProxyColumn(c);
            if (proxyColumn == null)
                return null;

            return DataSourceAdapter?.GetCell(index, proxyColumn.ColumnDescriptor);
        }
        public IGridControlColumn GetColumn(GridColumn column)
        {
            // Linear search by reference over the proxies.
            return Columns.FirstOrDefault(x => ReferenceEquals(((ProxyColumn)x).SourceColumn, column));
        }
        private ProxyColumn CreateProxyColumn(GridColumn column)
        {
            return column.Tag as ProxyColumn ?? new ProxyColumn(this, column);
        }

        #region Drag & Drop

        private void View_Drag_MouseDown(object sender, MouseEventArgs e)
        {
            // Drag starts only for sources that implement IDataSourceDragService, with the left or
            // right button, on a GridView that has a selection or focused row.
            if (!(DataSourceAdapter?.DataSource is IDataSourceDragService))
                return;

            if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
                return;

            if (!(sender is GridView view))
                return;

            if (View.SelectedRowsCount == 0 && !IsValidRowHandle(View.FocusedRowHandle))
                return;

            var info = view.CalcHitInfo(e.X, e.Y);
            // Only data rows (handles of 0 or more) start a drag.
            if (info.InRow && info.RowHandle >= 0)
            {
                // With several rows selected outside checkbox mode, the press must be on a
                // selected row and the whole selection is dragged (-1); otherwise just the row
                // under the cursor.
                if (SelectMode != GridControlSelectMode.MultipleCheckBox && SelectedRowsCount > 1)
                {
                    if (!view.IsRowSelected(info.RowHandle))
                        return;
                    _drawRowHandle = -1;
                }
                else
                    _drawRowHandle = info.RowHandle;

                _dragStart = new Point(e.X, e.Y);
            }
        }
        private void View_Drag_MouseUp(object sender, MouseEventArgs e)
        {
            _dragStart = null;
        }
        private void View_Drag_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_dragStart.HasValue)
                return;
            if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
                return;

            // In cell selection a left drag inside the control selects cells, so the drag starts
            // only once the pointer leaves the control.
            if (SelectMode == GridControlSelectMode.MultipleCell && e.Button == MouseButtons.Left)
            {
                if (new Rectangle(Point.Empty, GridControl.Size).Contains(e.Location))
                    return;
            }

            // The drag starts after a 10 px move along either axis. Example: moved 6 across and 11
            // down gives 11, which starts it.
            if (Math.Max(Math.Abs(_dragStart.Value.X - e.X), Math.Abs(_dragStart.Value.Y - e.Y)) < 10)
                return;

            try
            {
                ((DXMouseEventArgs)e).Handled = true;

                if (DataSourceAdapter?.DataSource is IDataSourceDragService dataSourceDragService)
                {
                    System.Collections.IList items;
                    if (_drawRowHandle < 0)
                        items = SelectedItems;
                    else
                    {
                        var item = GetRow(_drawRowHandle);
                        // A single dragged row goes in a List typed to the item's runtime type.
                        items = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item.GetType()));
                        items.Add(item);
                    }

                    if (items.Count == 0)
                        return;

                    try
                    {
                        // The service supplies the data and allowed effects; DoDragDrop is skipped
                        // when no effect is allowed.
                        var result = dataSourceDragService.Drag(items);
                        if (result != null && result.AllowedEffects != UIDragDropEffects.None)
                            GridControl.DoDragDrop(result.Data, (DragDropEffects)result.AllowedEffects);
                    }
                    catch (Exception ex)
                    {
                        GridControl.SectionController.ShowExceptionAsync(ex);
                        return;
                    }
                }
            }
            finally
            {
                // Clearing the start point means one press starts at most one drag.
                _dragStart = null;
            }
        }

        private void View_DragObjectStart(object sender, DragEventArgs e)
        {
            if (DataSourceAdapter?.DataSource is IDataSourceDropService dataSourceDropService)
            {
                // Each drag entering the grid gets new drop info, with its target row set before
                // CanDrop is asked.
                _info = new WinFormsDropInfo(e);
                UpdateDropInfo(_info, e);

                var effects = dataSourceDropService.CanDrop(_info);
                e.Effect = (DragDropEffects)effects;
            }
        }
        private void View_DragObjectLeave(object sender, EventArgs e)
        {
            _info = null;
        }
        private void View_DragObjectOver(object sender, DragEventArgs e)
        {
            if (DataSourceAdapter?.DataSource is IDataSourceDropService dataSourceDropService && _info != null)
            {
                // CanDrop is asked again only when the target row changed since the last call.
                if (UpdateDropInfo(_info, e))
                {
                    var effects = dataSourceDropService.CanDrop(_info);
                    e.Effect = (DragDropEffects)effects;
                }
            }
            else
                e.Effect = DragDropEffects.None;
        }
        private void View_DragObjectDrop(object sender, DragEventArgs e)
        {
            if (!(DataSourceAdapter?.DataSource is IDataSourceDropService dataSourceDropService) || _info == null)
                return;

            var info = _info;
            _info = null;

            var controlPoint = GridControl.PointToClient(new Point(e.X, e.Y));
            var hi = (View as GridView)?.CalcHitInfo(controlPoint);
            // A drop outside any data row keeps the target index last set during DragOver.
            if (hi != null && hi.InDataRow && hi.RowInfo != null)
            {
                var destinationIndex = View.GetDataSourceRowIndex(hi.RowInfo.RowHandle);
                info.DestinationIndex = destinationIndex >= 0 ? destinationIndex : (int?)null;
            }

            try
            {
                // CanDrop is checked once more before Drop; after a drop the section refreshes,
                // and any exception is shown.
                if (dataSourceDropService.CanDrop(info) != UIDragDropEffects.None)
                {
                    dataSourceDropService.Drop(info);
                    GridControl.SectionController.RequestRefresh();
                }
            }
            catch (Exception ex)
            {
                GridControl.SectionController.ShowExceptionAsync(ex);
            }
        }
        private bool UpdateDropInfo(WinFormsDropInfo info, DragEventArgs e)
        {
            bool result = false;

            var controlPoint = GridControl.PointToClient(new Point(e.X, e.Y));
            var hi = (View as GridView)?.CalcHitInfo(controlPoint);
            // Outside a data row the target is left as it was and false is returned. Example:
            // moving from row 4 to row 5 returns true, staying on row 5 returns false.
            if (hi != null && hi.InDataRow && hi.RowInfo != null)
            {
                var destinationIndex = View.GetDataSourceRowIndex(hi.RowInfo.RowHandle);
                var destinationIndex2 = destinationIndex >= 0 ? destinationIndex : (int?)null;
                result |= destinationIndex2 != info.DestinationIndex;

                info.DestinationIndex = destinationIndex2;
            }

            return result;
        }

        private Point? _dragStart;
        private int _drawRowHandle;
        private WinFormsDropInfo _info;

        #endregion

        private bool IsNeedGoToFocusedRow(int rowHandle)
        {
            // True for a valid handle on a GridView with a window handle whose row is not fully
            // visible.
            return GridControl.IsHandleCreated && View is GridView gridView && IsValidRowHandle(rowHandle) && gridView.IsRowVisible(rowHandle) != RowVisibleState.Visible;
        }

        /// <summary>
        /// Raised by View_MouseUp for every mouse up on the view.
        /// </summary>
        public event MouseEventHandler CellMouseClick;
        public event EventHandler<GridColumnSortEventArgs> ColumnSort;

        /// <summary>
        /// Links a GridColumn to its IColumnDescriptor; the constructor stores the proxy in the
        /// column's Tag, which is how the view finds it from DevExpress events.
        /// </summary>
        private class ProxyColumn : IGridControlColumnWithSummaries, IGridControlColumn, IGridControlColumnWithLayout
        {
            private readonly DvGridView _view;
            private int _visibleIndex;

            private IColumnDescriptor _columnDescriptor;
            public IColumnDescriptor ColumnDescriptor
            {
                get => _columnDescriptor;
                set
                {
                    // Assigning the same descriptor again changes nothing.
                    if (ReferenceEquals(_columnDescriptor, value))
                        return;

                    _columnDescriptor = value;

                    SourceColumn.FieldName = _columnDescriptor.Name;

                    // DisplayType

                    var displayType = _columnDescriptor.DisplayType;

                    // Nullable types use their underlying type. Example: int? gives int, which
                    // sorts by value and, for a Label column, filters by value.
                    var type = Nullable.GetUnderlyingType(_columnDescriptor.Type) ?? _columnDescriptor.Type;
                    var isNumericType = type.IsNumericType() || type == typeof(DateTime);

                    CustomSourceColumn.ColumnType = type;

                    // Image columns cannot be sorted; Icon, numeric and DateTime columns sort by
                    // value.
                    if (displayType == UIColumnDisplayType.Image)
                        SourceColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
                    else if (displayType == UIColumnDisplayType.Icon || isNumericType)
                        SourceColumn.SortMode = ColumnSortMode.Value;

                    // Only Label columns can be filtered, by value for numeric and DateTime types
                    // and by display text otherwise.
                    if (displayType != UIColumnDisplayType.Label)
                    {
                        SourceColumn.OptionsFilter.AllowFilter = false;
                    }
                    else
                    {
                        SourceColumn.FilterMode = isNumericType ? ColumnFilterMode.Value : ColumnFilterMode.DisplayText;
                        SourceColumn.OptionsFilter.AllowFilter = true;
                    }

                    SourceColumn.ColumnEdit = DvListHelper.GetColumnDefaultRepositoryItem(new DefaultEditorsRepository(), value);
                    // The editor's Tag holds the grid control.
                    SourceColumn.ColumnEdit.Tag = _view.GridControl;
                }
            }

            public string Caption
            {
                get => SourceColumn.Caption;
                set => SourceColumn.Caption = value;
            }
            public bool Visible
            {
                get => SourceColumn.Visible;
                set => SourceColumn.Visible = value;
            }
            public int VisibleIndex
            {
                // Layout view columns keep the index in this proxy instead of on the column.
                get => SourceColumn is LayoutViewColumn ? _visibleIndex : SourceColumn.VisibleIndex;
                set
                {
                    if (SourceColumn is LayoutViewColumn)
                        _visibleIndex = value;
                    else
                        SourceColumn.VisibleIndex = value;
                }
            }

            public int GroupIndex
            {
                get => SourceColumn.GroupIndex;
                set
                {
                    // Negative values are ignored by this setter.
                    if (value > -1)
                        SourceColumn.GroupIndex = value;
                }
            }
            public string GroupInterval
            {
                // The interval is given as its enum name, for example "Date", and only for grouped
                // columns with a non-default interval.
                get => GroupIndex >= 0 && SourceColumn.GroupInterval != ColumnGroupInterval.Default
                    ? SourceColumn.GroupInterval.ToString("G")
                    : null;
                set
                {
                    // Names that do not parse, or any value on an ungrouped column, are ignored.
                    if (GroupIndex >= 0 && Enum.TryParse(value, out ColumnGroupInterval columnGroupInterval) && SourceColumn.GroupInterval != columnGroupInterval)
                        SourceColumn.GroupInterval = columnGroupInterval;
                }
            }

            public int SortIndex
            {
                get => SourceColumn.SortIndex;
                set => SourceColumn.SortIndex = value;
            }
            public bool SortDescending
            {
                get => SourceColumn.SortOrder == ColumnSortOrder.Descending;
                // False sets Ascending, not None.
                set => SourceColumn.SortOrder = value ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            }
            public bool Fixed
            {
                get => SourceColumn.Fixed == FixedStyle.Left;
                // Only left fixing is mapped; any other fixed style reads as false.
                set => SourceColumn.Fixed = value ? FixedStyle.Left : FixedStyle.None;
            }
            public bool AutoSize
            {
                get => !SourceColumn.OptionsColumn.FixedWidth;
                set => SourceColumn.OptionsColumn.FixedWidth = !value;
            }
            public int Width
            {
                get => SourceColumn.Width;
                set
                {
                    SourceColumn.Width = value;
                    // Banded columns also get the width as minimum width.
                    if (SourceColumn is BandedGridColumn)
                        SourceColumn.MinWidth = value;
                }
            }

            public int LayoutRow
            {
                // Row and column positions exist only on banded columns; other columns report -1
                // and ignore sets, and the spans are just stored.
                get => (SourceColumn as BandedGridColumn)?.RowIndex ?? -1;
                set
                {
                    if (SourceColumn is BandedGridColumn column)
                        column.RowIndex = value;
                }
            }
            public int LayoutRowSpan { get; set; }
            public int LayoutColumn
            {
                get => (SourceColumn as BandedGridColumn)?.ColVIndex ?? -1;
                set
                {
                    if (SourceColumn is BandedGridColumn column)
                        column.ColVIndex = value;
                }
            }
            public int LayoutColumnSpan { get; set; }

            public IList<UISummaryType> GroupSummaries
            {
                get
                {
                    // Group summaries are matched to this column by field name; views that are not
                    // a GridView report none.
                    IList<UISummaryType> items = (_view.View as GridView)?.GroupSummary.Where(x => x.FieldName == SourceColumn.FieldName).Select(x => (UISummaryType)x.SummaryType).ToList();
                    return items ?? Array.Empty<UISummaryType>();
                }
            }
            public IList<UISummaryType> Summaries => SourceColumn.Summary.Select(x => (UISummaryType)x.SummaryType).ToList();

            public ProxyColumn(DvGridView view, GridColumn column)
            {
                _view = view ?? throw new ArgumentNullException(nameof(view));
                SourceColumn = column ?? throw new ArgumentNullException(nameof(column));
                column.Tag = this;
            }

            public void AddSummary(UISummaryType summaryType)
            {
                // Summary types are cast numerically between UISummaryType and SummaryItemType.
                var item = SourceColumn.Summary.Add((SummaryItemType)summaryType);
                RefreshSummaryDisplayFormat(item);
            }
            public void AddGroupSummary(UISummaryType summaryType)
            {
                if (_view.View is GridView gridView)
                {
                    var item = gridView.GroupSummary.Add((SummaryItemType)summaryType, SourceColumn.FieldName, SourceColumn);
                    RefreshSummaryDisplayFormat(item);
                }
            }

            public void RefreshSummaryDisplayFormat(GridSummaryItem summaryItem)
            {
                var name = GetSummaryName((UISummaryType)summaryItem.SummaryType);

                // Count has no name prefix, so its format is "{0:N0}"; Custom keeps its format;
                // other types get a name such as "SUM=" plus the column format, for example
                // "SUM={0:N2}".
                switch ((UISummaryType)summaryItem.SummaryType)
                {
                    case UISummaryType.Count:
                        summaryItem.DisplayFormat = name + "{0:N0}";
                        break;
                    case UISummaryType.Custom:
                        break;
                    default:
                        {
                            var format = GetSummaryFormat();
                            // With no column format the summary keeps the format it already has.
                            if (format != null)
                                summaryItem.DisplayFormat = name + format;
                            break;
                        }
                }
            }

            private string GetSummaryFormat()
            {
                if (ColumnDescriptor != null)
                {
                    // A format on UIListColumnAttribute wins; otherwise floating types use decimal
                    // places from UINumericAttribute when set and not negative, else the platform
                    // default, and other numeric types use N0. Example: double with default 2
                    // gives "{0:N2}"; a string column gives null.
                    var format = (ColumnDescriptor.Attributes.FirstOrDefault(x => x is UIListColumnAttribute) as UIListColumnAttribute)?.Format;
                    if (string.IsNullOrEmpty(format))
                    {
                        if (ColumnDescriptor.Type.IsFloatNumericType())
                        {
                            var attribute = ColumnDescriptor.Attributes.FirstOrDefault(x => x is UINumericAttribute) as UINumericAttribute;
                            var decimalPlaces = attribute != null && attribute.HasDecimalPlaces && attribute.DecimalPlaces >= 0 ? attribute.DecimalPlaces : UIPlatformSettings.Current.DefaultDecimalPlaces;
                            format = "N" + decimalPlaces;
                        }
                        else
                        {
                            if (ColumnDescriptor.Type.IsNumericType())
                                format = "N0";
                        }
                    }

                    if (!string.IsNullOrEmpty(format))
                        return "{0:" + format + "}";
                }

                return null;
            }
            private string GetSummaryName(UISummaryType type)
            {
                switch (type)
                {
                    case UISummaryType.Sum:
                        return "SUM=";
                    case UISummaryType.Min:
                        return "MIN=";
                    case UISummaryType.Max:
                        return "MAX=";
                    case UISummaryType.Average:
                        return "AVG=";

                    default:
                        return null;
                }
            }

            public GridColumn SourceColumn { get; }
            /// <summary>
            /// The cast holds for the three column classes made by CreateColumn.
            /// </summary>
            private ICustomColumn CustomSourceColumn => (ICustomColumn)SourceColumn;
        }

        private class CustomLayoutViewColumn : LayoutViewColumn, ICustomColumn
        {
            /// <summary>
            /// The grid reads ColumnType through this override, which returns the type set by the
            /// descriptor. The banded and plain column classes below do the same.
            /// </summary>
            public override Type ColumnType => ((ICustomColumn)this).ColumnType;
            Type ICustomColumn.ColumnType { get; set; }
        }
        private class CustomBandedGridColumn : BandedGridColumn, ICustomColumn
        {
            public override Type ColumnType => ((ICustomColumn)this).ColumnType;
            Type ICustomColumn.ColumnType { get; set; }
        }
        private class CustomGridColumn : GridColumn, ICustomColumn
        {
            public override Type ColumnType => ((ICustomColumn)this).ColumnType;
            Type ICustomColumn.ColumnType { get; set; }
        }

        /// <summary>
        /// One interface lets ProxyColumn set the column type on any of the three column classes.
        /// </summary>
        private interface ICustomColumn
        {
            Type ColumnType { get; set; }
        }
    }
}
