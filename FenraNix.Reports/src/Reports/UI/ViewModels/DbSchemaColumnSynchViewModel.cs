/*
 * View models for a grid that compares a database schema with a report unit and chooses which
 * tables and columns to bring in. DbSchemaSynchViewModel holds the schema and the unit model and
 * builds one table row per schema table. Each column row finds its table and the synchronization
 * model through GetParent, and uses them to look up matching source views and columns in the unit.
 * DbSchemaElementViewModel holds the Include, DisplayName and Name state that rows share. Each of
 * these is filled lazily on first read, from the existing element or the database name, and any
 * user edit sets Include.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.DB;
using FenraNix.Reports.Models;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Components.Styles;
using FenraNix.Utils;

namespace FenraNix.Reports.UI.ViewModels
{
    /// <summary>
    /// One grid row per schema column. Expression, PropertyType and ForeignList are computed once
    /// and cached, so later changes to the unit or schema do not show until the value is set again.
    /// </summary>
    internal class DbSchemaColumnSynchViewModel : DbSchemaElementViewModel
    {
        /// <summary>
        /// A null field means not yet computed. ForeignList caches an empty string when there is no
        /// target view, so its lookup runs only once.
        /// </summary>
        private string _expression;
        private string _propertyType;
        private string _foreignList;

        [UIListColumn(41, SizeMode = UIListColumnSizeMode.Cells, Size = 30, Order = 0)]
        public override bool Include { get => base.Include; set => base.Include = value; }
        [UIListColumn(44, Order = 1, Size = 4)]
        public override string DisplayName { get => base.DisplayName; set => base.DisplayName = value; }
        [UIListColumn(47, Order = 2, Size = 4)]
        public override string Name { get => base.Name; set => base.Name = value; }
        [UIListColumn(50, Order = 3, Size = 2)]
        public string ForeignList
        {
            get
            {
                if (_foreignList == null)
                {
                    // Computed once and cached. The value is the name of the existing source view
                    // for the table that this column's single-column foreign key points to, or
                    // empty when there is none.
                    var foreignKey = GetParent<DbSchemaTableSynchViewModel>().Table.ForeignKeys.FirstOrDefault(x => x.Columns.Count == 1 && x.Columns[0].Name == Column.Name);
                    // GetSourceList returns null when the unit has no source view for the foreign
                    // table, and ForeignList then caches an empty string.
                    var foreignView = foreignKey != null ? GetParent<DbSchemaSynchViewModel>().GetSourceList(foreignKey.ForeignTable) : null;
                    _foreignList = foreignView == null ? string.Empty : foreignView.Name;
                }
                return _foreignList;
            }
            set
            {
                // Editing any field marks the column for inclusion.
                if (SetValue(nameof(ForeignList), ref _foreignList, value?.Trim()))
                    Include = true;
            }
        }
        [UIListColumn(73, Order = 4, Size = 2)]
        public string Expression { get => _expression ?? (_expression = Column.Name); set => SetValue(nameof(Expression), ref _expression, value); }
        /// <summary>
        /// Nullable types are unwrapped, so an int? column shows the same type text as an int
        /// column.
        /// </summary>
        [UIListColumn(80, Order = 5, Size = 2)]
        public string PropertyType { get => _propertyType ?? (_propertyType = (Nullable.GetUnderlyingType(Column.Type) ?? Column.Type).GetFullGenericNameOrAlias()); set => SetValue(nameof(PropertyType), ref _propertyType, value); }


        [Browsable(false)]
        public DbSchemaColumn Column { get; }
        /// <summary>
        /// Recomputed on every read. It returns null when the table has no source view, or when no
        /// primary key, foreign key or value-source custom column stores exactly this column name.
        /// </summary>
        [Browsable(false)]
        public ReportViewColumnModel ExistingProperty => GetParent<DbSchemaSynchViewModel>().GetSourceList(GetParent<DbSchemaTableSynchViewModel>().Table)?.Columns.FirstOrDefault(
            x => (x is ReportViewPrimaryKeyModel && ((ReportViewPrimaryKeyModel)x).PrimaryKey == Column.Name)
                 || (x is ReportViewForeignKeyModel && ((ReportViewForeignKeyModel)x).ForeignKey == Column.Name)
                 || (x is ReportViewCustomColumnModel && ((ReportViewCustomColumnModel)x).IsValueDataSource && ((ReportViewCustomColumnModel)x).ConstructValue == Column.Name));

        /// <summary>
        /// True only when a source view already exists for the target table. A foreign key whose
        /// table is not in the unit gives false.
        /// </summary>
        [Browsable(false)]
        public bool IsForeignKey => !string.IsNullOrEmpty(ForeignList);

        /// <summary>
        /// Used by DisplayName and Name as the fallback when the stored value is empty.
        /// </summary>
        protected override string DefaultName => Column.Name;
        protected override InfoModel ExistingElement => ExistingProperty;

        /// <summary>
        /// False, so a column starts excluded until the user edits one of its fields.
        /// </summary>
        protected override bool DefaultUpdateExistingElement => false;


        public DbSchemaColumnSynchViewModel(DbSchemaColumn column)
        {
            // Column must be non-null, because every lazy getter and ExistingProperty read it
            // without checks.
            Guard.ArgumentNotNull(column, nameof(column));

            Column = column;
        }
    }

    /// <summary>
    /// Subclasses supply DefaultName, ExistingElement and the default for Include. This class turns
    /// them into editable Include, DisplayName and Name values.
    /// </summary>
    internal abstract class DbSchemaElementViewModel : TreeRelationModelBase
    {
        /// <summary>
        /// Set once the user types a Name, which stops DisplayName edits from overwriting it.
        /// </summary>
        private bool m_listNameChanged = false;

        /// <summary>
        /// Null until first read, when Include is resolved from DefaultUpdateExistingElement.
        /// </summary>
        private bool? _include;
        private string _displayName;
        private string _name;

        /// <summary>
        /// True when an existing element keeps the current Name. The grid highlights these rows.
        /// </summary>
        internal bool UpdateExistingElement => ExistingElement?.Name == Name;

        protected abstract string DefaultName { get; }
        protected abstract InfoModel ExistingElement { get; }
        protected abstract bool DefaultUpdateExistingElement { get; }

        [UIGroup("Settings")]
        [UILayout(20, Row = 0, ColumnSpan = 2)]
        public virtual bool Include
        {
            get
            {
                // By default a column is not included until the user edits it, because
                // DefaultUpdateExistingElement is false for columns.
                if (!_include.HasValue)
                    _include = DefaultUpdateExistingElement;
                return _include.Value;
            }
            set => SetValue(nameof(Include), ref _include, value);
        }
        [UIGroup("Settings")]
        [UILayout(34, Row = 1, Column = 0)]
        public virtual string DisplayName
        {
            get
            {
                // With no existing element this gives an empty string, and the next step then
                // turns DefaultName into a display name.
                if (_displayName == null)
                    _displayName = ExistingElement?.DisplayName ?? string.Empty;

                // A stored empty display name falls back to one derived from the database name.
                if (_displayName == String.Empty)
                    _displayName = DefaultName.ToDisplayName();

                return _displayName;
            }
            set
            {
                if (SetValue(nameof(DisplayName), ref _displayName, value?.Trim()))
                {
                    Include = true;

                    // While the user has not typed a Name, it keeps following the DisplayName as
                    // an identifier.
                    if (!m_listNameChanged)
                        _name = DisplayName.ToIdentifier();
                }
            }
        }
        [UIGroup("Settings")]
        [UILayout(63, Row = 1, Column = 1)]
        public virtual string Name
        {
            get
            {
                // An existing element's name is normalized to an identifier, and a missing element
                // leaves an empty string for the default step below.
                if (_name == null)
                    _name = ExistingElement?.Name.ToIdentifier() ?? string.Empty;

                if (_name == String.Empty)
                {
                    _name = DefaultName.ToIdentifier();
                    // Resetting to the default name lets the Name follow DisplayName edits again.
                    m_listNameChanged = false;
                }

                return _name;
            }
            set
            {
                // The value is stored in identifier form. If that form is empty, the next read
                // falls back to DefaultName and clears the manual flag.
                if (SetValue(nameof(Name), ref _name, value.ToIdentifier()))
                {
                    Include = true;

                    m_listNameChanged = true;
                }
            }
        }
    }
    [UIWindowLayout(MinWidth = 1050, MinHeight = 800)]
    internal class DbSchemaSynchViewModel : TreeRelationModelBase
    {
        /// <summary>
        /// Gives table rows whose existing element keeps its name a light green background.
        /// Returning null leaves a cell with the default style.
        /// </summary>
        private class TableCollection : ChildCollection<DbSchemaTableSynchViewModel>, IGridCellStyleProvider
        {
            public TableCollection(DbSchemaSynchViewModel owner) : base(owner)
            {
            }

            public IGridCellStyle GetCellStyle(int rowIndex, string propertyName)
            {
                if (!this[rowIndex].UpdateExistingElement)
                    return null;

                return new GridCellStyle { BackColor = UIColor.FromRgb(199, 255, 192) };
            }
        }

        [Browsable(false)]
        public DbSchema Schema { get; }
        [Browsable(false)]
        public ReportUnitModel UnitModel { get; }
        [UIList(ViewType = UIListViewType.HierarchicalGrid, ReadOnly = true, Editable = false, ShowFind = true, ShowMenu = false)]
        [UILayout(21, RowSizeMode = SizeMode.Auto)]
        public IList<DbSchemaTableSynchViewModel> Tables { get; }


        public DbSchemaSynchViewModel(DbSchema schema, ReportUnitModel unitModel)
        {
            Guard.ArgumentNotNull(schema, nameof(schema));
            Guard.ArgumentNotNull(unitModel, nameof(unitModel));

            Schema = schema;
            UnitModel = unitModel;

            // Rows are added in the order the schema lists its tables.
            Tables = new TableCollection(this);
            foreach (var table in schema.Tables)
                Tables.Add(new DbSchemaTableSynchViewModel(table));
        }

        public ReportSourceViewModel GetSourceList(DbSchemaTable table)
        {
            // For table sales.orders the lookup tries "sales.orders" first, then "orders".
            var tableName = table.Name;
            var tableNameWithSchema = table.Schema + "." + table.Name;

            // The schema-qualified construct value is tried first, and then the bare table name,
            // so definitions saved without a schema still match.
            return (ReportSourceViewModel)(UnitModel.Views.FirstOrDefault(x => x is ReportSourceViewModel && ((ReportSourceViewModel)x).ConstructValue == tableNameWithSchema)
                   ?? UnitModel.Views.FirstOrDefault(x => x is ReportSourceViewModel && ((ReportSourceViewModel)x).ConstructValue == tableName));
        }

        public override string ToString()
        {
            return "Synchronize Data List Unit with DB";
        }
    }
}
