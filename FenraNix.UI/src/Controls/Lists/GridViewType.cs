namespace FenraNix.UI.Controls.Lists
{
    /// <summary>
    /// The view a grid shows its rows in. Grid, MultiLineGrid and LookUp name the uses the
    /// control factory asks for, each one of the views.
    /// </summary>
    public enum GridViewType
    {
        GridView,
        BandedGridView,
        LayoutView,
        TileView,
        Grid = GridView,
        /// <summary>
        /// Rows that wrap their columns over several lines: a banded view.
        /// </summary>
        MultiLineGrid = BandedGridView,
        /// <summary>
        /// The drop-down list of a lookup editor.
        /// </summary>
        LookUp = GridView
    }
}
