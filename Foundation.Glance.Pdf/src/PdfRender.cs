namespace Foundation.Glance.Pdf;

/// <summary>
/// Raw pixel buffer produced by <see cref="PdfPage.Render(int)"/>.
/// </summary>
public sealed class PdfRender
{
    /// <summary>BGRA, 4 bytes per pixel, row-major, <c>stride</c>-padded.</summary>
    public byte[] Pixels { get; }

    /// <summary>Pixel width (after DPI scaling).</summary>
    public int Width { get; }

    /// <summary>Pixel height (after DPI scaling).</summary>
    public int Height { get; }

    /// <summary>Bytes per row — may exceed <c>Width * 4</c> for alignment.</summary>
    public int Stride { get; }

    /// <summary>
    /// Stores the array as given; Pixels and the caller share the same buffer.
    /// </summary>
    public PdfRender(byte[] pixels, int width, int height, int stride)
    {
        Pixels = pixels;
        Width = width;
        Height = height;
        Stride = stride;
    }
}
