/*
 * Decides cell equality member by member from what the cell holds and shows, rather than from
 * object identity.
 */
namespace FenraNix.UI.ComponentModel
{
    public static class ColumnDescriptorHelper
    {
        /// <summary>
        /// True when two cells show the same: the same component, value, text and look.
        /// </summary>
        public static bool EqualsCells(UICell x, UICell y)
        {
            if (ReferenceEquals(x, y))
                return true;
            // The both-null case returned true above, so here exactly one side is null.
            if (x == null || y == null)
                return false;

            // object.Equals handles null on either side and defers to each value's own Equals.
            // Caption, DisplayFormat and Link are compared with == instead.
            return Equals(x.Component, y.Component) && Equals(x.Value, y.Value) && x.Caption == y.Caption &&
                   x.DisplayFormat == y.DisplayFormat && Equals(x.Font, y.Font) && Equals(x.Color, y.Color) &&
                   Equals(x.BackgroundColor, y.BackgroundColor) && Equals(x.Alignment, y.Alignment) &&
                   Equals(x.VerticalAlignment, y.VerticalAlignment) && Equals(x.Icon, y.Icon) &&
                   Equals(x.Image, y.Image) && x.Link == y.Link;
        }
    }
}
