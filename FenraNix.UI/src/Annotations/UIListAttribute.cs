/*
 * Declares how a collection member is shown as a list, tree or report, and how each column of its
 * items looks. UIListAttribute configures the list as a whole, UIListColumnAttribute configures
 * one column on an item member, UIReportColumnAttribute ties a column to a report view, and
 * UITreeAttribute names the members that form a hierarchy. These classes only hold settings; the
 * *Property, *Member and *Command strings are member names, not values. The enums give the values
 * those settings take.
 */
using System;

namespace FenraNix.UI.Annotations
{
    /// <summary>
    /// Shows a collection member as a list; the *Property and *Command names point at members of
    /// the view model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIListAttribute : Attribute
    {
        public UIListViewType ViewType { get; set; }
        public bool ReadOnly { get; set; }
        public bool Editable { get; set; }
        public string EditableProperty { get; set; }
        /// <summary>
        /// Unless set in the attribute, ShowMenu takes the framework-wide default from
        /// UIFrameworkConfig. ShowColumns and AllowSorting start true, and the other flags start
        /// false.
        /// </summary>
        public bool ShowMenu { get; set; } = UIFrameworkConfig.ListAttributeShowMenuDefault;
        public bool ShowFind { get; set; }
        public bool ShowColumns { get; set; } = true;
        public bool AllowSorting { get; set; } = true;
        public UIListSelectMode SelectMode { get; set; }
        public string FocusedRowProperty { get; set; }
        public string SelectedRowsProperty { get; set; }
        public string FocusedItemProperty { get; set; }
        public string SelectedItemsProperty { get; set; }
        public string FiltersViewProperty { get; set; }
        public string EnterCommand { get; set; }
        public string AddCommand { get; set; }
        public string DeleteCommand { get; set; }

        public UIListAttribute()
        {
        }
        public UIListAttribute(UIListViewType viewType)
        {
            ViewType = viewType;
        }
    }

    /// <summary>
    /// Shows a member as a column of the list its item is shown in; Order below zero keeps the
    /// declaration order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class UIListColumnAttribute : Attribute
    {
        public int DeclarationOrder { get; }
        public int Order { get; set; } = -1;
        public int Size { get; set; }
        public UIListColumnSizeMode SizeMode { get; set; }
        public bool AutoSize { get; set; }
        public bool Hidden { get; set; }
        public UIListColumnType ColumnType { get; set; }
        /// <summary>
        /// This backing field lets the setter also raise HasAlignment. As a result,
        /// [UIListColumn(Alignment = ...)] set to the enum's zero value still reads as chosen,
        /// which a plain auto-property could not tell apart from unset.
        /// </summary>
        private UIAlignment _alignment;
        public UIAlignment Alignment { get => _alignment; set { _alignment = value; HasAlignment = true; } }
        /// <summary>
        /// True when Alignment was set.
        /// </summary>
        public bool HasAlignment { get; private set; }
        public int GroupIndex { get; set; } = -1;
        public string ForeignViewName { get; set; }
        public string Format { get; set; }

        public UIListColumnAttribute()
        {
        }
        /// <summary>
        /// [UIListColumn(3)] picks this form. A bool or UIListColumnType first argument picks one
        /// of the two forms below instead, and their order defaults to 0, the same DeclarationOrder
        /// as the parameterless form.
        /// </summary>
        public UIListColumnAttribute(int order)
        {
            DeclarationOrder = order;
        }
        public UIListColumnAttribute(bool autoSize, int order = 0)
        {
            AutoSize = autoSize;
            DeclarationOrder = order;
        }
        public UIListColumnAttribute(UIListColumnType columnType, int order = 0)
        {
            ColumnType = columnType;
            DeclarationOrder = order;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UIReportColumnAttribute : Attribute
    {
        public string Name { get; }
        /// <summary>
        /// The name is the report view of the column's records.
        /// </summary>
        public string ViewName => Name;

        public UIReportColumnAttribute(string name)
        {
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UITreeAttribute : Attribute
    {
        public string ChildNodesMember { get; set; }
        public string ParentMember { get; set; }
    }

    public enum UIListViewType
    {
        Grid,
        List,
        ListView,
        Details,
        Detail,
        Tile,
        View,
        Resizable,
        Page,
        Columns,
        Rows,
        Tree,
        HierarchicalGrid,
        DataGrid
    }

    /// <summary>
    /// Single is 0, so a mode with no flags means single selection, and HasFlag(Single) is true for
    /// every value; test for it by equality. MultiSelect is another name for Multiple. Flags
    /// combine, e.g. Multiple | SelectCheck is 5.
    /// </summary>
    [Flags]
    public enum UIListSelectMode
    {
        Single = 0,
        Multiple = 1,
        MultiSelect = Multiple,
        MultiRectangle = 2,
        SelectCheck = 4,
        Checked = 8,
        Editable = 16
    }

    /// <summary>
    /// Text is 0, a plain column with no flags; the other values add up, e.g. Icon | NoFilter is
    /// 17.
    /// </summary>
    [Flags]
    public enum UIListColumnType
    {
        Text = 0,
        Icon = 1,
        IconOnly = 2,
        Image = 4,
        Read = 8,
        NoFilter = 16
    }

    public enum UIListColumnSizeMode
    {
        Automatic,
        Absolute,
        Fixed,
        Fill,
        Percent,
        Percentage,
        Cells
    }

    public enum UIColumnDisplayType
    {
        Auto,
        Label,
        Icon,
        Image,
        Bitmap
    }
}
