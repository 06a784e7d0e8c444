using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Foundation.Glance.Core;

/// <summary>Renders pages of a <see cref="GlanceDocument"/> to frozen WPF bitmaps through a cache.</summary>
public sealed class PageRenderer
{
    private const int MinDpi = 24;
    private const int MaxDpi = 600;

    private readonly GlanceDocument _document;
    private readonly PageBitmapCache _cache;

    public PageRenderer(GlanceDocument document, PageBitmapCache cache)
    {
        _document = document;
        _cache = cache;
    }

    /// <summary>
    /// The DPI at which page <paramref name="pageIndex"/> fills the viewport for the zoom mode:
    /// FitPage fits both sides, FitWidth the width, Actual renders at the screen DPI.
    /// </summary>
    public int ComputePdfRenderDpi(int pageIndex, ZoomMode mode, double screenDpi, double viewportWidth, double viewportHeight)
    {
        var pdf = _document.Pdf;
        if (pdf == null || pageIndex < 0 || pageIndex >= pdf.PageCount)
            return (int)screenDpi;

        var (widthPt, heightPt) = pdf.GetPageSize(pageIndex);
        if (widthPt <= 0 || heightPt <= 0)
            return (int)screenDpi;

        // Viewport sizes are in device-independent pixels (1/96 inch); a page point is 1/72 inch.
        double fitWidthDpi = viewportWidth / 96.0 * screenDpi * 72.0 / widthPt;
        double fitHeightDpi = viewportHeight / 96.0 * screenDpi * 72.0 / heightPt;
        double dpi = mode switch
        {
            ZoomMode.FitPage => Math.Min(fitWidthDpi, fitHeightDpi),
            ZoomMode.FitWidth => fitWidthDpi,
            _ => screenDpi,
        };
        return (int)Math.Clamp(Math.Round(dpi), MinDpi, MaxDpi);
    }

    /// <summary>Renders one page at <paramref name="dpi"/>; null when the document has no such page.</summary>
    public BitmapSource? RenderPdfPage(int pageIndex, int dpi)
    {
        var pdf = _document.Pdf;
        if (pdf == null || pageIndex < 0 || pageIndex >= pdf.PageCount)
            return null;

        if (_cache.TryGet(pageIndex, dpi, out var cached) && cached != null)
            return cached;

        using var page = pdf.OpenPage(pageIndex);
        var render = page.Render(dpi);
        var bitmap = BitmapSource.Create(render.Width, render.Height, 96, 96,
            PixelFormats.Bgra32, null, render.Pixels, render.Stride);
        bitmap.Freeze();
        _cache.Add(pageIndex, dpi, bitmap);
        return bitmap;
    }
}
