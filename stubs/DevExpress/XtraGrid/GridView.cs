// Plain stand-in for DevExpress v19.2 WinForms (not served here): the grid, banded and layout
// views (DevExpress.XtraGrid.Views.Grid, .BandedGrid, .Layout, .Card, .Tile) over the
// DataGridView of the grid control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    /// <summary>
    /// Maps the grid, banded, layout, card and tile views onto the grid control's DataGridView.
    /// GridView hooks that grid's scroll, right-click and cell-formatting events in Attach and
    /// unhooks them in Detach, turning grid row indexes into row handles for hit tests, style
    /// events and custom drawing. Banded and layout views add only their own column types and
    /// options.
    /// </summary>
    public enum RowVisibleState { Hidden, Visible, Partially }

    public class GridOptionsSelection : ColumnViewOptionsSelection
    {
        public GridMultiSelectMode MultiSelectMode { get; set; }
        public bool InvertSelection { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public int CheckBoxSelectorColumnWidth { get; set; }
        public DefaultBoolean ShowCheckBoxSelectorInPrintExport { get; set; }
        public DefaultBoolean ShowCheckBoxSelectorInGroupRow { get; set; }
    }

    public class GridOptionsBehavior : ColumnViewOptionsBehavior
    {
        public bool AutoExpandAllGroups { get; set; }
        public bool KeepGroupExpandedOnSorting { get; set; }
        public bool SummariesIgnoreNullValues { get; set; }
    }

    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool ColumnAutoWidth { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowFooter { get; set; }
        public bool ShowColumnHeaders { get; set; } = true;
        public GroupFooterShowMode GroupFooterShowMode { get; set; }
        public NewItemRowPosition NewItemRowPosition { get; set; }
        public DefaultBoolean ShowHorizontalLines { get; set; }
        public DefaultBoolean ShowVerticalLines { get; set; }
    }

    public class GridOptionsDetail { public bool EnableMasterViewMode { get; set; } = true; }

    public class GridViewAppearances : BaseAppearanceCollection
    {
        public AppearanceObject Row => Get("Row");
        public AppearanceObject SelectedRow => Get("SelectedRow");
        public AppearanceObject FocusedRow => Get("FocusedRow");
        public AppearanceObject FocusedCell => Get("FocusedCell");
        public AppearanceObject HorzLine => Get("HorzLine");
        public AppearanceObject Empty => Get("Empty");
        public AppearanceObject HeaderPanel => Get("HeaderPanel");
    }

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance) { RowHandle = rowHandle; Column = column; Appearance = appearance; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; }
    }
    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

    public class GridViewMenu : DXPopupMenu { }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(GridViewMenu menu, GridHitInfo hitInfo) { Menu = menu; HitInfo = hitInfo; }
        public GridViewMenu Menu { get; }
        public GridHitInfo HitInfo { get; }
        public bool Allow { get; set; } = true;
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>The rows-and-columns view.</summary>
    public class GridView : ColumnView
    {
        private int _topRowIndex;
        private Panel _loadingPanel;

        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event RowStyleEventHandler RowStyle;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event EventHandler TopRowChanged;

        internal override ColumnViewOptionsSelection CreateOptionsSelection() => new GridOptionsSelection();
        internal override ColumnViewOptionsBehavior CreateOptionsBehavior() => new GridOptionsBehavior();
        internal override BaseAppearanceCollection CreateAppearance() => new GridViewAppearances();
        public new GridOptionsSelection OptionsSelection => (GridOptionsSelection)base.OptionsSelection;
        public new GridOptionsBehavior OptionsBehavior => (GridOptionsBehavior)base.OptionsBehavior;
        public new GridViewAppearances Appearance => (GridViewAppearances)base.Appearance;
        private GridOptionsView _optionsView;
        public GridOptionsView OptionsView => _optionsView ?? (_optionsView = CreateOptionsView());
        internal virtual GridOptionsView CreateOptionsView() => new GridOptionsView();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridGroupSummaryItemCollection GroupSummary { get; } = new GridGroupSummaryItemCollection();
        public int RowHeight { get; set; } = -1;
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public int TopRowIndex { get => _topRowIndex; set { _topRowIndex = value; if (GridControl != null && value >= 0 && value < RowCount) GridControl.Grid.FirstDisplayedScrollingRowIndex = value; } }


        public GridHitInfo CalcHitInfo(Point point) => (GridHitInfo)CalcHitInfoCore(point);
        public GridHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));

        internal override BaseHitInfo CalcHitInfoCore(Point p)
        {
            var info = new GridHitInfo { HitPoint = p, RowHandle = GridControl.InvalidRowHandle };
            var g = GridControl?.Grid;
            if (g == null) return info;
            var hit = g.HitTest(p.X, p.Y);
            info.Column = ColumnOf(hit.ColumnIndex);
            switch (hit.Type)
            {
                case DataGridViewHitTestType.ColumnHeader: info.HitTest = GridHitTest.Column; break;
                case DataGridViewHitTestType.Cell: info.HitTest = GridHitTest.RowCell; info.RowHandle = HandleOf(hit.RowIndex); break;
                case DataGridViewHitTestType.RowHeader: info.HitTest = GridHitTest.RowIndicator; info.RowHandle = HandleOf(hit.RowIndex); break;
            }
            if (info.RowHandle >= 0) info.RowInfo = new GridRowInfo(info.RowHandle, g.GetRowDisplayRectangle(GridRowOf(info.RowHandle), false));
            return info;
        }

        public void MakeRowVisible(int rowHandle)
        {
            var g = GridControl?.Grid;
            // The grid may not hold the view's rows yet (its handle made before they are shown).
            if (g == null || !IsValidRowHandle(rowHandle) || GridRowOf(rowHandle) >= g.RowCount) return;
            if (!g.Rows[GridRowOf(rowHandle)].Displayed) g.FirstDisplayedScrollingRowIndex = GridRowOf(rowHandle);
        }

        /// <summary>
        /// A row partly in view counts as Visible here, since only Visible or Hidden is returned;
        /// DevExpress returns Partially for such a row.
        /// </summary>
        public RowVisibleState IsRowVisible(int rowHandle)
        {
            var g = GridControl?.Grid;
            if (g == null || !IsValidRowHandle(rowHandle)) return RowVisibleState.Hidden;
            return g.Rows[GridRowOf(rowHandle)].Displayed ? RowVisibleState.Visible : RowVisibleState.Hidden;
        }

        /// <summary>Removes the row from the data source list.</summary>
        public void DeleteRow(int rowHandle)
        {
            if (!IsValidRowHandle(rowHandle) || OptionsBehavior.AllowDeleteRows == DefaultBoolean.False) return;
            var list = GridControl?.DataSource == null ? null : ListBindingHelper.GetList(GridControl.DataSource) as IList;
            if (list == null || list.IsReadOnly || list.IsFixedSize) return;
            list.RemoveAt(GetDataSourceRowIndex(rowHandle));
            RefreshData();
        }

        /// <summary>
        /// This stub adds a thin marquee progress bar docked above the rows. DevExpress shows a
        /// loading indicator panel over the view instead.
        /// </summary>
        public void ShowLoadingPanel()
        {
            if (GridControl == null || _loadingPanel != null) return;
            _loadingPanel = new Panel { Dock = DockStyle.Top, Height = 6 };
            _loadingPanel.Controls.Add(new ProgressBar { Dock = DockStyle.Fill, Style = ProgressBarStyle.Marquee });
            GridControl.Controls.Add(_loadingPanel);
        }

        public void HideLoadingPanel()
        {
            if (_loadingPanel == null) return;
            _loadingPanel.Parent?.Controls.Remove(_loadingPanel);
            _loadingPanel.Dispose();
            _loadingPanel = null;
        }

        protected override BaseViewInfo CreateViewInfo() => new GridViewInfo(this);

        protected virtual void RaiseCustomDrawCell(RowCellCustomDrawEventArgs e) => CustomDrawCell?.Invoke(this, e);

        internal override void Attach(GridControl grid)
        {
            base.Attach(grid);
            grid.Grid.Scroll += OnGridScroll;
            grid.Grid.MouseClick += OnGridMouseClick;
            grid.Grid.CellFormatting += OnCellFormatting;
        }

        internal override void Detach()
        {
            var g = GridControl?.Grid;
            if (g != null) { g.Scroll -= OnGridScroll; g.MouseClick -= OnGridMouseClick; g.CellFormatting -= OnCellFormatting; }
            base.Detach();
        }

        internal override void ApplyGridOptions(DataGridView g)
        {
            g.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            g.RowHeadersVisible = OptionsView.ShowIndicator;
            g.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            if (RowHeight > 0) g.RowTemplate.Height = RowHeight;
            var sel = (GridOptionsSelection)base.OptionsSelection;
            g.SelectionMode = sel.MultiSelectMode == GridMultiSelectMode.CellSelect ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
            g.AllowUserToDeleteRows = false;
        }

        private void OnGridScroll(object sender, ScrollEventArgs e)
        {
            var first = GridControl.Grid.FirstDisplayedScrollingRowIndex;
            if (first == _topRowIndex) return;
            _topRowIndex = first;
            TopRowChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The header menu here has only the two sort items, and no menu opens over rows or empty
        /// space unless a handler adds items. DevExpress's column header menu also offers grouping,
        /// hiding, best fit and filter items.
        /// </summary>
        private void OnGridMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            var hit = CalcHitInfo(e.Location);
            var menu = new GridViewMenu();
            if (hit.InColumn)
            {
                var col = hit.Column;
                menu.Items.Add(new DXMenuItem(Localization.GridLocalizer.Active.GetLocalizedString(Localization.GridStringId.MenuColumnSortAscending), (s, a) => SortBy(col, Data.ColumnSortOrder.Ascending)));
                menu.Items.Add(new DXMenuItem(Localization.GridLocalizer.Active.GetLocalizedString(Localization.GridStringId.MenuColumnSortDescending), (s, a) => SortBy(col, Data.ColumnSortOrder.Descending)));
            }
            var args = new PopupMenuShowingEventArgs(menu, hit);
            PopupMenuShowing?.Invoke(this, args);
            if (args.Allow && menu.Items.Count > 0) menu.ShowPopup(GridControl, e.Location);
        }

        private void SortBy(GridColumn column, Data.ColumnSortOrder order)
        {
            foreach (var c in Columns) if (c != column) { c.SortIndex = -1; c.SortOrder = Data.ColumnSortOrder.None; }
            column.SortOrder = order;
            column.SortIndex = 0;
            RefreshData();
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var handle = HandleOf(e.RowIndex);
            // A group row is drawn bold on the grid's header colour.
            if (GroupTextOf(e.RowIndex) != null) { e.CellStyle.Font = new Font(e.CellStyle.Font ?? GridControl.Font, FontStyle.Bold); e.CellStyle.BackColor = SystemColors.Control; }
            if (!IsValidRowHandle(handle)) return;
            var appearance = new AppearanceObject();
            RowStyle?.Invoke(this, new RowStyleEventArgs(handle, appearance));
            var column = ColumnOf(e.ColumnIndex);
            if (column != null) RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(handle, column, appearance));
            if (appearance.Options.UseBackColor) e.CellStyle.BackColor = appearance.BackColor;
            if (appearance.Options.UseForeColor) e.CellStyle.ForeColor = appearance.ForeColor;
            if (appearance.Options.UseFont || appearance.FontStyleDelta != FontStyle.Regular) e.CellStyle.Font = appearance.Font;
        }

        internal override void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            var handle = HandleOf(e.RowIndex);
            if (e.RowIndex < 0 || !IsValidRowHandle(handle)) return;
            var column = ColumnOf(e.ColumnIndex);
            if (column == null) return;
            var appearance = new AppearanceObject { BackColor = e.CellStyle.BackColor, ForeColor = e.CellStyle.ForeColor, Font = e.CellStyle.Font };
            var state = GridRowCellState.Default;
            if (handle == FocusedRowHandle) state |= GridRowCellState.Focused;
            if (GridControl.Grid.CurrentCell?.RowIndex == e.RowIndex && GridControl.Grid.CurrentCell?.ColumnIndex == e.ColumnIndex) state |= GridRowCellState.FocusedCell;
            var cell = new GridCellInfo(column, new GridRowInfo(handle, GridControl.Grid.GetRowDisplayRectangle(e.RowIndex, false)), e.CellBounds, state);
            var args = new RowCellCustomDrawEventArgs(new GraphicsCache(e.Graphics), handle, column, e.CellBounds, appearance, Convert.ToString(e.FormattedValue), cell, () => e.Paint(e.ClipBounds, DataGridViewPaintParts.All));
            RaiseCustomDrawCell(args);
            e.Handled = args.Handled;
        }

        internal override void SaveOptions(XElement root, Func<string, object, XElement> prop)
        {
            root.Add(prop("OptionsView", new object[] { prop("ShowGroupPanel", OptionsView.ShowGroupPanel), prop("ShowFooter", OptionsView.ShowFooter), prop("GroupFooterShowMode", OptionsView.GroupFooterShowMode) }));
            root.Add(prop("GroupSummary", GroupSummary.Select(s => new XElement("property", new XAttribute("name", "Item"), prop("SummaryType", s.SummaryType), prop("FieldName", s.FieldName), prop("ShowInGroupColumnFooterName", s.ShowInGroupColumnFooter?.Name ?? s.FieldName)))));
        }

        internal override void RestoreOptions(XElement root)
        {
            string Get(XElement e, string n) => e?.Elements("property").FirstOrDefault(x => (string)x.Attribute("name") == n)?.Value;
            var ov = root?.Elements("property").FirstOrDefault(x => (string)x.Attribute("name") == "OptionsView");
            if (bool.TryParse(Get(ov, "ShowGroupPanel"), out var gp)) OptionsView.ShowGroupPanel = gp;
            if (bool.TryParse(Get(ov, "ShowFooter"), out var sf)) OptionsView.ShowFooter = sf;
            if (Enum.TryParse(Get(ov, "GroupFooterShowMode"), out GroupFooterShowMode gf)) OptionsView.GroupFooterShowMode = gf;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest { None, Column, RowCell, RowIndicator, Row }

    [Flags]
    public enum GridRowCellState { Default = 0, Focused = 1, Selected = 2, FocusedCell = 4, Dirty = 8 }

    public class GridRowInfo
    {
        public GridRowInfo(int rowHandle, Rectangle bounds) { RowHandle = rowHandle; Bounds = bounds; }
        public int RowHandle { get; }
        public Rectangle Bounds { get; }
    }

    public class GridColumnInfoArgs : GraphicsInfoArgs
    {
        public GridColumnInfoArgs(GridColumn column) { Column = column; }
        public GridColumn Column { get; }
        public object Tag { get; set; }
    }

    public class GridCellInfo
    {
        public GridCellInfo(GridColumn column, GridRowInfo rowInfo, Rectangle bounds, GridRowCellState state)
        { Column = column; RowInfo = rowInfo; Bounds = bounds; State = state; ColumnInfo = new GridColumnInfoArgs(column) { Bounds = bounds }; }
        public GridColumn Column { get; }
        public GridRowInfo RowInfo { get; }
        public Rectangle Bounds { get; }
        public GridRowCellState State { get; }
        public GridColumnInfoArgs ColumnInfo { get; }
    }

    public class GridHitInfo : BaseHitInfo
    {
        public GridHitTest HitTest { get; internal set; }
        public GridColumn Column { get; internal set; }
        public int RowHandle { get; internal set; }
        public GridRowInfo RowInfo { get; internal set; }
        public bool InRowCell => HitTest == GridHitTest.RowCell;
        public bool InColumn => HitTest == GridHitTest.Column;
        public bool InRow => HitTest == GridHitTest.RowCell || HitTest == GridHitTest.RowIndicator;
        public bool InDataRow => InRow && RowHandle >= 0;
    }

    /// <summary>The rows on screen.</summary>
    public class GridViewInfo : BaseViewInfo
    {
        /// <summary>
        /// RowsInfo takes each displayed DataGridView row's index as its RowHandle, so with group
        /// rows these numbers can differ from the view's row handles. In DevExpress, RowsInfo holds
        /// the view's row handles.
        /// </summary>
        public GridViewInfo(GridView view) : base(view)
        {
            var g = view.GridControl?.Grid;
            if (g == null) return;
            foreach (DataGridViewRow r in g.Rows)
                if (r.Displayed) RowsInfo.Add(new GridRowInfo(r.Index, g.GetRowDisplayRectangle(r.Index, false)));
        }
        public List<GridRowInfo> RowsInfo { get; } = new List<GridRowInfo>();
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    using DevExpress.XtraGrid.Views.Grid;

    public class BandedGridColumn : GridColumn
    {
        public bool AutoFillDown { get; set; }
        public int ColVIndex { get; set; }
        public int RowIndex { get; set; }
    }

    public class GridBand
    {
        public string Caption { get; set; }
        public List<BandedGridColumn> Columns { get; } = new List<BandedGridColumn>();
    }

    public class GridBandCollection : List<GridBand>
    {
        public GridBand AddBand(string caption) { var b = new GridBand { Caption = caption }; Add(b); return b; }
    }

    public class BandedGridOptionsView : GridOptionsView { public bool ShowBands { get; set; } = true; }
    public class BandedGridOptionsCustomization { public bool AllowChangeColumnParent { get; set; } }

    /// <summary>A grid view whose columns belong to bands.</summary>
    public class BandedGridView : GridView
    {
        public GridBandCollection Bands { get; } = new GridBandCollection();
        internal override GridOptionsView CreateOptionsView() => new BandedGridOptionsView();
        public new BandedGridOptionsView OptionsView => (BandedGridOptionsView)base.OptionsView;
        public BandedGridOptionsCustomization OptionsCustomization { get; } = new BandedGridOptionsCustomization();
        internal override GridColumn CreateColumnCore() => new BandedGridColumn();
    }

    public class AdvBandedGridView : BandedGridView { }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    using DevExpress.XtraGrid.Views.Layout.ViewInfo;

    public enum LayoutViewMode { SingleRecord, Row, Column, MultiRow, MultiColumn, Carousel }

    public class LayoutViewOptionsView { public LayoutViewMode ViewMode { get; set; } }
    public class LayoutViewFieldOptions { public SortFilterButtonShowMode SortFilterButtonShowMode { get; set; } }
    public enum SortFilterButtonShowMode { Default, Nowhere, InFieldCaption, NavigationButtons }

    public class LayoutViewColumn : GridColumn
    {
        public LayoutViewFieldOptions OptionsField { get; } = new LayoutViewFieldOptions();
    }

    /// <summary>A view of cards; shown here as rows of the grid.</summary>
    public class LayoutView : ColumnView
    {
        public LayoutViewOptionsView OptionsView { get; } = new LayoutViewOptionsView();
        internal override GridColumn CreateColumnCore() => new LayoutViewColumn();

        public LayoutViewHitInfo CalcHitInfo(Point point)
        {
            var info = new LayoutViewHitInfo { HitPoint = point, RowHandle = GridControl.InvalidRowHandle };
            var g = GridControl?.Grid;
            if (g == null) return info;
            var hit = g.HitTest(point.X, point.Y);
            if (hit.Type == DataGridViewHitTestType.Cell) { info.RowHandle = HandleOf(hit.RowIndex); info.Column = ColumnOf(hit.ColumnIndex); info.InFieldValue = true; }
            return info;
        }
        internal override BaseHitInfo CalcHitInfoCore(Point p) => CalcHitInfo(p);
    }
}

namespace DevExpress.XtraGrid.Views.Layout.ViewInfo
{
    public class LayoutViewHitInfo : BaseHitInfo
    {
        public GridColumn Column { get; internal set; }
        public int RowHandle { get; internal set; }
        public bool InFieldValue { get; internal set; }
    }
}

namespace DevExpress.XtraGrid.Views.Card
{
    /// <summary>
    /// DevExpress's CardView draws records as cards; this empty stub only inherits ColumnView's
    /// members.
    /// </summary>
    public class CardView : ColumnView { }
}

namespace DevExpress.XtraGrid.Views.Tile
{
    /// <summary>
    /// DevExpress's TileView draws records as tiles; this empty stub only inherits ColumnView's
    /// members.
    /// </summary>
    public class TileView : ColumnView { }
}
