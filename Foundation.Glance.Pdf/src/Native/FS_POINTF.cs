/*
 * X then Y floats, passed as arrays to FPDFAnnot_AddInkStroke for ink strokes.
 */
using System.Runtime.InteropServices;

namespace Foundation.Glance.Pdf.Native;

/// <summary>2D float point (FS_POINTF).</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct FS_POINTF
{
    public float X;
    public float Y;
}
