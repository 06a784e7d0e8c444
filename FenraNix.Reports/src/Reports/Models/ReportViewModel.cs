/*
 * Abstract definition of a report view: a collection of column models, a category with a display
 * name and an identifier, and lookups that find key or custom columns by their SQL expression.
 * Setting the category display name derives the category identifier automatically until a name is
 * entered by hand, which _categoryNameAuto tracks. Validate requires at least one column except
 * for dynamic views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using FenraNix.ComponentModel.DataAnnotations;
using FenraNix.Reports.Data;
using FenraNix.Reports.Design.Resources;
using FenraNix.Reports.UI.Controllers;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
    [UIController(typeof(ReportViewController))]
    public abstract class ReportViewModel : PrefixInfoModel, IReportViewDefinition
    {
        // Fields

        private string _categoryName;
        private string _categoryDisplayName;

        // Objects

        [IgnoreDataMember]
        [UIListColumn(21, Order = 0, ColumnType = UIListColumnType.Icon)]
        public abstract ReportViewType Type { get; }
        [IgnoreDataMember, Browsable(false)]
        public IReportViewColumn Key => Columns.FirstOrDefault(x => x.ModelType == ReportViewColumnModelType.PrimaryKey);

        [IgnoreDataMember, Browsable(false)]
        IEnumerable<IReportViewColumn> IReportViewDefinition.Columns => Columns.Cast<IReportViewColumn>();

        [UIGroup("GroupGeneral")]
        [UILayout(36, Row = 1, Column = 0)]
        [UIString(MaximumLength = 128)]
        public virtual string CategoryDisplayName
        {
            get => _categoryDisplayName;
            set
            {
                // The category name is derived only when SetValue reports a change and auto mode
                // is on. For example, "Sales Data" sets CategoryName to the ToIdentifier form of
                // that text.
                if (SetValue(nameof(CategoryDisplayName), ref _categoryDisplayName, value?.Trim()))
                {
                    if (_categoryNameAuto)
                        SetValue(nameof(CategoryName), ref _categoryName, _categoryDisplayName.ToIdentifier());
                }
            }
        }
        [UIGroup("GroupGeneral")]
        [UILayout(49, Row = 1, Column = 1)]
        [UIString(MaximumLength = 64)]
        [Identifier(AllowEmpty = true)]
        public virtual string CategoryName
        {
            get => _categoryName;
            set
            {
                SetValue(nameof(CategoryName), ref _categoryName, value.ToIdentifier());
                // Any non-empty name turns auto derivation off. It turns back on only when both
                // the name and the display name are empty, so clearing the name alone while a
                // display name exists leaves auto off.
                _categoryNameAuto = string.IsNullOrEmpty(CategoryName) && string.IsNullOrEmpty(CategoryDisplayName);
            }
        }

        /// <summary>
        /// Duplicate column names are errors, while duplicate display names only raise a warning.
        /// </summary>
        [Unique(PropertyName = nameof(Name))]
        [Unique(PropertyName = nameof(DisplayName), InvalidState = DataStateType.Warning)]
        [UIRecursiveValidation]
        [UIGroup("GroupSettingsColumns")]
        [UIList(ViewType = UIListViewType.Columns, ShowMenu = true, ShowFind = true)]
        public ChildCollection<ReportViewColumnModel> Columns { get; }

        #region Hide base properties

        [UIListColumn(69, Hidden = true)]
        public override string DisplayName
        {
            get => base.DisplayName;
            set => base.DisplayName = value;
        }

        [UILayout(72, Row = 2, ColumnSpan = 2), UIString(UIStringType.MultiLine, MaximumLength = 2048)]
        [UIGroup("GroupGeneral")]
        public override string Description
        {
            get => base.Description;
            set => base.Description = value;
        }

        #endregion


        // Properties

        [UIListColumn(81, Order = 1, SizeMode = UIListColumnSizeMode.Percent)]
        public string ListDisplayName
        {
            get
            {
                // For example, category "Finance" and name "Costs" give "Finance - Costs". A blank
                // or whitespace category gives "Costs" alone.
                if (string.IsNullOrWhiteSpace(CategoryDisplayName))
                    return DisplayName;
                return CategoryDisplayName + " - " + DisplayName;
            }
        }


        // Constructor

        private bool _categoryNameAuto = true;

        protected ReportViewModel()
        {
            Columns = new ChildCollection<ReportViewColumnModel>(this);
        }


        // Methods

        public override void Validate(DataStateBuilder stateBuilder)
        {
            base.Validate(stateBuilder);

            // Dynamic views are allowed to have no columns.
            if (Columns.Count == 0 && Type != ReportViewType.Dynamic)
                stateBuilder.Add(nameof(Columns), DataStateType.Error, ExceptionNames.EmptyColumnCollectionException);
        }

        public ReportViewPrimaryKeyModel GetPrimaryKey()
            => Columns.OfType<ReportViewPrimaryKeyModel>().FirstOrDefault();
        /// <summary>
        /// Both strings must match exactly. The first matching foreign key in collection order is
        /// returned, or null if none matches.
        /// </summary>
        public ReportViewColumnModel GetForeignKeyBySqlExpression(string foreignViewName, string foreignKeyExpression)
        {
            foreach (var column in Columns.OfType<ReportViewForeignKeyModel>())
                if (column.ForeignViewName == foreignViewName && column.ForeignKey == foreignKeyExpression)
                    return column;

            return null;
        }
        public ReportViewColumnModel GetColumnBySqlExpression(string expression)
        {
            foreach (var item in Columns)
            {
                // Each type test pairs only with its own comparison, because && binds tighter than
                // ||. Custom columns match only when their value comes from a DataSource, and the
                // first match in collection order wins.
                if (item is ReportViewPrimaryKeyModel && ((ReportViewPrimaryKeyModel)item).PrimaryKey == expression ||
                    item is ReportViewForeignKeyModel && ((ReportViewForeignKeyModel)item).ForeignKey == expression ||
                    item is ReportViewCustomColumnModel customColumn && customColumn.IsValueDataSource && customColumn.ConstructValue == expression)
                    return item;
            }

            return null;
        }
    }
}
