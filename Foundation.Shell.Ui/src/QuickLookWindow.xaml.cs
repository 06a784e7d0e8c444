using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Foundation.Shell.Ui.Converters;
using Foundation.Glance.Core;
using Foundation.Glance.Pdf;

namespace Foundation.Shell.Ui;

/// <summary>
/// macOS Quick Look clone. Borderless modal that centers a preview of
/// whatever DirEntryRow the user double-clicked — image, PDF, text, or a
/// generic file-type icon. Dismissable with Esc, Space, click-outside, or
/// when the window loses activation.
/// </summary>
public partial class QuickLookWindow : Window
{
    private readonly DirEntryRow _row;
    private Foundation.Glance.Core.GlanceDocument? _glanceDoc;
    // Guard against re-entrant Close() — Esc, mouse-down, and Deactivated
    // can all fire within the same dispatch tick, and the second Close()
    // can hit a half-disposed window. First Close() wins; subsequent
    // triggers no-op.
    private bool _isClosing;

    public QuickLookWindow(DirEntryRow row)
    {
        InitializeComponent();
        _row = row;

        // Dispose the GlanceDocument when the window closes so native PDF
        // resources (PdfDocument, cache) are freed. Hooked here rather than
        // in LoadPreview to ensure it fires regardless of how the window is
        // dismissed (Esc, Deactivated, programmatic SafeClose).
        Closed += (_, _) =>
        {
            _glanceDoc?.Dispose();
            _glanceDoc = null;
        };
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // Kick the preview load AFTER the window is shown so WPF has
        // laid out a reasonable size envelope to constrain MaxHeight.
        Dispatcher.BeginInvoke(new Action(LoadPreview),
            System.Windows.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Runs at background priority after the window is shown. Types are tried in order image, PDF,
    /// text; each is taken only if the file exists and the renderer succeeds, otherwise the next
    /// check runs and finally the icon.
    /// </summary>
    private void LoadPreview()
    {
        if (_row == null)
        {
            // A null row has nothing to preview, so the window closes at once.
            Close();
            return;
        }

        HeaderName.Text = _row.Name ?? string.Empty;
        HeaderMeta.Text = BuildMetaLine(_row);

        string ext = SafeExt(_row.Path);
        if (Array.IndexOf(ImageExts, ext) >= 0 && File.Exists(_row.Path))
        {
            if (TryShowImage(_row.Path)) return;
        }

        if (Array.IndexOf(PdfExts, ext) >= 0 && File.Exists(_row.Path))
        {
            if (TryShowPdf(_row.Path)) return;
        }

        if (Array.IndexOf(TextExts, ext) >= 0 && File.Exists(_row.Path))
        {
            if (TryShowText(_row.Path)) return;
        }

        ShowIconFallback(_row);
    }

    /// <summary>Render page 1 of a PDF via Foundation.Glance.Pdf. First
    /// page only. Fits the body area by passing an explicit DPI hint
    /// derived from the body host's size so the page comes out crisp.</summary>
    private bool TryShowPdf(string path)
    {
        try
        {
            var doc = Foundation.Glance.Pdf.PdfDocument.Load(path);
            var glanceDoc = new Foundation.Glance.Core.GlanceDocument();
            try
            {
                glanceDoc.OpenPdf(doc, path);
            }
            catch
            {
                doc.Dispose();
                throw;
            }
            // Stored before the page-count check, so the Closed handler disposes the document even
            // when this method then returns false.
            _glanceDoc = glanceDoc;

            int pageCount = glanceDoc.PdfPageCount;
            // A PDF with no pages falls through to the later previews.
            if (pageCount <= 0) return false;

            if (pageCount > 1)
                HeaderMeta.Text += $" · page 1 of {pageCount}";

            var cache    = new PageBitmapCache(1);
            var renderer = new PageRenderer(glanceDoc, cache);

            // If layout has not yet sized the body host, a fallback envelope of 800 × 500 is used
            // for the fit-page DPI calculation.
            double w = BodyHost.ActualWidth  > 0 ? BodyHost.ActualWidth  : 800;
            double h = BodyHost.ActualHeight > 0 ? BodyHost.ActualHeight : 500;
            int dpi = renderer.ComputePdfRenderDpi(0, Foundation.Glance.Core.ZoomMode.FitPage,
                                                   96, w, h);

            var bmp = renderer.RenderPdfPage(0, dpi);
            if (bmp == null) return false;

            ImageBody.Source     = bmp;
            ImageBody.Visibility = Visibility.Visible;
            return true;
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning(
                $"[QuickLookWindow] PDF render failed for '{path}': {ex.GetType().Name}: {ex.Message}");
            return false;
        }
    }

    private bool TryShowImage(string path)
    {
        try
        {
            var bmp    = new System.Windows.Media.Imaging.BitmapImage();
            bmp.BeginInit();
            // OnLoad releases the file handle once the bitmap is in memory
            // (otherwise the image stays file-locked until GC).
            bmp.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bmp.UriSource   = new Uri(path);
            bmp.EndInit();
            if (bmp.CanFreeze) bmp.Freeze();

            ImageBody.Source     = bmp;
            ImageBody.Visibility = Visibility.Visible;
            return true;
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning(
                $"[QuickLookWindow] image decode failed for '{path}': {ex.GetType().Name}: {ex.Message}");
            return false;
        }
    }

    private const int TextPreviewMaxBytes = 65536;

    private bool TryShowText(string path)
    {
        try
        {
            byte[] bytes;
            using (var fs = new FileStream(
                path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                long fullLen = fs.Length;
                // At most 64 KB is read, so the cast to int cannot overflow even for very large
                // files.
                int toRead = (int)Math.Min(fullLen, TextPreviewMaxBytes);
                bytes = new byte[toRead];
                int off = 0;
                while (off < toRead)
                {
                    // Read may return fewer bytes than requested; the loop keeps reading until the
                    // buffer is full or the stream ends early.
                    int n = fs.Read(bytes, off, toRead - off);
                    if (n <= 0) break;
                    off += n;
                }
                // Trims the buffer when the file shrank while being read, so no trailing zero
                // bytes get decoded.
                if (off < toRead) Array.Resize(ref bytes, off);

                // The note compares the original length, not the bytes actually read, so it
                // appears whenever the file exceeds the cap.
                if (fullLen > TextPreviewMaxBytes)
                    HeaderMeta.Text += $" · first {TextPreviewMaxBytes / 1024} KB shown";
            }

            // The decoder substitutes U+FFFD for malformed sequences instead
            // of throwing, so a binary file with sporadic UTF-8-ish bytes
            // renders with replacement glyphs rather than failing the preview.
            var text = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false,
                                         throwOnInvalidBytes: false)
                              .GetString(bytes);
            // Strip a UTF-8 BOM if present — otherwise it renders as a
            // stray zero-width character at the head of the preview.
            if (text.Length > 0 && text[0] == '\uFEFF') text = text[1..];

            TextBody.Text           = text;
            TextScroller.Visibility = Visibility.Visible;
            return true;
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning(
                $"[QuickLookWindow] text load failed for '{path}': {ex.GetType().Name}: {ex.Message}");
            return false;
        }
    }

    private void ShowIconFallback(DirEntryRow row)
    {
        // Reuse the shell-icon converter the dir table already uses.
        try
        {
            var converter = new FinderThumbnailConverter();
            if (converter.Convert(row, typeof(System.Windows.Media.ImageSource), null, CultureInfo.InvariantCulture)
                    is System.Windows.Media.ImageSource src)
            {
                IconImage.Source = src;
            }
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning(
                $"[QuickLookWindow] icon resolve failed for '{row?.Path}': {ex.GetType().Name}: {ex.Message}");
        }

        // Name, type label and visibility are set even when icon lookup failed, so the fallback
        // always shows something.
        IconName.Text       = row.Name ?? string.Empty;
        IconSub.Text        = string.IsNullOrEmpty(row.Type) ? "File" : row.Type;
        IconBody.Visibility = Visibility.Visible;
    }

    private static string BuildMetaLine(DirEntryRow row)
    {
        string size = row.IsDirectory ? "Folder" : (row.Size ?? string.Empty);
        // The relative time wins over the absolute timestamp; each part is omitted when empty, and
        // the separator appears only when both are present.
        string mod  = row.ModifiedRelative ?? row.Modified ?? string.Empty;
        if (string.IsNullOrEmpty(size)) return mod;
        if (string.IsNullOrEmpty(mod))  return size;
        return size + " · " + mod;
    }

    private static string SafeExt(string path)
    {
        if (string.IsNullOrEmpty(path)) return string.Empty;
        try
        {
            // Lower-cased so the extension lists match ".PNG" and ".png" alike; a path
            // GetExtension rejects gives no extension and leads to the icon preview.
            return (Path.GetExtension(path) ?? string.Empty).ToLowerInvariant();
        }
        catch { return string.Empty; }
    }

    // Unified dismiss: Space + Esc both close the preview so the user
    // can toggle the preview with Space as habit without worrying about
    // which key they reached for.
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Space || e.Key == Key.Escape)
        {
            e.Handled = true;
            SafeClose();
        }
    }

