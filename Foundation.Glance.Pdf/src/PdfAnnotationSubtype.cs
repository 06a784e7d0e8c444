namespace Foundation.Glance.Pdf;

/// <summary>
/// Known PDF annotation subtypes.
/// </summary>
public enum PdfAnnotationSubtype : int
{
    /// <summary>
    /// Values match the native annotation subtype numbers, so a native subtype can be cast straight
    /// to this enum.
    /// </summary>
    Unknown = 0,
    Text = 1,           // Sticky note
    Link = 2,
    FreeText = 3,       // Typewriter / text box
    Line = 4,
    Square = 5,
    Circle = 6,
    Highlight = 9,
    Underline = 10,
    Squiggly = 11,
    Strikeout = 12,
    Stamp = 13,
    Ink = 15,           // Freehand
    Widget = 20,        // Form field widget
}
