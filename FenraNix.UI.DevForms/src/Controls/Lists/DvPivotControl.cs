/*
 * A pivot grid that builds its fields from the properties of any data source assigned to it, and
 * adds two spreadsheet export items to its popup menus. Assigning DataSource unbinds the grid,
 * rebuilds the fields through PopulateFields, then binds the new source. New fields start in the
 * filter area. The area-changing handler enables summary-type display and runtime summary changes
 * only for fields moved into the data area. Layout options store columns, appearance and format
 * rules, and restoring a layout adds new columns and removes old ones.
 */
namespace FenraNix.UI.DevForms.Controls.Lists
{
    using DevExpress.Export;
    using DevExpress.Utils;
    using DevExpress.XtraPivotGrid;
    using DevExpress.XtraPrinting;
    using FenraNix.UI.Annotations;
    using FenraNix.UI.Controls;
    using FenraNix.UI.Controls.Lists;
    using FenraNix.UI.ComponentModel;
    using FenraNix.UI.WinForms.Utils;
    using FenraNix.UI.WinForms.Controls;

    public class DvPivotControl : PivotGridControl, IPivotControl
    {
        private readonly IControlVisualController m_controlInfo;

        /// <summary>
        /// Hides the base property with new, so field rebuilding runs only when the source is set
        /// through a DvPivotControl reference, not through a PivotGridControl reference.
        /// </summary>
        public new object DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                // Compares references, so assigning the same instance again leaves fields and
                // binding untouched.
                if (base.DataSource != value)
                {
                    // Unbinds first so that the fields are cleared and rebuilt while no source is
                    // attached.
                    base.DataSource = null;

                    // A null value skips the rebuild, so the previous fields stay in place with no
                    // source bound.
                    if (value != null)
                        this.PopulateFields(value);

                    base.DataSource = value;
                }
            }
        }

        public DvPivotControl()
        {
            this.m_controlInfo = new WinFormsControlInfo(this);

            this.OptionsMenu.EnableFieldValueMenu = true;
            this.OptionsMenu.EnableFormatRulesMenu = true;
            this.OptionsMenu.EnableHeaderAreaMenu = true;
            this.OptionsMenu.EnableHeaderMenu = true;

            this.OptionsLayout.ResetOptions = PivotGridResetOptions.OptionsView;
            this.OptionsLayout.StoreAllOptions = true;
            this.OptionsLayout.StoreAppearance = true;
            this.OptionsLayout.StoreDataSettings = true;
            this.OptionsLayout.StoreFormatRules = true;
            this.OptionsLayout.StoreVisualOptions = true;
            this.OptionsLayout.Columns.AddNewColumns = true;
            this.OptionsLayout.Columns.RemoveOldColumns = true;
            this.OptionsLayout.Columns.StoreAllOptions = true;
            this.OptionsLayout.Columns.StoreLayout = true;
            this.OptionsLayout.Columns.StoreAppearance = true;

            this.FieldAreaChanging += this.DvPivotControl_FieldAreaChanging;
            this.PopupMenuShowing += this.DvPivotControl_PopupMenuShowing;
        }

        public IControlVisualController VisualController
        {
            get { return this.m_controlInfo; }
        }

        private void PopulateFields(object dataSource)
        {
            // Removes every existing field, including any added in the designer or by a restored
            // layout.
            this.Fields.Clear();

            foreach (var property in TypeDescriptorProvider.Default.CreateFromDataSource(dataSource).Properties)
            {
                // Only properties carrying UIListColumnAttribute become fields; the others cannot
                // be placed in the pivot.
                if (property.HasAttribute<UIListColumnAttribute>())
                {
                    var field = new PivotGridField(property.Name, PivotArea.FilterArea);
                    // The binding name stays the property name while the control name gets a
                    // suffix; for example, a property "Amount" gives field name "Amount" and Name
                    // "Amount__".
                    field.Name = property.Name + "__";

                    if (property.Type == typeof(decimal))
                    {
                        field.CellFormat.FormatType = FormatType.Numeric;
                        // "n2" shows two decimals with group separators, for example 1234.5 as
                        // 1,234.50 in an English culture.
                        field.CellFormat.FormatString = "n2";
                    }

                    this.Fields.Add(field);
                }
            }
        }

        private void DvPivotControl_FieldAreaChanging(object sender, PivotAreaChangingEventArgs e)
        {
            var field = e.Field;
            // A move from the filter area to the data area sets both options true, and a move back
            // out sets them false.
            var isDataArea = e.NewArea == PivotArea.DataArea;
            field.Options.ShowSummaryTypeName = isDataArea;
            field.Options.AllowRunTimeSummaryChange = isDataArea;
        }
        private void DvPivotControl_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Added on every menu showing, so both items appear in each menu type enabled in the
            // constructor.
            e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Eksportuj do Arkusza", (s, e2) =>
            {
                string fileName = null;
                // Returns without exporting when file selection is cancelled.
                if (!FileManager.SelectNewFile(ref fileName, "*.xlsx|*.xlsx", "Export do Excel'a"))
                    return;

                // Data-aware export writes the underlying values with grouping and without
                // hyperlinks.
                var options = new XlsxExportOptionsEx(TextExportMode.Text)
                {
                    ExportType = ExportType.DataAware,
                    AllowGrouping = DefaultBoolean.True,
                    AllowHyperLinks = DefaultBoolean.False,
                    ExportHyperlinks = false
                };
                this.ExportToXlsx(fileName, options);
            }));

            e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Eksportuj do Arkusza (WYSIWYG)", (s, e2) =>
            {
                string fileName = null;
                if (!FileManager.SelectNewFile(ref fileName, "*.xlsx|*.xlsx", "Export do Excel'a"))
                    return;

                // WYSIWYG export writes the pivot as it is laid out on screen, with the same other
                // options as the first item.
                var options = new XlsxExportOptionsEx(TextExportMode.Text)
                {
                    ExportType = ExportType.WYSIWYG,
                    AllowGrouping = DefaultBoolean.True,
                    AllowHyperLinks = DefaultBoolean.False,
                    ExportHyperlinks = false
                };
                this.ExportToXlsx(fileName, options);
            }));
        }
    }
}
