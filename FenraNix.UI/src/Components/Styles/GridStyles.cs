namespace FenraNix.UI.Components.Styles
{
    public interface IGridRowStyle
    {
        UIFont Font { get; }
        UIColor ForeColor { get; }
        UIColor BackColor { get; }
    }
    public interface IGridCellStyle : IGridRowStyle
    {
        UIAlignment? Alignment { get; }
        string Hyperlink { get; }
        object Icon { get; }
        bool CustomCaption { get; }
        string Caption { get; }
    }

    public class GridRowStyle : IGridRowStyle
    {
        public UIFont Font { get; set; }
        public UIColor ForeColor { get; set; }
        public UIColor BackColor { get; set; }
    }
    /// <summary>
    /// Caption replaces the cell text only when CustomCaption is set, so a null caption can hide it.
    /// </summary>
    public class GridCellStyle : GridRowStyle, IGridCellStyle
    {
        public UIAlignment? Alignment { get; set; }
        public string Hyperlink { get; set; }
        public object Icon { get; set; }
        public bool CustomCaption { get; set; }
        public string Caption { get; set; }
    }

    /// <summary>
    /// A list source that styles its rows by index.
    /// </summary>
    public interface IGridRowStyleProvider
    {
        IGridRowStyle GetRowStyle(int rowIndex);
    }
    public interface IGridCellStyleProvider
    {
        IGridCellStyle GetCellStyle(int rowIndex, string propertyName);
    }
    /// <summary>
    /// A row object that styles itself.
    /// </summary>
    public interface IGridRowObjectStyleProvider
    {
        IGridRowStyle GetRowStyle();
    }
    public interface IGridCellObjectStyleProvider
    {
        IGridCellStyle GetCellStyle(string propertyName);
    }
    /// <summary>
    /// Gives the colour of an item's data state.
    /// </summary>
    public interface IItemStateStyleProvider
    {
        UIColor GetDataStateColor(object item);
    }
}
