/*
 * Width then Height in points, filled by reference from FPDF_GetPageSizeByIndexF.
 */
using System.Runtime.InteropServices;

namespace Foundation.Glance.Pdf.Native;

/// <summary>2D float size (FS_SIZEF).</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct FS_SIZEF
{
    public float Width;
    public float Height;
}
