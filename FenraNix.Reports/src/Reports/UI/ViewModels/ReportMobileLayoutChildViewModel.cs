/*
 * Holds one mobile-layout cell's settings, with every property setter going through SetValue from
 * TreeRelationModelBase. UILayout attributes place properties on an edit form, and UIListColumn
 * attributes 0 to 9 place them in a list grid. Three properties take their choices from
 * UIDictionary lookups. Those lookups are read from the nearest
 * ReportMobileLayoutDesignerViewModel ancestor, so the cell must sit under a designer before its
 * choice lists have any items.
 */
using FenraNix.Reports.Models;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;

namespace FenraNix.Reports.UI.ViewModels
{
    /// <summary>
    /// One cell of a mobile layout: its grid position and spans, the report column it shows, and
    /// its text styling.
    /// </summary>
    class ReportMobileLayoutChildViewModel : TreeRelationModelBase
    {
        /// <summary>
        /// Row and Column hold the cell's grid position, and the two span fields hold how many rows
        /// or columns it covers.
        /// </summary>
        int _row;
        int _rowSpan;
        int _column;
        int _columnSpan;
        ReportColumn _content;
        UIFont _fontStyle;
        UIColor _textColorStyle;
        string _defaultText;
        UILayoutAlignment _verticalAlignment;
        UILayoutAlignment _horizontalAlignment;

        /// <summary>
        /// The Content lookup is a tree: ParentMember and ChildNodesMember name the Parent and
        /// Children members used to walk it, and the value kept is the Column member of the chosen
        /// node.
        /// </summary>
        [UILayout(198)]
        [UIListColumn(0)]
        [UIDictionary(nameof(ContentDataSource), ValueMember = nameof(ReportColumnExplorerViewModel.Column), ParentMember = nameof(Parent), ChildNodesMember = nameof(ReportExplorerDirectoryViewModel.Children))]
        public ReportColumn Content
        {
            get => _content;
            set => SetValue(ref _content, value);
        }
        /// <summary>
        /// Resolved through the nearest ReportMobileLayoutDesignerViewModel ancestor, so it is null
        /// while the cell is not attached under a designer.
        /// </summary>
        public object ContentDataSource => GetParent<ReportMobileLayoutDesignerViewModel>()?.ColumnLookupRepository;

        /// <summary>
        /// The four position properties use layout slots (0,0) to (1,1), which pairs Row with
        /// RowSpan and Column with ColumnSpan.
        /// </summary>
        [UILayout(0, 0)]
        [UIListColumn(1, SizeMode = UIListColumnSizeMode.Absolute, Size = 80)]
        public int Row
        {
            get => _row;
            set => SetValue(ref _row, value);
        }
        [UILayout(0, 1)]
        [UIListColumn(2, SizeMode = UIListColumnSizeMode.Absolute, Size = 80)]
        public int RowSpan
        {
            get => _rowSpan;
            set => SetValue(ref _rowSpan, value);
        }

        [UILayout(1, 0)]
        [UIListColumn(3, SizeMode = UIListColumnSizeMode.Absolute, Size = 80)]
        public int Column
        {
            get => _column;
            set => SetValue(ref _column, value);
        }
        [UILayout(1, 1)]
        [UIListColumn(4, SizeMode = UIListColumnSizeMode.Absolute, Size = 80)]
        public int ColumnSpan
        {
            get => _columnSpan;
            set => SetValue(ref _columnSpan, value);
        }

        /// <summary>
        /// Stores the Item1 of the chosen FontStylesDataSource entry and shows its Item2 as the
        /// text.
        /// </summary>
        [UIListColumn(5, SizeMode = UIListColumnSizeMode.Absolute, Size = 100)]
        [UIDictionary(nameof(FontStyleDataSource), ValueMember = "Item1", DisplayMember = "Item2")]
        public UIFont FontStyle
        {
            get => _fontStyle;
            set => SetValue(ref _fontStyle, value);
        }
        /// <summary>
        /// Null when no designer ancestor is found, leaving the font lookup empty.
        /// </summary>
        public object FontStyleDataSource => GetParent<ReportMobileLayoutDesignerViewModel>()?.FontStylesDataSource;

        [UIListColumn(6, SizeMode = UIListColumnSizeMode.Absolute, Size = 100)]
        [UIDictionary(nameof(TextColorStyleDataSource), ValueMember = "Item1", DisplayMember = "Item2")]
        public UIColor TextColorStyle
        {
            get => _textColorStyle;
            set => SetValue(ref _textColorStyle, value);
        }
        /// <summary>
        /// Like FontStyleDataSource, this is null until the cell is attached under a designer.
        /// </summary>
        public object TextColorStyleDataSource => GetParent<ReportMobileLayoutDesignerViewModel>()?.TextColorStylesDataSource;
        /// <summary>
        /// Unlike the style properties, DefaultText has no lookup source attached.
        /// </summary>
        [UIListColumn(7, SizeMode = UIListColumnSizeMode.Absolute, Size = 100)]
        public string DefaultText
        {
            get => _defaultText;
            set => SetValue(ref _defaultText, value);
        }
        /// <summary>
        /// The two alignment properties appear only as list columns 8 and 9 and have no UILayout
        /// attribute.
        /// </summary>
        [UIListColumn(8, SizeMode = UIListColumnSizeMode.Absolute, Size = 100)]
        public UILayoutAlignment VerticalAlignment
        {
            get => _verticalAlignment;
            set => SetValue(ref _verticalAlignment, value);
        }
        [UIListColumn(9, SizeMode = UIListColumnSizeMode.Absolute, Size = 100)]
        public UILayoutAlignment HorizontalAlignment
        {
            get => _horizontalAlignment;
            set => SetValue(ref _horizontalAlignment, value);
        }
    }
}
