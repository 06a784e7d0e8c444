using System.Runtime.InteropServices;

namespace Foundation.Glance.Pdf.Native;

/// <summary>Four-corner quadrilateral used for annotation attachment points (FS_QUADPOINTSF).</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct FS_QUADPOINTSF
{
    /// <summary>
    /// The four corners are stored as interleaved X,Y pairs in native field order, so reordering
    /// them would swap corners.
    /// </summary>
    public float X1, Y1;
    public float X2, Y2;
    public float X3, Y3;
    public float X4, Y4;
}
