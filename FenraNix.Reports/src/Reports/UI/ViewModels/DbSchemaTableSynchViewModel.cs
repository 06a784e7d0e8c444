/*
 * Wraps one database table for a schema synchronization screen, deriving its default name, a
 * primary key expression and a grid of column view models from the table's metadata. The key
 * expression and the column list are built on first read and then cached. Primary key columns are
 * left out of the grid. The grid colors each row first by the column's own Include and
 * UpdateExistingElement flags. Failing those, it colors a row when the report source that the
 * parent synchronization model holds for this table already references the column.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.Reports.Models;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Utils;
using FenraNix.DB;
using FenraNix.UI.Components;
using FenraNix.UI.Components.Styles;

namespace FenraNix.Reports.UI.ViewModels
{
    internal class DbSchemaTableSynchViewModel : DbSchemaElementViewModel
    {
        private string _primaryKeyExpression;
        private ColumnCollection _columns;

        [Browsable(false)]
        public DbSchemaTable Table { get; }

        [UIListColumn(23)]
        public string TableFullName => Table.Schema + "." + Table.Name;


        protected override string DefaultName => Table.Name;


        [Browsable(false)]
        public ReportSourceViewModel ExistingList => GetParent<DbSchemaSynchViewModel>().GetSourceList(Table);
        protected override InfoModel ExistingElement => ExistingList;
        protected override bool DefaultUpdateExistingElement => UpdateExistingElement;

        [UILayout(32, Row = 2, ColumnSpan = 2)]
        [UIGroup("Settings")]
        public string PrimaryKeyExpression
        {
            get
            {
                // Built on first read and cached. Only a single-column key gives a value: a key on
                // (Id) gives "Id", while a key on (A, B) or no key gives an empty string.
                if (_primaryKeyExpression == null)
                    _primaryKeyExpression = (Table.PrimaryKey != null && Table.PrimaryKey.Columns.Count == 1 ? Table.PrimaryKey.Columns[0].Name : string.Empty);
                return _primaryKeyExpression;
            }
        }

        [UIList(ViewType = UIListViewType.Grid, ReadOnly = true, Editable = true, ShowFind = true, ShowMenu = false)]
        [UILayout(49, RowSizeMode = SizeMode.AutoFill)]
        public IList<DbSchemaColumnSynchViewModel> Columns
        {
            get
            {
                if (_columns == null)
                {
                    // Assigned before the loop so that the Columns calls inside it return this
                    // collection instead of starting another build.
                    _columns = new ColumnCollection(this);
                    foreach (var r in Table.Columns)
                        if (Table.PrimaryKey == null || !Table.PrimaryKey.Columns.Contains(r))
                            Columns.Add(new DbSchemaColumnSynchViewModel(r));
                }
                return _columns;
            }
        }

        public DbSchemaTableSynchViewModel(DbSchemaTable table)
        {
            Guard.ArgumentNotNull(table, nameof(table));

            Table = table;
        }


        public override string ToString()
        {
            return TableFullName;
        }



        private class ColumnCollection : ChildCollection<DbSchemaColumnSynchViewModel>, IGridCellStyleProvider
        {
            public ColumnCollection(DbSchemaTableSynchViewModel owner) : base(owner) { }

            public IGridCellStyle GetCellStyle(int rowIndex, string propertyName)
            {
                var column = this[rowIndex];

                // Precedence: included and updating is light red, included only is light orange,
                // updating only is light green. Other rows fall through to the existing-source
                // check.
                if (column.Include)
                    return new GridCellStyle { BackColor = column.UpdateExistingElement ? UIColor.FromRgb(255, 192, 192) : UIColor.FromRgb(255, 224, 192) };
                else if (column.UpdateExistingElement)
                    return new GridCellStyle { BackColor = UIColor.FromRgb(199, 255, 192) };

                // When the parent has no existing source list for this table, no style is applied.
                var existingTable = ((DbSchemaTableSynchViewModel)Owner).ExistingList;
                if (existingTable == null)
                    return null;

                // Takes a custom column's ConstructValue only when it is a value data source,
                // otherwise a foreign key or primary key string. The row matches if that string
                // contains the column's Expression, ignoring case, so "id" matches "customer_ID".
                var existingColumn = existingTable.Columns.FirstOrDefault(x =>
                    ((((x as ReportViewCustomColumnModel)?.IsValueDataSource ?? false) ? (ReportViewCustomColumnModel)x: null)?.ConstructValue
                    ?? (x as ReportViewForeignKeyModel)?.ForeignKey
                    ?? (x as ReportViewPrimaryKeyModel)?.PrimaryKey)
                    is string value
                    && value.IndexOf(column.Expression, 0, System.StringComparison.OrdinalIgnoreCase)  > -1);
                return existingColumn != null ? new GridCellStyle {BackColor = UIColor.FromRgb(192, 233, 255)} : null;
            }
        }
    }
}
