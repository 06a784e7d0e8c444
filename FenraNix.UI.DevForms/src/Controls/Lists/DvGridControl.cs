/*
 * Wraps a DevExpress grid control around one of three custom views (plain grid, advanced banded
 * grid or card layout) and exposes it through the application's grid interfaces. The constructor
 * builds the view in CreateView and pairs it with a DvGridView proxy, and most properties and
 * events here forward to that proxy. The custom views call back into the proxy for columns,
 * default editors, cell links, focus and summary changes. Setting DataSource runs
 * RecreateDataSource, which unbinds the grid, lets an adapter initialize and prefetch
 * asynchronously, then rebinds and restores the find text. Edit flags combine in RefreshReadOnly,
 * batch updates nest through a counter, and ConvertToNewLayoutState turns a stored XML layout
 * string into a ListLayoutModel.
 */
#nullable enable annotations
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Designer;
using DevExpress.XtraCharts.Wizard;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraGrid.Views.Tile;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using FenraNix.UI.Components;
using FenraNix.UI.Components.States;
using FenraNix.UI.Components.Styles;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Runtime;
using FenraNix.UI.WinForms.Controls;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Lists
{
    internal sealed class DvGridControl : GridControl, IGridControl, IGridControlWithCleanupLayout, IGridViewLegacy, IControlWithBatchUpdate, IControlWithPrintPreview, IControlWithBorder
    {
        /// <summary>
        /// The four edit flags are combined only in RefreshReadOnly. The constructor seeds them
        /// from the proxy and view, so a later setter call that really changes one of them pushes
        /// the combined state back to the view.
        /// </summary>
        private bool _readOnly;
        private bool _allowEditItems;
        private bool _allowEditCollection;
        private bool _allowNewItem;
        /// <summary>
        /// The proxy around the DevExpress view. It is assigned in the constructor right after
        /// CreateView, so it is still null while CreateView runs; ShowBorder and a few other
        /// members check for null for that reason.
        /// </summary>
        private DvGridView m_mainView;
        private bool _showBorder = true;
        /// <summary>
        /// OnLoaded can be raised more than once; this flag limits its setup to the first call.
        /// </summary>
        private bool _onLoadedExecuted;
        /// <summary>
        /// Holds the value being bound while RecreateDataSource awaits the adapter, because
        /// base.DataSource is null during that time. It is not cleared after binding, so the
        /// DataSource getter keeps returning the last value requested.
        /// </summary>
        private object? _pendingDataSource;
        /// <summary>
        /// Nesting depth of IControlWithBatchUpdate.BeginUpdate calls; only the outermost Begin/End
        /// pair locks and unlocks the grid.
        /// </summary>
        private int _updateCount;
        private IItemStateStyleProvider? _stateStyleProvider;
        /// <summary>
        /// Set when the outermost BeginUpdate skipped locking because an editor was open or the
        /// view was busy. The matching EndUpdate then skips unlocking as well, so lock and unlock
        /// calls stay paired.
        /// </summary>
        private bool _updateIgnored;

        #region IGridControl

        /// <summary>
        /// When this has any handler, the custom grid and banded views raise it instead of opening
        /// the built-in column chooser. ShowDesigner raises it directly.
        /// </summary>
        public event EventHandler? CustomColumnsCustomization;

        public event EventHandler? FocusedItemChanged
        {
            add
            {
                m_mainView.FocusedRowChanged += value;
                // The row focused as the rows were bound, before this listener came, is its first
                // report.
                if (m_mainView.FocusedItem != null)
                    value?.Invoke(m_mainView, EventArgs.Empty);
            }
            remove => m_mainView.FocusedRowChanged -= value;
        }

        public event EventHandler? SelectedItemsChanged
        {
            add => m_mainView.SelectedRowsChanged += value;
            remove => m_mainView.SelectedRowsChanged -= value;
        }

        /// <summary>
        /// Maps onto the proxy's RowEnter, which ProcessCmdKey triggers through OnRowEnter when
        /// Enter is pressed on a focused item.
        /// </summary>
        public event EventHandler<UIItemEventArgs>? ItemClick
        {
            add => m_mainView.RowEnter += value;
            remove => m_mainView.RowEnter -= value;
        }

        public event EventHandler? CustomItemInsert
        {
            add => m_mainView.CustomRowInsert += value;
            remove => m_mainView.CustomRowInsert -= value;
        }

        public event EventHandler<UIItemEventArgs>? CustomItemDelete
        {
            add => m_mainView.CustomRowDelete += value;
            remove => m_mainView.CustomRowDelete -= value;
        }

        public event EventHandler<GridColumnSortEventArgs>? ColumnSort
        {
            add => m_mainView.ColumnSort += value;
            remove => m_mainView.ColumnSort -= value;
        }

        public event EventHandler? LayoutChanged
        {
            add => m_mainView.LayoutChanged += value;
            remove => m_mainView.LayoutChanged -= value;
        }

        /// <summary>
        /// Raised by the custom views' ApplyFindFilterCore after the find filter has been applied,
        /// with this control as the sender.
        /// </summary>
        public event EventHandler? FindFilterTextChanged;

        public IList<IGridControlColumn> Columns => m_mainView.Columns;

        public bool AllowSorting
        {
            get;
            set;
        }

        /// <summary>
        /// Each of the four flag setters calls RefreshReadOnly only on a real change, so setting
        /// the same value again does nothing.
        /// </summary>
        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                if (_readOnly != value)
                {
                    _readOnly = value;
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

        public object? FocusedItem
        {
            get => m_mainView.FocusedItem;
            set => m_mainView.FocusedItem = value;
        }
        public System.Collections.IList? SelectedItems
        {
            get => m_mainView.SelectedItems;
            set => m_mainView.SelectedItems = value;
        }

        public string? FindFilterText
        {
            get => m_mainView.FindFilterText;
            set => m_mainView.FindFilterText = value;
        }

        public GridControlSelectMode SelectMode
        {
            get => m_mainView.SelectMode;
            set => m_mainView.SelectMode = value;
        }

        public bool ColumnsAutoWidth
        {
            get => m_mainView.ColumnsAutoWidth;
            set => m_mainView.ColumnsAutoWidth = value;
        }

        public int RowHeight
        {
            get => m_mainView.RowHeight;
            set => m_mainView.RowHeight = value;
        }

        public bool GroupByVisible
        {
            get => m_mainView.GroupByVisible;
            set => m_mainView.GroupByVisible = value;
        }

        public bool GroupFooterVisible
        {
            get => m_mainView.GroupFooterVisible;
            set => m_mainView.GroupFooterVisible = value;
        }
        public bool FooterVisible
        {
            get => m_mainView.FooterVisible;
            set => m_mainView.FooterVisible = value;
        }

        public bool AutoCollapseGroups
        {
            // Inverse of AutoExpandAllGroups. When the view's behavior options are not
            // GridOptionsBehavior, the getter falls back through "?? true" to report false and the
            // setter does nothing.
            get => !((m_mainView.View?.OptionsBehavior as GridOptionsBehavior)?.AutoExpandAllGroups ?? true);
            set
            {
                if (m_mainView.View?.OptionsBehavior is GridOptionsBehavior b)
                    b.AutoExpandAllGroups = !value;
            }
        }

        /// <summary>
        /// Created in the constructor around this control.
        /// </summary>
        public IControlVisualController VisualController { get; }
        public IItemStateStyleProvider? ItemStateStyleProvider
        {
            get => _stateStyleProvider;
            set
            {
                if (_stateStyleProvider != value)
                {
                    _stateStyleProvider = value;
                    // Repaints so rows pick up styles from the new provider.
                    Invalidate();
                }
            }
        }


        public bool ShowBorder
        {
            get => _showBorder;
            set
            {
                if (_showBorder != value)
                {
                    _showBorder = value;
                    // The null check covers the window before the proxy exists. CreateView reads
                    // ShowBorder directly, and the field's default of true gives new views the
                    // default border.
                    if (m_mainView != null) m_mainView.View.BorderStyle = ShowBorder ? BorderStyles.Default : BorderStyles.NoBorder;
                }
            }
        }
        public bool ColumnHeadersVisible
        {
            get => m_mainView?.ColumnHeadersVisible ?? false;
            set
            {
                if (m_mainView != null)
                {
                    m_mainView.ColumnHeadersVisible = value;
                    // Reapplies the column settings so the header change takes effect on the view.
                    m_mainView.RefreshColumnSettings();
                }
            }
        }
        public bool ShowIndicator
        {
            get => m_mainView?.ShowIndicator ?? false;
            set
            {
                if (m_mainView != null)
                    m_mainView.ShowIndicator = value;
            }
        }

        public bool OneClickMode { get; set; }

        public bool FindPanelAlwaysVisible { get; set; }
        /// <summary>
        /// With FindPanelAlwaysVisible set, any attempt to hide the panel is turned into a show.
        /// Without a proxy the request is kept in ShowFindInternal, and OnLoaded applies it once.
        /// </summary>
        public bool FindPanelVisible
        {
            get => m_mainView?.View.FindPanelVisible ?? false;
            set
            {
                if (FindPanelAlwaysVisible)
                    value = true;

                if (m_mainView != null)
                    m_mainView.View.FindPanelVisible = value;
                else
                    ShowFindInternal = value;
            }
        }

        /// <summary>
        /// The view's active filter, as a DevExpress criteria string.
        /// </summary>
        public string? FilterExpression
        {
            get => m_mainView.View.ActiveFilterString;
            set => m_mainView.View.ActiveFilterString = value;
        }

        public ISectionController? SectionController { get; set; }
        public ContextMenuSource? ItemMenu { get; set; }

        /// <summary>
        /// Non-null only once an adapter is actually bound to the base grid, not while
        /// RecreateDataSource is still awaiting it.
        /// </summary>
        internal DataSourceAdapter? DataSourceAdapter => base.DataSource as DataSourceAdapter;

        /// <summary>
        /// Hides the base property. Reads prefer the pending value, so callers see a new source
        /// before it is bound. Writes go through SetDataSource.
        /// </summary>
        public new object? DataSource
        {
            get => _pendingDataSource ?? base.DataSource;
            set => SetDataSource(value);
        }

        #endregion

        /// <summary>
        /// A find panel show request remembered until OnLoaded, where it is applied and cleared.
        /// </summary>
        internal bool ShowFindInternal;
        /// <summary>
        /// Lets the constructor hand the proxy to whichever of the three view classes CreateView
        /// returned.
        /// </summary>
        private interface IGridViewBase
        {
            DvGridView ProxyView { get; set; }
        }

        /// <summary>
        /// Plain grid view that sends column building, default editors, find filtering, the column
        /// chooser, link cursors, row actions, focus and summary changes to the proxy or the owning
        /// control. The banded view repeats these overrides and adds its own cell drawing.
        /// </summary>
        private class CustomGridView : GridView, IGridViewBase
        {
            #region Field

            private DvGridView _proxyView = null!;
            public DvGridView ProxyView
            {
                get => _proxyView;
                // Rejects null so the overrides below can use ProxyView without checks once the
                // constructor has set it.
                set => _proxyView = value ?? throw new InvalidOperationException();
            }

            private DvGridControl GridControl => (DvGridControl)base.GridControl;

            public bool IsFindFilterFocused => base.IsFindFilterFocused;

            #endregion

            #region GridView

            public override void PopulateColumns()
            {
                // Columns are built by the proxy only when the view has none, so columns already
                // present, such as ones restored from a layout, are not replaced.
                if (Columns!.Count == 0)
                    ProxyView.PopulateColumns(false);
            }
            protected override RepositoryItem GetColumnDefaultRepositoryItem(GridColumn column)
            {
                // The proxy's column descriptor selects an editor from the control's shared
                // repository. Columns the proxy does not know keep the DevExpress default editor.
                var c = ProxyView.GetColumn(column)?.ColumnDescriptor;
                return c is null ? base.GetColumnDefaultRepositoryItem(column) : DvListHelper.GetColumnDefaultRepositoryItem(GridControl.EditorHelper.DefaultRepository, c);
            }

            protected override void ApplyFindFilterCore(string? filter)
            {
                // The proxy's suppression counter stays raised for the whole apply, including the
                // FindFilterTextChanged raise. The finally block lowers it again even if applying
                // throws.
                ++ProxyView.SuppressFindFilterTextChangedInternal;

                try
                {
                    filter = filter.CorrectFilter(true);
                    base.ApplyFindFilterCore(filter);

                    GridControl?.FindFilterTextChanged?.Invoke(GridControl, EventArgs.Empty);
                }
                finally
                {
                    --ProxyView.SuppressFindFilterTextChangedInternal;
                }
            }
            protected override bool OnAllowSerializationProperty(OptionsLayoutBase options, string propertyName, int id)
            {
                // Group summaries and their sort info are always serialized, even though
                // CreateView turns off StoreAllOptions. This lets saved layouts carry the
                // GroupSummary section that ConvertToNewLayoutState reads back.
                if (propertyName == "GroupSummary" || propertyName == "GroupSummarySortInfo")
                    return true;

                return base.OnAllowSerializationProperty(options, propertyName, id);
            }

            public override void ColumnsCustomization(Point showPoint)
            {
                // A handler on CustomColumnsCustomization replaces the built-in customization form
                // entirely.
                if (GridControl?.CustomColumnsCustomization is { } evt)
                    evt(GridControl, EventArgs.Empty);
                else
                    base.ColumnsCustomization(showPoint);
            }

            protected override bool OnCellMouseMove(BaseHitInfo hitInfo)
            {
                var result = base.OnCellMouseMove(hitInfo);

                // The row handle is turned into a data source index because the proxy looks cells
                // up by data row. When that cell has a Link, the cursor becomes a hand and
                // returning true reports the move as handled.
                if (hitInfo is GridHitInfo h && h.Column is not null && IsValidRowHandle(h.RowHandle))
                {
                    if (ProxyView.GetCell(h.Column, GetDataSourceRowIndex(h.RowHandle))?.Link is not null)
                    {
                        SetCursor(Cursors.Hand);
                        result = true;
                    }
                }

                return result;
            }
            protected override void ProcessRowActions(MethodIntInvoker method, int parameter)
            {
                base.ProcessRowActions(method, parameter);
                // After any row action the base runs, the owning control refreshes all its items
                // through the proxy.
                GridControl.RefreshItems();
            }
            protected override void SetRowCellValueCore(int rowHandle, GridColumn column, object value, bool fromEditor)
            {
                // Focus is compared by reference before and after the edit. If setting the value
                // changes which item the proxy reports as focused, the proxy's focus-change path
                // runs so FocusedItemChanged listeners hear about it.
                var focusedItem = ProxyView.FocusedItem;
                base.SetRowCellValueCore(rowHandle, column, value, fromEditor);

                if (ProxyView.FocusedItem != focusedItem)
                    ProxyView.OnFocusedRowChanged();
            }
            protected override void OnColumnSummaryCollectionChanged(GridColumn column, CollectionChangeEventArgs e)
            {
                base.OnColumnSummaryCollectionChanged(column, e);
                // Tells the proxy about each summary added to or removed from a column.
                ProxyView?.OnSummaryChanged(column, (GridColumnSummaryItem?)e.Element);
            }

            #endregion
        }
        /// <summary>
        /// Banded counterpart of CustomGridView with the same overrides, plus custom cell drawing
        /// that replaces the grid lines CreateView turns off.
        /// </summary>
        private class CustomAdvBandedGridView : AdvBandedGridView, IGridViewBase
        {
            #region Field

            private DvGridView _proxyView = null!;
            public DvGridView ProxyView
            {
                get => _proxyView;
                set => _proxyView = value ?? throw new InvalidOperationException();
            }

            private DvGridControl GridControl => (DvGridControl)base.GridControl;

            public bool IsFindFilterFocused => base.IsFindFilterFocused;

            #endregion

            #region GridView

            public override void PopulateColumns()
            {
                if (Columns!.Count == 0)
                    ProxyView.PopulateColumns(false);
            }
            protected override RepositoryItem GetColumnDefaultRepositoryItem(GridColumn column)
            {
                var c = ProxyView.GetColumn(column)?.ColumnDescriptor;
                return c is null ? base.GetColumnDefaultRepositoryItem(column) : DvListHelper.GetColumnDefaultRepositoryItem(GridControl.EditorHelper.DefaultRepository, c);
            }

            protected override void ApplyFindFilterCore(string? filter)
            {
                ++ProxyView.SuppressFindFilterTextChangedInternal;

                try
                {
                    filter = filter.CorrectFilter(true);
                    base.ApplyFindFilterCore(filter);

                    GridControl?.FindFilterTextChanged?.Invoke(GridControl, EventArgs.Empty);
                }
                finally
                {
                    --ProxyView.SuppressFindFilterTextChangedInternal;
                }
            }
            protected override bool OnAllowSerializationProperty(OptionsLayoutBase options, string propertyName, int id)
            {
                if (propertyName == "GroupSummary" || propertyName == "GroupSummarySortInfo")
                    return true;

                return base.OnAllowSerializationProperty(options, propertyName, id);
            }

            public override void ColumnsCustomization(Point showPoint)
            {
                if (GridControl?.CustomColumnsCustomization is { } evt)
                    evt(GridControl, EventArgs.Empty);
                else
                    base.ColumnsCustomization(showPoint);
            }

            protected override void RaiseCustomDrawCell(RowCellCustomDrawEventArgs e)
            {
                base.RaiseCustomDrawCell(e);

                var cell = (GridCellInfo)e.Cell;
                // Cells marked Dirty skip the default draw and the separator line below.
                if ((cell.State & GridRowCellState.Dirty) != 0)
                    return;

                e.DefaultDraw();

                var appearance = (GridViewAppearances)GetViewInfo().PaintAppearance;
                // The bounds grow by one pixel up and left, but the right and bottom edges stay
                // where they were. For example, a cell at (10,20) sized 100x18 becomes (9,19)
                // sized 101x19, so its right edge is still 110 and its bottom is still 38.
                var bounds = new Rectangle(e.Bounds.X - 1, e.Bounds.Y - 1, e.Bounds.Width + 1, e.Bounds.Height + 1);
                var colInfo = (GraphicsInfoArgs)cell.ColumnInfo.Tag;

                // A horizontal line is drawn only where the cell's bottom meets its row's bottom.
                // A banded row with several stacked lines therefore gets a single separator under
                // the whole row.
                if (cell.RowInfo.Bounds.Bottom == cell.Bounds.Bottom)
                    e.Graphics.DrawLine(appearance.HorzLine.GetBackPen(e.Cache), bounds.Left, bounds.Bottom, bounds.Right, bounds.Bottom);
            }

            protected override bool OnCellMouseMove(BaseHitInfo hitInfo)
            {
                var result = base.OnCellMouseMove(hitInfo);

                if (hitInfo is GridHitInfo h && h.Column is not null && IsValidRowHandle(h.RowHandle))
                {
                    if (ProxyView.GetCell(h.Column, GetDataSourceRowIndex(h.RowHandle))?.Link is not null)
                    {
                        SetCursor(Cursors.Hand);
                        result = true;
                    }
                }

                return result;
            }
            protected override void ProcessRowActions(MethodIntInvoker method, int parameter)
            {
                base.ProcessRowActions(method, parameter);
                GridControl.RefreshItems();
            }
            protected override void SetRowCellValueCore(int rowHandle, GridColumn column, object value, bool fromEditor)
            {
                var focusedItem = ProxyView.FocusedItem;
                base.SetRowCellValueCore(rowHandle, column, value, fromEditor);

                if (ProxyView.FocusedItem != focusedItem)
                    ProxyView.OnFocusedRowChanged();
            }
            protected override void OnColumnSummaryCollectionChanged(GridColumn column, CollectionChangeEventArgs e)
            {
                base.OnColumnSummaryCollectionChanged(column, e);
                ProxyView?.OnSummaryChanged(column, (GridColumnSummaryItem?)e.Element);
            }

            #endregion
        }
        /// <summary>
        /// Card layout counterpart. Unlike the two grid views, it does not override the column
        /// chooser, layout serialization or summary forwarding, and it reads hit info as
        /// LayoutViewHitInfo.
        /// </summary>
        private class CustomLayoutView : LayoutView, IGridViewBase
        {
            #region Field

            private DvGridView _proxyView = null!;
            public DvGridView ProxyView
            {
                get => _proxyView;
                set => _proxyView = value ?? throw new InvalidOperationException();
            }

            private DvGridControl GridControl => (DvGridControl)base.GridControl;

            #endregion

            #region LayoutView

            public override void PopulateColumns()
            {
                if (Columns!.Count == 0)
                    ProxyView.PopulateColumns(false);
            }
            protected override RepositoryItem GetColumnDefaultRepositoryItem(GridColumn column)
            {
                var c = ProxyView.GetColumn(column)?.ColumnDescriptor;
                return c is null ? base.GetColumnDefaultRepositoryItem(column) : DvListHelper.GetColumnDefaultRepositoryItem(GridControl.EditorHelper.DefaultRepository, c);
            }

            protected override void ApplyFindFilterCore(string? filter)
            {
                ++ProxyView.SuppressFindFilterTextChangedInternal;

                try
                {
                    filter = filter.CorrectFilter(true);
                    base.ApplyFindFilterCore(filter);

                    GridControl?.FindFilterTextChanged?.Invoke(GridControl, EventArgs.Empty);
                }
                finally
                {
                    --ProxyView.SuppressFindFilterTextChangedInternal;
                }
            }

            protected override bool OnCellMouseMove(BaseHitInfo hitInfo)
            {
                var result = base.OnCellMouseMove(hitInfo);

                if (hitInfo is LayoutViewHitInfo h && h.Column is not null && IsValidRowHandle(h.RowHandle))
                {
                    if (ProxyView.GetCell(h.Column, GetDataSourceRowIndex(h.RowHandle))?.Link is not null)
                    {
                        SetCursor(Cursors.Hand);
                        result = true;
                    }
                }

                return result;
            }
            protected override void ProcessRowActions(MethodIntInvoker method, int parameter)
            {
                base.ProcessRowActions(method, parameter);
                GridControl.RefreshItems();
            }
            protected override void SetRowCellValueCore(int rowHandle, GridColumn column, object value, bool fromEditor)
            {
                var focusedItem = ProxyView.FocusedItem;
                base.SetRowCellValueCore(rowHandle, column, value, fromEditor);

                if (ProxyView.FocusedItem != focusedItem)
                    ProxyView.OnFocusedRowChanged();
            }

            #endregion
        }

        public DvGridControl(GridViewType mainViewType)
        {
            // Only these three view types are accepted. TileView is rejected here even though
            // GetViewType can report it.
            if (!mainViewType.In(GridViewType.GridView, GridViewType.LayoutView, GridViewType.BandedGridView))
                throw new ArgumentException($"GridViewType.{mainViewType} is not supported.", nameof(mainViewType));

            DevFormsStyleController.Register(this);

            VisualController = new WinFormsControlInfo(this);

            var view = CreateView(mainViewType);
            ((IGridViewBase)view).ProxyView = m_mainView = new DvGridView(this, view);
            // The flags are read back after CreateView has set Editable, ReadOnly and
            // AllowAddRows, so they start out matching the view rather than RefreshReadOnly's
            // defaults.
            _allowEditItems = m_mainView.Editable;
            _allowEditCollection = !m_mainView.ReadOnly;
            _allowNewItem = m_mainView.View.OptionsBehavior.AllowAddRows != DefaultBoolean.False;

            MainView = view;
        }

        #region IGridControl

        /// <summary>
        /// Only raises CustomColumnsCustomization; with no handler attached nothing happens.
        /// </summary>
        public void ShowDesigner()
        {
            CustomColumnsCustomization?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Creates the requested view with per-type option initializers, then applies shared
        /// settings. The shared block runs last, so its values win: for example, InvertSelection
        /// ends up false for both grid types.
        /// </summary>
        private ColumnView CreateView(GridViewType viewType)
        {
            ColumnView view;

            switch (viewType)
            {
                case GridViewType.GridView:
                    view = new CustomGridView
                    {
                        BestFitMaxRowCount = 10,
                        OptionsSelection = { InvertSelection = true },
                        OptionsBehavior =
                        {
                            AutoExpandAllGroups = true,
                            KeepGroupExpandedOnSorting = true,
                            SummariesIgnoreNullValues = true
                        },

                        OptionsView =
                        {
                            ShowGroupPanel = false,
                            ColumnAutoWidth = false
                        }
                    };
                    ((GridView)view).OptionsSelection.ShowCheckBoxSelectorInGroupRow = DefaultBoolean.True;
                    break;
                case GridViewType.BandedGridView:
                    view = new CustomAdvBandedGridView
                    {
                        BestFitMaxRowCount = 10,
                        OptionsSelection = { InvertSelection = true },
                        OptionsBehavior =
                        {
                            AutoExpandAllGroups = true,
                            KeepGroupExpandedOnSorting = true,
                            SummariesIgnoreNullValues = true
                        },

                        OptionsView =
                        {
                            ShowGroupPanel = false,
                            ColumnAutoWidth = false,
                            ShowBands = false,
                            ShowHorizontalLines = DefaultBoolean.False,
                            ShowVerticalLines = DefaultBoolean.False
                        },
                        OptionsCustomization =
                        {
                            AllowChangeColumnParent = true
                        }
                    };
                    break;
                case GridViewType.LayoutView:
                    view = new CustomLayoutView
                    {
                        OptionsView =
                        {
                            ViewMode = LayoutViewMode.MultiColumn
                        },
                    };
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Only the two grid types have GridOptionsSelection; the layout view skips this block.
            if (view.OptionsSelection is GridOptionsSelection os)
            {
                os.InvertSelection = false;
                os.EnableAppearanceFocusedCell = false;
            }

            // All three views start fully editable. RefreshReadOnly narrows this later when the
            // flags change.
            view.OptionsBehavior.ReadOnly = false;
            view.OptionsBehavior.Editable = true;
            view.OptionsBehavior.AllowAddRows = DefaultBoolean.True;
            view.OptionsBehavior.AllowDeleteRows = DefaultBoolean.True;
            // Saved layouts keep visual options but not appearance, format rules or the full
            // option set.
            view.OptionsLayout.Columns.StoreAppearance = false;
            view.OptionsLayout.Columns.StoreAllOptions = false;
            view.OptionsLayout.StoreAllOptions = false;
            view.OptionsLayout.StoreAppearance = false;
            view.OptionsLayout.StoreFormatRules = false;
            view.OptionsLayout.StoreVisualOptions = true;
            // The in-place editor opens on a mouse press in a cell that already has focus.
            view.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDownFocused;
            // Reads ShowBorder directly because m_mainView is still null at this point.
            view.BorderStyle = ShowBorder ? BorderStyles.Default : BorderStyles.NoBorder;

            return view;
        }

        internal static GridViewType GetViewType(BaseView view)
        {
            // BandedGridView must be tested before GridView because it derives from GridView. An
            // AdvBandedGridView also matches here, since it derives from BandedGridView.
            if (view is BandedGridView)
                return GridViewType.BandedGridView;
            if (view is GridView)
                return GridViewType.GridView;
            if (view is LayoutView)
                return GridViewType.LayoutView;
            if (view is TileView)
                return GridViewType.TileView;

            throw new NotSupportedException();
        }

        private void SetDataSource(object? value)
        {
            // Compares against the DataSource getter, which includes the pending value, so
            // assigning the same source again during a load does not restart the load.
            if (DataSource == value)
                return;

            RecreateDataSource(value);
        }
        /// <summary>
        /// Rebinds the grid in stages: the new value becomes pending and the old source is unbound,
        /// an adapter is initialized and prefetched asynchronously, then the value is bound.
        /// Because the method awaits, the caller resumes before binding finishes.
        /// </summary>
        internal async void RecreateDataSource(object? value)
        {
            // Captured before the pending value is replaced, so the adapter branch can tell
            // whether the same source is being shown again.
            var shown = DataSource;
            _pendingDataSource = value;
            // The grid is unbound first so it does not keep showing the old rows while the adapter
            // loads.
            base.DataSource = null;

            var filter = FindFilterText;
            // The find text is cleared while the source is swapped. It is restored only after a
            // non-null value has been bound, so on null or on failure it stays empty.
            FindFilterText = "";

            m_mainView.OnDataSourceChanging();

            try
            {
                if (value is DataSourceAdapter adapter)
                {
                    // Columns the source offers are made before its rows are read, which read them;
                    // the source shown again (after its own sort) keeps the columns it knows.
                    if (value != shown)
                        m_mainView.PopulateColumns();
                    (MainView as GridView)?.ShowLoadingPanel();
                    await adapter.InitializeAsync();

                    // The control can be disposed while the adapter initializes; in that case the
                    // method stops without touching the grid.
                    if (IsDisposed)
                        return;

                    if (MainView.GetViewInfo() is GridViewInfo vi)
                    {
                        var visibleCount = vi.RowsInfo.Count;
                        // Prefetches at least 50 rows, or twice the number of row infos if that is
                        // more. For example, 40 row infos give 80 rows and 10 give 50.
                        await adapter.PrepareAsync(0, Math.Max(50, visibleCount * 2));

                        if (IsDisposed)
                            return;
                    }
                    (MainView as GridView)?.HideLoadingPanel();
                }

                base.DataSource = value;
                // Dropping is enabled only when the adapter's underlying source implements
                // IDataSourceDropService.
                AllowDrop = DataSourceAdapter?.DataSource is IDataSourceDropService;

                if (value is not null)
                {
                    // The grid is initialized before the saved find text is applied to the newly
                    // bound rows.
                    ForceInitialize();
                    FindFilterText = filter;
                }
            }
            catch (Exception exc)
            {
                // Failures after disposal are swallowed. Otherwise the loading panel is hidden and
                // the exception is shown through SectionController; with no controller it is
                // dropped, and the pending value stays as the reported DataSource.
                if (IsDisposed)
                    return;

                (MainView as GridView)?.HideLoadingPanel();
                if (SectionController is not null)
                    await SectionController.ShowExceptionAsync(exc);
            }
        }
        private void ShowChart()
        {
            var c = new ChartControl
            {
                Dock = DockStyle.Fill,
                DataSource = DataSource,
                AllowGesture = true
            };
            c.Series.Clear();
            new ChartWizard(c).ShowDialog();

            c.MouseDown += (s, e) =>
            {
                if (e.Button != MouseButtons.Right)
                    return;

                ((ChartControl)s).CalcHitInfo(e.Location, true);

                var menu = new DXPopupMenu
                {
                    Items =
                    {
                        new DXMenuItem("Show Designer", (s2, e2) => new ChartDesigner(c).ShowDialog()),
                        new DXMenuItem("Show Wizard", (s2, e2) => new ChartWizard(c).ShowDialog())
                    }
                };
                ((IDXDropDownControl)menu).Show(new SkinMenuManager(UserLookAndFeel.Default), c, e.Location);
            };

            using (var form = new Form
            {
                MinimumSize = new Size(700, 550),
                Controls = { c }
            })
                form.ShowDialog();
        }

        #endregion

        #region Methods

        public void RefreshItems()
        {
            // Also called by the custom views after each row action.
            m_mainView.RefreshItems(true);
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();

            // The guard covers everything below, including the find filter reapply at the end.
            if (_onLoadedExecuted)
                return;
            _onLoadedExecuted = true;

            if (Parent is not null)
            {
                // The banded view takes the parent's background for empty space and rows, since it
                // draws no vertical lines and only row-bottom separators.
                if (m_mainView.View is CustomAdvBandedGridView v)
                {
                    v.Appearance.Empty.BackColor = Parent.BackColor;
                    v.Appearance.Row.BackColor = Parent.BackColor;
                }
            }

            if (ShowFindInternal && MainView is ColumnView c)
            {
                // A find panel request made before the proxy existed is applied once here.
                ShowFindInternal = false;
                c.FindPanelVisible = true;
            }

            // Set filter
            if (!string.IsNullOrEmpty(FindFilterText) && MainView is ColumnView cv)
                cv.ApplyFindFilter(FindFilterText);
        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter in the find box of either grid view posts focus back to the grid through
            // BeginInvoke, so the move happens after the key is processed, and the key still goes
            // on to the base. The layout view has no IsFindFilterFocused and always takes the
            // other branch.
            if (keyData == Keys.Enter)
            {
                if (m_mainView.View is CustomGridView { IsFindFilterFocused: true } || m_mainView.View is CustomAdvBandedGridView { IsFindFilterFocused: true })
                {
                    BeginInvoke((Func<bool>)Focus);
                }
                else
                {
                    // Enter on a focused item raises RowEnter (ItemClick) and is consumed. With
                    // nothing focused, Enter goes on to the base handling.
                    var focusedItem = FocusedItem;
                    if (focusedItem is not null)
                    {
                        m_mainView.OnRowEnter(focusedItem);
                        return true;
                    }
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region IControlWithBatchUpdate

        void IControlWithBatchUpdate.BeginUpdate()
        {
            // Only the outermost call does anything. For example, with the counter going 0 to 1
            // the grid locks, while a nested call taking it from 1 to 2 returns at once.
            if (++_updateCount > 1)
                return;

            _updateIgnored = false;

            // Locking is skipped while an editor is open or the view is not in its default state,
            // and the skip is remembered for EndUpdate.
            if (FocusedView?.IsEditing == true || !m_mainView.View.IsDefaultState)
            {
                _updateIgnored = true;
                return;
            }

            BeginUpdate();
            m_mainView.View.BeginUpdate();
        }
        void IControlWithBatchUpdate.EndUpdate()
        {
            if (--_updateCount > 0)
                return;

            // Column settings are refreshed at the outermost end even when locking was skipped,
            // and before the unlock so the unlock repaints with them. Unlocking runs in reverse
            // order: the view first, then the control.
            m_mainView.RefreshColumnSettings();

            if (!_updateIgnored)
            {
                m_mainView.View.EndUpdate();
                EndUpdate();
            }
        }

        #endregion

        #region IGridControl

        public IGridControlColumn CreateColumn(IColumnDescriptor descriptor)
        {
            return m_mainView.CreateColumn(descriptor);
        }

        private void RefreshReadOnly()
        {
            // ReadOnly overrides the other three flags. For example, with AllowEditItems true,
            // AllowEditCollection false, AllowNewItem true and ReadOnly false, the result is
            // Editable true, ReadOnly true and AllowAddRows True. Adding rows also needs
            // AllowEditItems.
            m_mainView.Editable = _allowEditItems && !_readOnly;
            m_mainView.ReadOnly = !_allowEditCollection || _readOnly;
            m_mainView.View.OptionsBehavior.AllowAddRows = _allowNewItem && _allowEditItems && !_readOnly ? DefaultBoolean.True : DefaultBoolean.False;
        }
        protected override void RaiseEditorKeyDown(KeyEventArgs e)
        {
            // Shift+Space opens the popup of an active popup editor. The key is marked handled,
            // and the base handler still runs afterwards.
            if (e.KeyData == (Keys.Space | Keys.Shift) && MainView.ActiveEditor is PopupBaseEdit popupEdit)
            {
                popupEdit.ShowPopup();
                e.Handled = true;
            }

            base.RaiseEditorKeyDown(e);
        }

        #endregion

        #region IGridControlWithCleanupLayout

        /// <summary>
        /// Converts a DevExpress XML layout string into a ListLayoutModel holding columns,
        /// summaries, grouping, sorting and panel flags. Values that are not strings pass through
        /// unchanged, and any parse or read failure returns null.
        /// </summary>
        public object? ConvertToNewLayoutState(object? layoutState)
        {
            if (!(layoutState is string str))
                return layoutState;

            var model = new ListLayoutModel();

            try
            {
                var doc = XDocument.Parse(str);

                // Columns
                var columnsElement = GetProperty(doc.Root, "Columns");
                if (columnsElement is not null)
                {
                    // Columns without a usable VisibleIndex, either missing or negative, get keys
                    // from 1000 upward in document order, so they sort after the indexed ones. For
                    // example, indexes 2, -1, 0 and missing give keys 2, 1000, 0 and 1001, so the
                    // order becomes the third, first, second and fourth columns.
                    int nextIndex = 1000;
                    foreach (var x in columnsElement.Elements()
                                 .Select(x => new
                                 {
                                     Element = x,
                                     Name = GetValue(x, "Name"),
                                     Width = int.TryParse(GetValue(x, "Width"), out var width) ? width : 0,
                                     MinWidth = int.TryParse(GetValue(x, "MinWidth"), out var minWidth) ? minWidth : 0,
                                     VisibleIndex = int.TryParse(GetValue(x, "VisibleIndex"), out var visibleIndex) && visibleIndex >= 0
                                         ? visibleIndex : nextIndex++,
                                     Visible = !bool.TryParse(GetValue(x, "Visible"), out var visible) || visible
                                 })
                                 .OrderBy(x => x.VisibleIndex))
                    {
                        // Widths below 20 are stored as 0. A missing or unparsable Visible value
                        // counts as visible.
                        var column = new ListLayoutColumnModel
                        {
                            Name = x.Name,
                            Width = x.Width < 20 ? 0 : x.Width,
                            Hidden = !x.Visible
                        };

                        var summariesElement = GetProperty(x.Element, "Summary");
                        if (summariesElement is not null)
                        {
                            foreach (var xElement in summariesElement.Elements())
                            {
                                // Summary types that ParseSummaryType does not know are dropped.
                                var summaryType = ParseSummaryType(GetValue(xElement, "SummaryType"));
                                if (summaryType is not null)
                                    column.Summaries.Add(new ListLayoutColumnSummaryModel { Type = summaryType.Value });
                            }
                        }

                        model.Columns.Add(column);
                    }

                    var groupSummariesElement = GetProperty(doc.Root, "GroupSummary");
                    if (groupSummariesElement is not null)
                    {
                        foreach (var xElement in groupSummariesElement.Elements())
                        {
                            var summaryType = ParseSummaryType(GetValue(xElement, "SummaryType"));
                            var name = GetValue(xElement, "ShowInGroupColumnFooterName");
                            // A group summary is attached to the column named in
                            // ShowInGroupColumnFooterName. Entries with no matching column or an
                            // unknown type are dropped.
                            var column = name is null ? null : model.Columns.FirstOrDefault(x => x.Name == name);

                            if (summaryType is not null && column is not null)
                                column.GroupSummaries.Add(new ListLayoutColumnSummaryModel { Type = summaryType.Value });
                        }
                    }

                    var sortsElement = GetProperty(doc.Root, "SortInfoState");
                    if (sortsElement is not null)
                    {
                        // The first GroupCount sort entries become group levels and the rest
                        // become sort levels. A missing Content or GroupCount gives 0, which makes
                        // every entry a sort.
                        var groupCount = int.TryParse(GetValue(GetProperty(sortsElement, "Content"), "GroupCount"), out var v) ? v : 0;
                        var index = 0;
                        var groupIndex = 0;
                        var sortIndex = 0;

                        foreach (var xElement in sortsElement.Elements())
                        {
                            var names = GetValue(xElement, "Columns");
                            // Any Orders value other than exactly "Ascending", including a missing
                            // one, counts as descending.
                            var desc = GetValue(xElement, "Orders") != "Ascending";
                            var column = model.Columns.FirstOrDefault(x => x.Name == names);
                            if (column is not null)
                            {
                                if (index < groupCount)
                                    column.GroupIndex = groupIndex++;
                                else
                                {
                                    column.SortIndex = sortIndex++;
                                    column.SortDescending = desc;
                                }
                            }

                            // The position counter advances even for entries that match no column,
                            // so an unmatched entry still uses up a group slot. For example, with
                            // GroupCount 1 and entries A and B, where A is unmatched, B becomes a
                            // sort and not a group.
                            ++index;
                        }
                    }
                }

                // Remove make columns name
                if (model.Columns.All(x => x.Name?.StartsWith("col", StringComparison.Ordinal) == true))
                {
                    foreach (var x in model.Columns)
                        x.Name = x.Name!.Substring(3);
                }

                // Group by
                var optionsView = GetProperty(doc.Root, "OptionsView");
                model.FindVisible = bool.TryParse(GetValue(doc.Root, "FindPanelVisible"), out var findVisible) && findVisible;
                // Group-by is shown only if some column is grouped and ShowGroupPanel is not
                // explicitly false. The find panel and both footers count as hidden unless the XML
                // states otherwise.
                model.GroupByVisible = model.Columns.Any(x => x.GroupIndex >= 0) && (!bool.TryParse(GetValue(optionsView, "ShowGroupPanel"), out var groupPanelVisible) || groupPanelVisible);
                model.FooterVisible = bool.TryParse(GetValue(optionsView, "ShowFooter"), out var footerVisible) && footerVisible;
                model.GroupFooterVisible = GetValue(optionsView, "GroupFooterShowMode") == "VisibleAlways";

                return model;
            }
            catch
            {
                return null;
            }
        }

        public void CleanupLayout()
        {
            // Removes the proxy's columns, and for the two grid types also their group summaries.
            Columns.Clear();

            if (m_mainView.View is GridView v)
                v.GroupSummary.Clear();
        }

        #endregion

        #region IGridViewLegacy

        /// <summary>
        /// The legacy members forward one-to-one to the proxy's row-handle API.
        /// </summary>
        bool IGridViewLegacy.EnableMasterViewMode
        {
            get => m_mainView.EnableMasterViewMode;
            set => m_mainView.EnableMasterViewMode = value;
        }

        int IGridViewLegacy.SelectedRowsCount => m_mainView.SelectedRowsCount;
        int IGridViewLegacy.FocusedRowHandle
        {
            get => m_mainView.FocusedRowHandle;
            set => m_mainView.FocusedRowHandle = value;
        }
        int IGridViewLegacy.RowCount => m_mainView.RowCount;

        int[] IGridViewLegacy.GetSelectedRowsHandles()
        {
            return m_mainView.GetSelectedRowsHandles();
        }
        void IGridViewLegacy.BeginSelection()
        {
            m_mainView.BeginSelection();
        }
        void IGridViewLegacy.EndSelection()
        {
            m_mainView.EndSelection();
        }

        void IGridViewLegacy.SelectRow(int rowHandle)
        {
            m_mainView.SelectRow(rowHandle);
        }
        void IGridViewLegacy.UnselectRow(int rowHandle)
        {
            m_mainView.UnselectRow(rowHandle);
        }
        void IGridViewLegacy.ClearSelection()
        {
            m_mainView.ClearSelection();
        }
        void IGridViewLegacy.ClearSorting()
        {
            m_mainView.ClearSorting();
        }
        bool IGridViewLegacy.IsValidRowHandle(int rowHandle)
        {
            return m_mainView.IsValidRowHandle(rowHandle);
        }
        int IGridViewLegacy.GetRowHandle(object dataSourceItem)
        {
            return m_mainView.GetRowHandle(dataSourceItem);
        }
        int IGridViewLegacy.GetRowHandle(int dataSourceIndex)
        {
            return m_mainView.GetRowHandle(dataSourceIndex);
        }
        object? IGridViewLegacy.GetRow(int rowHandle)
        {
            return m_mainView.GetRow(rowHandle);
        }
        void IGridViewLegacy.SaveLayoutToStream(Stream stream)
        {
            m_mainView.SaveLayoutToStream(stream);
        }
        string? IGridViewLegacy.SaveLayoutToString()
        {
            return m_mainView.SaveLayoutToString();
        }
        void IGridViewLegacy.RestoreLayoutFromStream(Stream stream)
        {
            m_mainView.RestoreLayoutFromStream(stream);
        }
        void IGridViewLegacy.RestoreLayoutFromString(string? layout)
        {
            m_mainView.RestoreLayoutFromString(layout);
        }

        #endregion
        #region IListBaseControl

        /// <summary>
        /// Exposes the base control's DataSourceChanged event.
        /// </summary>
        event EventHandler IListBaseControl.DataSourceChanged
        {
            add => base.DataSourceChanged += value;
            remove => base.DataSourceChanged -= value;
        }

        #endregion

        #region IControlWithPrintPreview

        void IControlWithPrintPreview.ShowPrintPreview()
        {
            ShowPrintPreview();
        }

        #endregion

        #region Cleanup helpers

        /// <summary>
        /// DevExpress layout XML stores each setting as a "property" child element with a name
        /// attribute. A null element returns null, so nested calls can be chained without checks.
        /// </summary>
        internal static XElement? GetProperty(XElement element, string name)
        {
            if (element is null)
                return null;

            return element.Elements("property")
                .FirstOrDefault(y => y.Attribute("name")?.Value == name);
        }

        /// <summary>
        /// Returns the matched element's text content, or null when the property is absent.
        /// </summary>
        internal static string? GetValue(XElement element, string name)
        {
            return GetProperty(element, name)?.Value;
        }

        /// <summary>
        /// Matches exact, case-sensitive names. Any other name, including null, returns null so
        /// callers skip that entry.
        /// </summary>
        internal static UISummaryType? ParseSummaryType(string? summaryTypeName)
        {
            switch (summaryTypeName)
            {
                case "Sum": return UISummaryType.Sum;
                case "Min": return UISummaryType.Min;
                case "Max": return UISummaryType.Max;
                case "Count": return UISummaryType.Count;
                case "Average": return UISummaryType.Average;
            }

            return null;
        }

        #endregion
    }
}
