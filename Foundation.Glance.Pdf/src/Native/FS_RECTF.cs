using System.Runtime.InteropServices;

namespace Foundation.Glance.Pdf.Native;

/// <summary>2D float rectangle (FS_RECTF): Left, Top, Right, Bottom.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct FS_RECTF
{
    /// <summary>
    /// Field order is Left, Top, Right, Bottom, unlike the left, bottom, right, top order of
    /// FPDFPage_GetMediaBox.
    /// </summary>
    public float Left;
    public float Top;
    public float Right;
    public float Bottom;
}
