/*
 * Previews one search result by showing an image, the first page of a PDF, the start of a text
 * file, or an icon card. Show records the latest result in _pending and restarts one
 * DispatcherTimer, so only the result still pending when the timer fires is rendered. Render
 * resets every body element and disposes the previous PDF document. It then tries the image, PDF
 * and text readers in that order. Each reader returns false on failure, so control drops through
 * to the generic icon card. The open GlanceDocument is the only disposable state carried between
 * renders, and it is also freed when the control unloads.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Foundation.Glance.Core;
using Foundation.Glance.Pdf;

namespace Foundation.Shell.Ui.Search
{
    /// <summary>
    /// Preview pane inside the search popup. Shows the first page of the selected
    /// PDF / common image / notable text file, or an icon + filename + size fallback for folders and
    /// anything unsupported. Selection changes are debounced ~150 ms so rapidly holding the down/up
    /// arrow keys doesn't churn renderings; each render releases the previous document first
    /// (PdfDocument / BitmapImage are per-preview, cheap to recreate).
    /// </summary>
    public partial class SearchPreviewPane : UserControl
    {
        /// <summary>
        /// Matched against SafeExt's lowercased output with Array.IndexOf, which compares
        /// case-sensitively, so entries must stay lowercase and keep their leading dot.
        /// </summary>
        private static readonly string[] ImageExts =
            { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp", ".ico" };

        // "Text-like" extensions for a quick read: common source/config/doc extensions. Anything not
        // here (and not an image or a PDF) falls back to the icon.
        private static readonly string[] TextExts =
        {
            ".txt", ".md", ".log", ".json", ".xml", ".yaml", ".yml", ".ini", ".cfg", ".conf", ".toml",
            ".csv", ".tsv", ".cs", ".js", ".ts", ".jsx", ".tsx", ".py", ".rb", ".go", ".rs", ".java",
            ".kt", ".swift", ".c", ".cc", ".cpp", ".h", ".hpp", ".hxx", ".m", ".mm", ".sh", ".ps1",
            ".bat", ".cmd", ".sql", ".html", ".htm", ".css", ".scss", ".less", ".xaml", ".axaml",
            ".vue", ".svelte", ".lua", ".pl", ".gradle", ".properties", ".env", ".gitignore", ".dockerfile"
        };

        /// <summary>
        /// Each Show call within 150 ms of the previous one restarts the wait, so a held arrow key
        /// renders only once the selection settles.
        /// </summary>
        private const int DebounceMs = 150;
        /// <summary>
        /// Text previews read at most 65,536 bytes; a 200 KB log shows its first 64 KB, and the
        /// header gains a note.
        /// </summary>
        private const int TextPreviewMaxBytes = 64 * 1024;

        private readonly DispatcherTimer _debounce;
        /// <summary>
        /// Overwritten on every Show and read only when the timer fires, so intermediate results in
        /// a burst are never rendered.
        /// </summary>
        private SearchResult? _pending;
        /// <summary>
        /// Non-null only while a PDF preview is open; kept so the next render or Unload can dispose
        /// it.
        /// </summary>
        private GlanceDocument? _glanceDoc;

        public SearchPreviewPane()
        {
            InitializeComponent();
            _debounce = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(DebounceMs) };
            // Stopping first makes the timer one-shot; without it Render would repeat every 150 ms
            // for the same result.
            _debounce.Tick += (_, _) => { _debounce.Stop(); Render(_pending); };
            Unloaded += (_, _) => ReleaseDocument();
        }

        /// <summary>Schedules a (debounced) render for <paramref name="result"/>; null/empty clears
        /// the pane to the fallback state.</summary>
        public void Show(SearchResult? result)
        {
            // Stop followed by Start resets the countdown, so the delay runs from the latest call
            // rather than the first.
            _pending = result;
            _debounce.Stop();
            _debounce.Start();
        }

        private void ReleaseDocument()
        {
            _glanceDoc?.Dispose();
            _glanceDoc = null;
        }

        private void Render(SearchResult? r)
        {
            // Disposing up front ensures a PDF is never left open while another result, or
            // nothing, is shown.
            ReleaseDocument();

            // All bodies are hidden and emptied here, so only the one a branch below makes visible
            // appears.
            ImageBody.Visibility = Visibility.Collapsed;
            ImageBody.Source = null;
            TextScroller.Visibility = Visibility.Collapsed;
            TextBody.Text = string.Empty;
            IconBody.Visibility = Visibility.Collapsed;

            if (r == null || string.IsNullOrEmpty(r.Path))
            {
                HeaderName.Text = string.Empty;
                HeaderMeta.Text = string.Empty;
                ShowFallback("\uE721", string.Empty, "Select a result to preview it"); // Magnifier
                return;
            }

            HeaderName.Text = r.Name ?? string.Empty;
            // Set before the readers run, because the PDF and text paths append to it with +=.
            HeaderMeta.Text = BuildMetaLine(r);

            if (r.IsDirectory)
            {
                ShowFallback("\uE8B7", r.Name, "Folder"); // Folder
                return;
            }

            string ext = SafeExt(r.Path);
            bool exists;
            // An exception from the existence check is treated as a missing file.
            try { exists = File.Exists(r.Path); } catch { exists = false; }

            if (!exists)
            {
                ShowFallback("\uE7BA", r.Name, "File not found — it may have been moved or deleted since indexing");
                return;
            }

            // A decode failure returns false rather than throwing, so a broken image still reaches
            // the icon card at the end.
            if (Array.IndexOf(ImageExts, ext) >= 0 && TryShowImage(r.Path))
                return;

            if (ext == ".pdf" && TryShowPdf(r.Path))
                return;

            if (Array.IndexOf(TextExts, ext) >= 0 && TryShowText(r.Path))
                return;

            // Known file we just can't preview (encoder failure, locked, unsupported subtype):
            // graceful fallback carrying the size + type line below the filename.
            ShowFallback("\uE7C3", r.Name, string.IsNullOrEmpty(r.Type) ? "File" : r.Type); // Page
        }

        /// <summary>
        /// Opens the PDF into a fresh GlanceDocument and keeps it in _glanceDoc for later disposal.
        /// It then renders page 0 at a DPI sized to fit the pane.
        /// </summary>
        private bool TryShowPdf(string path)
        {
            try
            {
                // password: null — encrypted PDFs fail to load and fall back to the icon preview.
                var pdf = PdfDocument.Load(path, null);
                var doc = new GlanceDocument();
                // If OpenPdf throws, doc is never stored in _glanceDoc, so the loaded PdfDocument
                // is disposed here before the exception reaches the outer catch.
                try { doc.OpenPdf(pdf, path); }
                catch { pdf.Dispose(); throw; }
                _glanceDoc = doc;

                // Zero pages yields false and the icon card; for 12 pages the header reads e.g.
                // "1.2 KB · page 1 of 12".
                int pages = doc.PdfPageCount;
                if (pages <= 0) return false;
                if (pages > 1)
                    HeaderMeta.Text += $" · page 1 of {pages}";

                // A one-entry cache is enough because only the first page is drawn.
                var cache = new PageBitmapCache(1);
                var renderer = new PageRenderer(doc, cache);
                // Before the first layout pass the actual sizes are 0, so a 360×460 viewport is
                // assumed.
                double viewportW = BodyHost.ActualWidth > 0 ? BodyHost.ActualWidth : 360;
                double viewportH = BodyHost.ActualHeight > 0 ? BodyHost.ActualHeight : 460;
                int dpi = renderer.ComputePdfRenderDpi(0, Foundation.Glance.Core.ZoomMode.FitPage, 96, viewportW, viewportH);
                var bitmap = renderer.RenderPdfPage(0, dpi);
                if (bitmap == null) return false;

                ImageBody.Source = bitmap;
                ImageBody.Visibility = Visibility.Visible;
                return true;
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger().LogWarning($"[SearchPreviewPane] PDF render failed for '{path}': {ex.GetType().Name}: {ex.Message}");
                // Frees the document stored at 557 so a half-rendered PDF does not stay open.
                ReleaseDocument();
                return false;
            }
        }

        private bool TryShowImage(string path)
        {
            try
            {
                var bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad; // releases the file handle right away
                // A relative path makes the Uri constructor throw; the catch then returns false,
                // leading to the fallback.
                bmp.UriSource = new Uri(path);
                bmp.EndInit();
                // Freezing makes the bitmap immutable, which lets WPF skip change tracking for it.
                if (bmp.CanFreeze) bmp.Freeze();
                ImageBody.Source = bmp;
                ImageBody.Visibility = Visibility.Visible;
                return true;
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger().LogWarning($"[SearchPreviewPane] image decode failed for '{path}': {ex.GetType().Name}: {ex.Message}");
                return false;
            }
        }

        private bool TryShowText(string path)
        {
            try
            {
                string text;
                // FileShare.ReadWrite lets the read succeed while another process still has the
                // file open for writing, such as a log being appended to.
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    long total = fs.Length;
                    // The cast cannot overflow, because the value is at most 65,536.
                    int toRead = (int)Math.Min(total, TextPreviewMaxBytes);
                    var buffer = new byte[toRead];
                    int read = 0;
                    // Read may return fewer bytes than requested, so the loop continues; a zero
                    // return means the file ended early, for example because it shrank.
                    while (read < toRead)
                    {
                        int n = fs.Read(buffer, read, toRead - read);
                        if (n <= 0) break;
                        read += n;
                    }
                    // Trimming keeps unread zero bytes out of the decoded text.
                    if (read < toRead) Array.Resize(ref buffer, read);

                    if (total > TextPreviewMaxBytes)
                        HeaderMeta.Text += $" · first {TextPreviewMaxBytes / 1024} KB shown";

                    // UTF-8 with replacement fallback (never throws on bad bytes). Strip a leading BOM
                    // so it doesn't show as a glyph.
                    text = new System.Text.UTF8Encoding(false, false).GetString(buffer);
                    // A 64 KB cut can split a multi-byte character at the end, and the decoder
                    // above turns that tail into a replacement character instead of failing.
                    if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
                }

                TextBody.Text = text;
                TextScroller.Visibility = Visibility.Visible;
                return true;
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger().LogWarning($"[SearchPreviewPane] text load failed for '{path}': {ex.GetType().Name}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Only fills and shows the icon card; callers rely on Render having already collapsed the
        /// other bodies.
        /// </summary>
        private void ShowFallback(string glyph, string? name, string? sub)
        {
            IconGlyph.Text = glyph;
            IconName.Text = name ?? string.Empty;
            IconSub.Text = sub ?? string.Empty;
            IconBody.Visibility = Visibility.Visible;
        }

        /// <summary>Compact "1.2 KB · 3 days ago"-style status line; nothing when unknown.</summary>
        private static string BuildMetaLine(SearchResult r)
        {
            // Size "1.2 KB" with ModifiedRelative "3 days ago" gives "1.2 KB · 3 days ago"; the
            // relative text wins over Modified, and a folder with neither gives "Folder".
            var parts = new System.Collections.Generic.List<string>();
            string size = r.IsDirectory ? "Folder" : (r.Size ?? string.Empty);
            string modified = r.ModifiedRelative ?? r.Modified ?? string.Empty;
            if (!string.IsNullOrEmpty(size)) parts.Add(size);
            if (!string.IsNullOrEmpty(modified)) parts.Add(modified);
            return string.Join(" · ", parts);
        }

        /// <summary>
        /// Lowercases, so ".PDF" becomes ".pdf"; any exception yields an empty string, which
        /// matches no list and leads to the icon card.
        /// </summary>
        private static string SafeExt(string path)
        {
            if (string.IsNullOrEmpty(path)) return string.Empty;
            try { return (System.IO.Path.GetExtension(path) ?? string.Empty).ToLowerInvariant(); }
            catch { return string.Empty; }
        }
    }
}
