namespace FenraNix.WinPaint
{
    /// <summary>
    /// What the left mouse button does on the canvas; None shows no canvas at all.
    /// </summary>
    public enum PaintMode
    {
        None,
        Preview,
        Select,
        ColorPicker,
        Draw
    }
}
