/*
 * Mirrors PDFium's six-float affine matrix; sequential layout keeps native field order.
 */
using System.Runtime.InteropServices;

namespace Foundation.Glance.Pdf.Native;

/// <summary>2D transformation matrix (FS_MATRIX).</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct FS_MATRIX
{
    public float A, B, C, D, E, F;
}
