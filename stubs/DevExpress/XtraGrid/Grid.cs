// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.XtraGrid.
// The grid control shows its main view's rows in a WinForms DataGridView (virtual mode). A view
// keeps the columns, the options and a row list built from the data source: the find filter and
// the columns' sort order are applied, and a row handle is the index of a row in that list; the rows
// of a grouped column's group follow a group row. A find box above the rows sets the find filter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }
    public enum ColumnFilterMode { Value, DisplayText }
    public enum ColumnGroupInterval { Default, Value, Date, DateMonth, DateYear, DateRange, Alphabetical, DisplayText }
    public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }
    public enum NewItemRowPosition { None, Top, Bottom }
    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }

    public class EditorHelper
    {
        public DefaultEditorsRepository DefaultRepository { get; } = new DefaultEditorsRepository();
    }

    /// <summary>A list control whose main view shows the rows of its data source.</summary>
    public class GridControl : Control, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        private object _dataSource;
        private BaseView _mainView;
        private int _updateCount;
        internal readonly DataGridView Grid = new ViewGrid
        {
            Dock = DockStyle.Fill,
            VirtualMode = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AutoGenerateColumns = false,
            RowHeadersWidth = 24,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            BackgroundColor = SystemColors.Window,
        };

        /// <summary>The find panel: its text is the main view's find filter.</summary>
        internal readonly TextBox FindBox = new TextBox { Dock = DockStyle.Top, Visible = false };

        protected override Size DefaultSize => new Size(400, 200);

        public GridControl()
        {
            Controls.Add(Grid);
            Controls.Add(FindBox);
            FindBox.TextChanged += (s, e) => { if (_mainView is ColumnView v) v.FindFilterText = FindBox.Text; };
            Grid.KeyDown += (s, e) => RaiseEditorKeyDown(e);
            // The grid takes the focus as one control: its rows' getting it is its own.
            Grid.GotFocus += (s, e) => OnGotFocus(e);
            // A click focuses the grid (Mono's click leaves the keyboard with a control a screen change took away).
            Grid.MouseDown += (s, e) => Grid.Focus();
        }

        public event EventHandler DataSourceChanged;

        public EditorHelper EditorHelper { get; } = new EditorHelper();
        public BaseView FocusedView => _mainView;

        public BaseView MainView
        {
            get => _mainView;
            set
            {
                if (_mainView == value) return;
                _mainView?.Detach();
                _mainView = value;
                _mainView?.Attach(this);
                FindBox.Visible = (_mainView as ColumnView)?.FindPanelVisible == true;
            }
        }

        public object DataSource
        {
            get => _dataSource;
            set
            {
                if (Equals(_dataSource, value)) return;
                if (_dataSource is IBindingList old) old.ListChanged -= OnDataListChanged;
                _dataSource = value;
                if (_dataSource is IBindingList list) list.ListChanged += OnDataListChanged;
                _mainView?.OnDataSourceChanged();
                DataSourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void BeginInit() => BeginUpdate();
        public void EndInit() => EndUpdate();
        public void BeginUpdate() { _updateCount++; Grid.SuspendLayout(); }
        public void EndUpdate()
        {
            if (_updateCount == 0) return;
            Grid.ResumeLayout();
            if (--_updateCount == 0) _mainView?.RefreshData();
        }

        /// <summary>The rows follow the changes an IBindingList source reports.</summary>
        private void OnDataListChanged(object sender, ListChangedEventArgs e) => RefreshDataSource();

        /// <summary>Re-reads the data source rows.</summary>
        public void RefreshDataSource() => _mainView?.RefreshData();
        public void ForceInitialize() { if (_mainView is ColumnView v && v.Columns.Count == 0) v.PopulateColumns(); _mainView?.RefreshData(); }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            OnLoaded();
        }

        protected virtual void OnLoaded() { }
        protected virtual void RaiseEditorKeyDown(KeyEventArgs e) { }

        /// <summary>The view's rows: the cell's editor takes its Enter and Escape before the controls around it.</summary>
        private sealed class ViewGrid : DataGridView
        {
            // Enter ends an edit where it is, its value posted; Escape cancels it, the grid focused
            // and the editor reported hidden as after Enter (Mono's cancel does neither).
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                if (keyData == Keys.Enter && IsCurrentCellInEditMode) return EndEdit();
                if (keyData != Keys.Escape || !IsCurrentCellInEditMode) return base.ProcessCmdKey(ref msg, keyData);
                CancelEdit();
                Focus();
                OnCellEndEdit(new DataGridViewCellEventArgs(CurrentCellAddress.X, CurrentCellAddress.Y));
                return true;
            }
        }

        /// <summary>Writes the main view's rows (column captions first) as an .xlsx workbook of one sheet.</summary>
        public void ExportToXlsx(string filePath, object options)
        {
            if (!(_mainView is ColumnView view)) return;
            var columns = view.VisibleColumns.ToList();
            var lines = new List<IList<string>> { columns.Select(c => c.GetCaption()).ToList() };
            for (var i = 0; i < view.RowCount; i++)
                lines.Add(columns.Select(c => view.GetRowCellDisplayText(i, c)).ToList());
            DevExpress.Export.XlsxSheet.Write(filePath, lines);
        }

        /// <summary>Prints the main view's rows as text lines through a print preview dialog.</summary>
        public void ShowPrintPreview()
        {
            if (!(_mainView is ColumnView view)) return;
            var columns = view.VisibleColumns.ToList();
            var lines = new List<string> { string.Join("\t", columns.Select(c => c.GetCaption())) };
            for (var i = 0; i < view.RowCount; i++)
                lines.Add(string.Join("\t", columns.Select(c => view.GetRowCellDisplayText(i, c))));
            var next = 0;
            using (var doc = new PrintDocument())
            using (var font = new Font(Font.FontFamily, 8f))
            using (var dialog = new PrintPreviewDialog { Document = doc })
            {
                doc.BeginPrint += (s, e) => next = 0;
                doc.PrintPage += (s, e) =>
                {
                    float y = e.MarginBounds.Top;
                    while (next < lines.Count && y + font.Height <= e.MarginBounds.Bottom)
                    {
                        e.Graphics.DrawString(lines[next++], font, Brushes.Black, e.MarginBounds.Left, y);
                        y += font.Height;
                    }
                    e.HasMorePages = next < lines.Count;
                };
                dialog.ShowDialog(FindForm());
            }
        }
    }

    public class GridSummaryItem
    {
        public GridSummaryItem() { }
        public GridSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat) { SummaryType = summaryType; FieldName = fieldName; DisplayFormat = displayFormat; }
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
        public object Tag { get; set; }
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem() { }
        public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat) : base(summaryType, fieldName, displayFormat) { }
    }

    public class GridGroupSummaryItem : GridSummaryItem
    {
        public GridColumn ShowInGroupColumnFooter { get; set; }
    }

    public class GridColumnSummaryItemCollection : CollectionBase, IEnumerable<GridColumnSummaryItem>
    {
        private readonly GridColumn _column;
        internal GridColumnSummaryItemCollection(GridColumn column) { _column = column; }
        public GridColumnSummaryItem this[int index] => (GridColumnSummaryItem)List[index];
        public GridColumnSummaryItem Add(SummaryItemType summaryType) => Add(summaryType, _column.FieldName, null);
        public GridColumnSummaryItem Add(SummaryItemType summaryType, string fieldName, string displayFormat)
        {
            var item = new GridColumnSummaryItem(summaryType, fieldName, displayFormat);
            List.Add(item);
            return item;
        }
        protected override void OnInsertComplete(int index, object value) => _column.View?.OnSummaryChanged(_column, new CollectionChangeEventArgs(CollectionChangeAction.Add, value));
        protected override void OnRemoveComplete(int index, object value) => _column.View?.OnSummaryChanged(_column, new CollectionChangeEventArgs(CollectionChangeAction.Remove, value));
        public new IEnumerator<GridColumnSummaryItem> GetEnumerator() => InnerList.Cast<GridColumnSummaryItem>().GetEnumerator();
    }

    public class GridGroupSummaryItemCollection : CollectionBase, IEnumerable<GridGroupSummaryItem>
    {
        public GridGroupSummaryItem this[int index] => (GridGroupSummaryItem)List[index];
        public GridGroupSummaryItem Add(SummaryItemType summaryType, string fieldName, GridColumn showInGroupColumnFooter)
        {
            var item = new GridGroupSummaryItem { SummaryType = summaryType, FieldName = fieldName, ShowInGroupColumnFooter = showInGroupColumnFooter };
            List.Add(item);
            return item;
        }
        public new IEnumerator<GridGroupSummaryItem> GetEnumerator() => InnerList.Cast<GridGroupSummaryItem>().GetEnumerator();
    }
}

