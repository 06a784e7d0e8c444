// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.XtraPivotGrid.
// The pivot grid keeps its fields and their areas and shows the data source rows, with the
// fields' columns, in a WinForms DataGridView (no pivoting of its own). ExportToXlsx writes those
// rows as a one-sheet workbook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;

namespace DevExpress.XtraPivotGrid
{
    public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }
    [Flags] public enum PivotGridResetOptions { None = 0, OptionsView = 1, OptionsData = 2, All = 0xff }

    public class PivotGridFieldOptions
    {
        public bool ShowSummaryTypeName { get; set; }
        public bool AllowRunTimeSummaryChange { get; set; }
    }

    public class PivotGridField
    {
        private PivotArea _area;
        public PivotGridField() { }
        public PivotGridField(string fieldName, PivotArea area) { FieldName = fieldName; _area = area; }
        internal PivotGridControl Owner { get; set; }
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public FormatInfo CellFormat { get; } = new FormatInfo();
        public PivotGridFieldOptions Options { get; } = new PivotGridFieldOptions();
        public PivotArea Area
        {
            get => _area;
            set
            {
                if (_area == value) return;
                var e = new PivotAreaChangingEventArgs(this, value);
                Owner?.RaiseFieldAreaChanging(e);
                if (!e.Allow) return;
                _area = value;
                Owner?.RefreshGrid();
            }
        }
    }

    public class PivotGridFieldCollection : CollectionBase
    {
        private readonly PivotGridControl _owner;
        internal PivotGridFieldCollection(PivotGridControl owner) { _owner = owner; }
        public PivotGridField this[int index] => (PivotGridField)List[index];
        public int Add(PivotGridField field) => List.Add(field);
        protected override void OnInsertComplete(int index, object value) { ((PivotGridField)value).Owner = _owner; _owner.RefreshGrid(); }
        protected override void OnRemoveComplete(int index, object value) => _owner.RefreshGrid();
        protected override void OnClearComplete() => _owner.RefreshGrid();
    }

    public class PivotAreaChangingEventArgs : EventArgs
    {
        public PivotAreaChangingEventArgs(PivotGridField field, PivotArea newArea) { Field = field; NewArea = newArea; }
        public PivotGridField Field { get; }
        public PivotArea NewArea { get; }
        public bool Allow { get; set; } = true;
    }
    public delegate void PivotAreaChangingEventHandler(object sender, PivotAreaChangingEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(DXPopupMenu menu) { Menu = menu; }
        public DXPopupMenu Menu { get; }
        public bool Allow { get; set; } = true;
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class PivotGridOptionsMenu
    {
        public bool EnableFieldValueMenu { get; set; } = true;
        public bool EnableFormatRulesMenu { get; set; }
        public bool EnableHeaderAreaMenu { get; set; } = true;
        public bool EnableHeaderMenu { get; set; } = true;
    }

    public class PivotGridOptionsLayoutColumns
    {
        public bool AddNewColumns { get; set; } = true;
        public bool RemoveOldColumns { get; set; } = true;
        public bool StoreAllOptions { get; set; }
        public bool StoreLayout { get; set; } = true;
        public bool StoreAppearance { get; set; }
    }

    public class PivotGridOptionsLayout
    {
        public PivotGridResetOptions ResetOptions { get; set; }
        public bool StoreAllOptions { get; set; }
        public bool StoreAppearance { get; set; }
        public bool StoreDataSettings { get; set; } = true;
        public bool StoreFormatRules { get; set; }
        public bool StoreVisualOptions { get; set; } = true;
        public PivotGridOptionsLayoutColumns Columns { get; } = new PivotGridOptionsLayoutColumns();
    }

    /// <summary>A pivot grid over a WinForms DataGridView of the data source rows.</summary>
    public class PivotGridControl : Control
    {
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false };
        private object _dataSource;

        public PivotGridControl()
        {
            Fields = new PivotGridFieldCollection(this);
            Controls.Add(_grid);
            _grid.MouseClick += (s, e) =>
            {
                // The menu starts empty here, so it is shown only when a PopupMenuShowing handler
                // adds items. The OptionsMenu flags are never consulted. DevExpress fills the menu
                // with its default commands before raising the event.
                if (e.Button != MouseButtons.Right) return;
                var menu = new DXPopupMenu();
                var args = new PopupMenuShowingEventArgs(menu);
                PopupMenuShowing?.Invoke(this, args);
                if (args.Allow && menu.Items.Count > 0) menu.ShowPopup(this, e.Location);
            };
        }

        public event PivotAreaChangingEventHandler FieldAreaChanging;
        public event PopupMenuShowingEventHandler PopupMenuShowing;

        public PivotGridFieldCollection Fields { get; }
        public PivotGridOptionsMenu OptionsMenu { get; } = new PivotGridOptionsMenu();
        public PivotGridOptionsLayout OptionsLayout { get; } = new PivotGridOptionsLayout();

        public object DataSource
        {
            get => _dataSource;
            set { _dataSource = value; RefreshGrid(); }
        }

        internal void RaiseFieldAreaChanging(PivotAreaChangingEventArgs e) => FieldAreaChanging?.Invoke(this, e);

        private IList<object> Rows => (_dataSource == null ? null : ListBindingHelper.GetList(_dataSource) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();

        private IEnumerable<PivotGridField> ShownFields => Fields.Cast<PivotGridField>().OrderBy(f => f.Area == PivotArea.FilterArea ? 1 : 0);

        /// <summary>
        /// No pivoting happens in this stub. Each data source row becomes one grid row, with one
        /// column per field in any area and filter fields placed last. DataArea fields are not
        /// summarized. The DevExpress pivot grid groups rows by its row and column fields and
        /// aggregates its data fields.
        /// </summary>
        internal void RefreshGrid()
        {
            _grid.Columns.Clear();
            _grid.Rows.Clear();
            var fields = ShownFields.ToList();
            foreach (var f in fields) _grid.Columns.Add(f.Name ?? f.FieldName, f.Caption ?? f.FieldName);
            if (fields.Count == 0) return;
            foreach (var row in Rows) _grid.Rows.Add(fields.Select(f => (object)Text(row, f)).ToArray());
        }

        private static string Text(object row, PivotGridField f)
        {
            var value = TypeDescriptor.GetProperties(row).Find(f.FieldName ?? "", true)?.GetValue(row);
            return f.CellFormat.FormatType != FormatType.None ? f.CellFormat.GetDisplayText(value) : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>Writes each field's name, area and caption as XML.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            new System.Xml.Linq.XElement("Fields", Fields.Cast<PivotGridField>().Select(f => new System.Xml.Linq.XElement("Field",
                new System.Xml.Linq.XAttribute("FieldName", f.FieldName ?? ""), new System.Xml.Linq.XAttribute("Area", f.Area), new System.Xml.Linq.XAttribute("Caption", f.Caption ?? "")))).Save(stream);
        }

        /// <summary>Puts the fields named in a saved layout back into their areas.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            foreach (var e in System.Xml.Linq.XElement.Load(stream).Elements("Field"))
            {
                var f = Fields.Cast<PivotGridField>().FirstOrDefault(x => x.FieldName == (string)e.Attribute("FieldName"));
                if (f == null) continue;
                f.Caption = (string)e.Attribute("Caption");
                f.Area = (PivotArea)Enum.Parse(typeof(PivotArea), (string)e.Attribute("Area"));
            }
            RefreshGrid();
        }

        /// <summary>Writes the shown rows (field captions first) as an .xlsx workbook of one sheet.</summary>
        public void ExportToXlsx(string filePath, object options)
        {
            // The options argument is ignored in this stub, and the sheet holds the raw shown rows
            // as text. DevExpress uses the options to control the export and writes the pivoted
            // layout.
            var fields = ShownFields.ToList();
            var lines = new List<IList<string>> { fields.Select(f => f.Caption ?? f.FieldName).ToList() };
            lines.AddRange(Rows.Select(r => (IList<string>)fields.Select(f => Text(r, f)).ToList()));
            DevExpress.Export.XlsxSheet.Write(filePath, lines);
        }
    }
}
