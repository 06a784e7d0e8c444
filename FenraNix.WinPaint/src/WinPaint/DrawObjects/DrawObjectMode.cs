namespace FenraNix.WinPaint.DrawObjects
{
    /// <summary>
    /// Which Apply signature a draw object offers, and so which work layer draws it.
    /// </summary>
    public enum DrawObjectMode
    {
        FreeForm,
        Figure,
        SinglePoint,
        Text
    }
}
