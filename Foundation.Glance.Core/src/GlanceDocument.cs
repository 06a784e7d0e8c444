using Foundation.Glance.Pdf;

namespace Foundation.Glance.Core;

/// <summary>
/// A document opened for viewing. Takes ownership of the PDFium document handed to
/// <see cref="OpenPdf"/> and disposes it with itself.
/// </summary>
public sealed class GlanceDocument : IDisposable
{
    public PdfDocument? Pdf { get; private set; }

    public string? Path { get; private set; }

    public int PdfPageCount => Pdf?.PageCount ?? 0;

    public void OpenPdf(PdfDocument pdf, string path)
    {
        ArgumentNullException.ThrowIfNull(pdf);
        Pdf?.Dispose();
        Pdf = pdf;
        Path = path;
    }

    public void Dispose()
    {
        Pdf?.Dispose();
        Pdf = null;
    }
}