    private void OnOuterMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Only a click ON the dimmed backdrop dismisses; clicks on
        // the chrome bubble up from OuterRoot and are ignored.
        if (ReferenceEquals(e.OriginalSource, OuterRoot))
        {
            e.Handled = true;
            SafeClose();
        }
    }

    private void OnDeactivated(object sender, EventArgs e) => SafeClose();

    /// <summary>Close guard: only the first trigger that arrives in this
    /// instance triggers Close(); subsequent triggers (e.g. Esc handling
    /// AND OnDeactivated firing in the same dispatch tick as the same Esc
    /// keypress) become no-ops.</summary>
    private void SafeClose()
    {
        if (_isClosing) return;
        _isClosing = true;
        Close();
    }

    // Static so allocation is paid once per process.
    private static readonly string[] ImageExts =
    {
        ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp", ".ico"
    };

    private static readonly string[] PdfExts = { ".pdf" };

    // Hand-curated text-extension set. Anything not on this list and
    // not an image or PDF falls through to the icon preview.
    private static readonly string[] TextExts =
    {
        ".txt", ".md", ".log", ".json", ".xml", ".yaml", ".yml", ".ini",
        ".cfg", ".conf", ".toml", ".csv", ".tsv", ".cs", ".js", ".ts",
        ".jsx", ".tsx", ".py", ".rb", ".go", ".rs", ".java", ".kt",
        ".swift", ".c", ".cc", ".cpp", ".h", ".hpp", ".hxx", ".m",
        ".mm", ".sh", ".ps1", ".bat", ".cmd", ".sql", ".html", ".htm",
        ".css", ".scss", ".less", ".xaml", ".axaml", ".vue", ".svelte",
        ".lua", ".pl", ".gradle", ".properties", ".env", ".gitignore",
        ".dockerfile"
    };
}
