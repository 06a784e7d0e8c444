/*
 * Describes a list-view layout whose item template is a grid. Column and row lengths define the
 * tracks, and each Child places a ReportColumn at a row and column with spans, style names,
 * default text and alignments. The three collections are created once in the constructor and
 * handed this component as their owner; the properties expose no setters. Clone deep-copies every
 * length and child in order. The cloned children's content is unbound, because ReportColumn.Clone
 * copies only the path.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Components;
using static FenraNix.UI.Components.TreeRelationObjectBase;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
    public sealed class ReportLayoutListViewComponent : ReportLayoutComponent
    {
        /// <summary>
        /// A Child is one cell of the item template grid. Row and Column give its start, and
        /// RowSpan and ColumnSpan give how many tracks it covers.
        /// </summary>
        public sealed class Child : ReportModelBase
        {
            private int _row;
            private int _rowSpan;
            private int _column;
            private int _columnSpan;
            private ReportColumn _content;
            private string _fontStyleName;
            private string _textColorStyleName;
            private string _defaultText;
            private UILayoutAlignment _verticalAlignment;
            private UILayoutAlignment _horizontalAlignment;

            public int Row
            {
                get => _row;
                set => SetValue(ref _row, value, nameof(Row));
            }
            public int RowSpan
            {
                get => _rowSpan;
                set => SetValue(ref _rowSpan, value, nameof(RowSpan));
            }

            public int Column
            {
                get => _column;
                set => SetValue(ref _column, value, nameof(Column));
            }
            public int ColumnSpan
            {
                get => _columnSpan;
                set => SetValue(ref _columnSpan, value, nameof(ColumnSpan));
            }

            public ReportColumn Content
            {
                get => _content;
                set => SetValue(ref _content, value, nameof(Content));
            }
            public string FontStyleName
            {
                get => _fontStyleName;
                set => SetValue(ref _fontStyleName, value, nameof(FontStyleName));
            }
            public string TextColorStyleName
            {
                get => _textColorStyleName;
                set => SetValue(ref _textColorStyleName, value, nameof(TextColorStyleName));
            }
            public string DefaultText
            {
                get => _defaultText;
                set => SetValue(ref _defaultText, value, nameof(DefaultText));
            }
            public UILayoutAlignment VerticalAlignment
            {
                get => _verticalAlignment;
                set => SetValue(ref _verticalAlignment, value, nameof(VerticalAlignment));
            }
            public UILayoutAlignment HorizontalAlignment
            {
                get => _horizontalAlignment;
                set => SetValue(ref _horizontalAlignment, value, nameof(HorizontalAlignment));
            }

            /// <summary>
            /// The spans default to 1, so a new child covers exactly one cell, at row 0, column 0.
            /// </summary>
            public Child()
            {
                _columnSpan = 1;
                _rowSpan = 1;
            }
            /// <summary>
            /// Places the content in one cell. For example, Child(2, 1, c) occupies row 2, column 1
            /// with both spans set to 1.
            /// </summary>
            public Child(int row, int column, ReportColumn content)
            {
                _column = column;
                _columnSpan = 1;
                _content = content;
                _row = row;
                _rowSpan = 1;
            }
            /// <summary>
            /// Here the spans are taken as given and are not checked against the template's track
            /// counts.
            /// </summary>
            public Child(int row, int rowSpan, int column, int columnSpan, ReportColumn content)
            {
                _column = column;
                _columnSpan = columnSpan;
                _content = content;
                _row = row;
                _rowSpan = rowSpan;
            }

            /// <summary>
            /// Copies position, spans, font and text color style names, default text, alignments
            /// and a clone of the content.
            /// </summary>
            internal Child Clone()
            {
                return new Child
                {
                    _row = _row,
                    _rowSpan = _rowSpan,
                    _column = _column,
                    _columnSpan = _columnSpan,
                    _content = _content?.Clone(),
                    _fontStyleName = _fontStyleName,
                    _textColorStyleName = _textColorStyleName,
                    _defaultText = _defaultText,
                    _verticalAlignment = _verticalAlignment,
                    _horizontalAlignment = _horizontalAlignment,
                };
            }
        }

        public IList<ReportLayoutLength> ItemTemplateColumns { get; }
        public IList<ReportLayoutLength> ItemTemplateRows { get; }
        public IList<Child> ItemTemplateChildren { get; }

        /// <summary>
        /// The lengths and the children use different collection types, each given this component
        /// as owner.
        /// </summary>
        public ReportLayoutListViewComponent()
        {
            ItemTemplateColumns = new ItemCollection<ReportLayoutLength>(this);
            ItemTemplateRows = new ItemCollection<ReportLayoutLength>(this);
            ItemTemplateChildren = new ChildCollection<Child>(this);
        }

        /// <summary>
        /// The clone's collections are filled in the source order, so track indexes and child
        /// positions match the original.
        /// </summary>
        internal override ReportLayoutComponent Clone()
        {
            var instance = new ReportLayoutListViewComponent();

            instance.ItemTemplateColumns.AddRange(ItemTemplateColumns.Select(x => x.Clone()));
            instance.ItemTemplateRows.AddRange(ItemTemplateRows.Select(x => x.Clone()));
            instance.ItemTemplateChildren.AddRange(ItemTemplateChildren.Select(x => x.Clone()));

            return instance;
        }
    }
}