namespace DevExpress.XtraGrid.Localization
{
    public enum GridStringId
    {
        MenuColumnSortAscending, MenuColumnSortDescending, MenuColumnGridLayout, MenuGroupFormatRules, MenuFooterSumMenu,
        MenuColumnFormatRules, MenuColumnFixedLeft, MenuGroupPanelShow, MenuGroupPanelHide, MenuGroupPanelFullExpand, MenuGroupPanelFullCollapse,
    }

    /// <summary>The captions of the grid's menus.</summary>
    public class GridLocalizer
    {
        public static GridLocalizer Active { get; set; } = new GridLocalizer();
        public virtual string GetLocalizedString(GridStringId id)
        {
            switch (id)
            {
                case GridStringId.MenuColumnSortAscending: return "Sort Ascending";
                case GridStringId.MenuColumnSortDescending: return "Sort Descending";
                case GridStringId.MenuColumnGridLayout: return "Grid Layout";
                case GridStringId.MenuGroupFormatRules: return "Conditional Formatting";
                case GridStringId.MenuFooterSumMenu: return "Summary";
                case GridStringId.MenuColumnFormatRules: return "Column Conditional Formatting";
                case GridStringId.MenuColumnFixedLeft: return "Fix Column Left";
                case GridStringId.MenuGroupPanelShow: return "Show Group By Box";
                case GridStringId.MenuGroupPanelHide: return "Hide Group By Box";
                case GridStringId.MenuGroupPanelFullExpand: return "Full Expand";
                case GridStringId.MenuGroupPanelFullCollapse: return "Full Collapse";
                default: return id.ToString();
            }
        }
    }
}
