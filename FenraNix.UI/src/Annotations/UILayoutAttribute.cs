/*
 * Holds placement settings from a member's or class's attribute: either a declaration order, or a
 * grid cell with spans, track sizing and a percent height. Which properties a given use sets
 * depends on the constructor C# picks for its arguments.
 */
using System;

namespace FenraNix.UI.Annotations
{
    /// <summary>
    /// Places a member in its view: by declaration order alone, or on a grid by row and column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Class)]
    public class UILayoutAttribute : Attribute
    {
        public int DeclarationOrder { get; }
        public int Order { get; set; } = -1;
        public int Row { get; set; } = -1;
        public int Column { get; set; } = -1;
        public int RowSpan { get; set; } = 1;
        public int ColumnSpan { get; set; } = 1;
        public SizeMode RowSizeMode { get; set; }
        public float RowSize { get; set; }
        public SizeMode ColumnSizeMode { get; set; }
        public float ColumnSize { get; set; }
        public int LayoutPercentHeight { get; }

        public UILayoutAttribute()
        {
        }
        /// <summary>
        /// [UILayout(2)] binds here, not to the four-parameter form, because C# prefers a match
        /// that fills no optional parameter. So a single number becomes DeclarationOrder and Row
        /// stays -1.
        /// </summary>
        public UILayoutAttribute(int order)
        {
            DeclarationOrder = order;
        }
        /// <summary>
        /// Two arguments pick this form over the one with defaults for the same reason.
        /// LayoutPercentHeight then stays 0, since only the four-parameter form sets it.
        /// </summary>
        public UILayoutAttribute(int row, int column)
        {
            Row = row;
            Column = column;
        }
        public UILayoutAttribute(int row = -1, int column = -1, int columnSpan = 1, int layoutPercentHeight = 0)
        {
            Row = row;
            Column = column;
            ColumnSpan = columnSpan;
            LayoutPercentHeight = layoutPercentHeight;
        }
    }
}
