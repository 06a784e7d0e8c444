/*
 * Runs text recognition on one image file or on every page of a PDF, and shows the result in the
 * dialog. Loading the window starts RecognizeAsync. It checks OcrService availability, then picks
 * the PDF or image branch by file extension. Each branch returns the recognised text, or returns
 * null after it has already reported an error through ShowError. Returned text is stored in
 * _recognisedText, which the Copy all and Save as .txt handlers read, and only then are those two
 * buttons enabled. One CancellationTokenSource is shared by the run and the Closed handler, so
 * closing the window stops the PDF page loop and suppresses late UI updates.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Foundation.Glance.Core;
using Foundation.Glance.Pdf;

namespace Foundation.Shell.Ui
{
    /// <summary>
    /// "OCR this image" dialog. Given an image file path or a PDF, decodes the
    /// image (or each PDF page) into pixels, calls <see cref="OcrService"/>,
    /// and shows the result.
    ///
    /// Three buttons: Copy all (clipboard), Save as .txt (defaults to the same
    /// folder as the image, the user picks the target), Close.
    /// </summary>
    public partial class ImageOcrDialog : Window
    {
        private readonly string _imagePath;
        /// <summary>
        /// Replaced by each RecognizeAsync run; the Closed handler cancels and disposes it.
        /// </summary>
        private CancellationTokenSource? _cts;
        /// <summary>
        /// Set only after a successful, non-blank recognition; the button handlers treat empty as
        /// nothing to copy or save.
        /// </summary>
        private string _recognisedText = string.Empty;

        // Resolution each PDF page is rendered at before OCR.
        private const int PdfOcrDpi = 300;

        public ImageOcrDialog(string imagePath)
        {
            InitializeComponent();

            // A null path becomes empty, so IsPdf and the header never see null; an empty path
            // later fails in LoadBgra and shows as a decode error.
            _imagePath = imagePath ?? string.Empty;
            HeaderPath.Text = string.IsNullOrEmpty(_imagePath) ? "(unknown path)" : _imagePath;
            Title = IsPdf(_imagePath) ? "OCR PDF" : "OCR image";
            HeaderSummary.Text = "Recognizing…";
            ResultBox.Text = string.Empty;

            // Recognition starts once the window is loaded, so the dialog appears with
            // "Recognizing…" while the work runs.
            Loaded += async (_, _) => await RecognizeAsync();
            Closed += (_, _) =>
            {
                // Cancel can throw (ObjectDisposedException on a disposed source, or aggregated
                // callback exceptions), so it is swallowed before disposal.
                try { _cts?.Cancel(); } catch { }
                _cts?.Dispose();
            };
        }

        private static bool IsPdf(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            try
            {
                // Case is ignored, so "scan.PDF" takes the PDF branch; the catch covers paths that
                // Path.GetExtension rejects.
                return string.Equals(Path.GetExtension(path), ".pdf", StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        private async Task RecognizeAsync()
        {
            // Any earlier run is cancelled first, so only the latest call's token can let results
            // reach the UI.
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = new CancellationTokenSource();
            var token = _cts.Token;

            // Availability is checked before any file is read, so the file is never decoded when
            // OCR can't run.
            if (!OcrService.IsAvailable())
            {
                ShowError("OCR isn't available on this PC. Install a language pack from Settings → Time & language → Language & region and try again.");
                return;
            }

            string? text;
            if (IsPdf(_imagePath))
            {
                // Multi-page PDF OCR. Render each page, OCR it, join with
                // "--- Page N ---" markers. Per-page failures are logged and
                // noted so one bad page doesn't blank out the whole document.
                text = await RecognizePdfAsync(token);
            }
            else
            {
                text = await RecognizeImageAsync(token);
            }

            // If the window closed during the awaited work, stop here rather than writing into a
            // closed dialog.
            if (token.IsCancellationRequested) return;

            // Null means the branch already called ShowError or was cancelled, so the summary it
            // set is left as is.
            if (text == null) return;

            // Blank output is reported without storing it in _recognisedText. The PDF branch never
            // lands here, because every page adds a "--- Page N ---" header.
            if (string.IsNullOrWhiteSpace(text))
            {
                ResultBox.Text = string.Empty;
                HeaderSummary.Text = "No text recognised.";
                return;
            }

            _recognisedText = text;
            ResultBox.Text = text;

            // Header lines are counted too, so each PDF page adds four words ("---", "Page", its
            // number, "---") to the total.
            var wordCount = CountWords(text);
            // N0 adds the current culture's group separators, e.g. 1234 shows as "1,234 words
            // recognised." in en-US.
            HeaderSummary.Text = wordCount == 1
                ? "1 word recognised."
                : $"{wordCount:N0} words recognised.";

            CopyAllButton.IsEnabled = true;
            SaveAsTxtButton.IsEnabled = true;
        }

        /// <summary>
        /// Single-image OCR path.
        /// </summary>
        private async Task<string?> RecognizeImageAsync(CancellationToken token)
        {
            byte[] pixels;
            int width, height;
            try
            {
                // Decoding runs on the thread pool so the UI stays responsive. The token only
                // prevents the task from starting if it is already cancelled; it does not
                // interrupt LoadBgra.
                var (decoded, w, h) = await Task.Run(() => LoadBgra(_imagePath), token);
                pixels = decoded;
                width = w;
                height = h;
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            catch (Exception ex)
            {
                // LoadBgra handles the decode; a failure here almost always
                // means the image file was corrupt or the format isn't
                // recognised. Surface the error in the dialog instead of
                // silently failing.
                Logger.GetCommonLogger().LogWarning($"[ImageOcrDialog] image decode failed for '{_imagePath}': {ex.GetType().Name}: {ex.Message}");
                // Errors are only shown while the run is live, since a cancelled run means the
                // window is closing or a newer run owns the UI.
                if (!token.IsCancellationRequested)
                {
                    ShowError("Could not decode this image: " + ex.Message);
                }
                return null;
            }

            try
            {
                // The BGRA buffer and its size are handed over unchanged; no token is passed, so
                // cancellation is only observed after this returns.
                return await OcrService.RecognizeTextAsync(pixels, width, height);
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger().LogWarning($"[ImageOcrDialog] OCR failed for '{_imagePath}': {ex.GetType().Name}: {ex.Message}");
                if (!token.IsCancellationRequested)
                {
                    ShowError("OCR failed: " + ex.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Multi-page PDF OCR path. Renders each page at 300 DPI via
        /// <see cref="PdfPage.Render"/> on a background task, runs the OCR
        /// pipeline, and concatenates per-page text with "--- Page N ---"
        /// separators. Heading status updates as each page runs.
        /// </summary>
        private async Task<string?> RecognizePdfAsync(CancellationToken token)
        {
            PdfDocument pdf;
            try
            {
                // Opening happens on the thread pool; any failure other than cancellation is
                // logged and shown, and the run ends with null.
                pdf = await Task.Run(() => PdfDocument.Load(_imagePath, null), token);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger().LogWarning($"[ImageOcrDialog] PDF load failed for '{_imagePath}': {ex.GetType().Name}: {ex.Message}");
                if (!token.IsCancellationRequested)
                {
                    ShowError("Could not open this PDF: " + ex.Message);
                }
                return null;
            }

            try
            {
                int pageCount = pdf.PageCount;
                // A zero or negative count ends with an error instead of an empty string, which
                // would otherwise read as "No text recognised."
                if (pageCount <= 0)
                {
                    ShowError("This PDF has no pages.");
                    return null;
                }

                var builder = new StringBuilder();
                for (int i = 0; i < pageCount; i++)
                {
                    // Cancellation is checked once per page, so closing the dialog stops the loop
                    // at the next page boundary.
                    if (token.IsCancellationRequested) return null;

                    // This is written on the UI thread because the awaits below resume on the
                    // dialog's synchronization context.
                    HeaderSummary.Text = $"OCRing page {i + 1} of {pageCount}…";

                    byte[] gray;
                    int gw, gh;
                    try
                    {
                        // The for variable is shared across iterations, so the lambda gets its own
                        // fixed copy of the index.
                        int pageIndex = i;
                        var rendered = await Task.Run(() =>
                        {
                            // Each page is opened, rendered at PdfOcrDpi and disposed inside the
                            // task; only the pixel buffer and its size leave it.
                            using var page = pdf.OpenPage(pageIndex);
                            var dim = page.Render(PdfOcrDpi);
                            return (dim.Pixels, dim.Width, dim.Height);
                        }, token);
                        gray = rendered.Pixels;
                        gw = rendered.Width;
                        gh = rendered.Height;
                    }
                    catch (OperationCanceledException)
                    {
                        return null;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetCommonLogger().LogWarning($"[ImageOcrDialog] render failed for page {i + 1} of '{_imagePath}': {ex.GetType().Name}: {ex.Message}");
                        // The failure note sits under the same header a normal page gets, so page
                        // numbers in the output stay in step with the document.
                        if (builder.Length > 0) builder.Append("\n\n");
                        builder.AppendLine($"--- Page {i + 1} ---");
                        builder.AppendLine($"(render failed: {ex.Message})");
                        continue;
                    }

                    string? pageText;
                    try
                    {
                        pageText = await OcrService.RecognizeTextAsync(gray, gw, gh);
                    }
                    catch (Exception ex)
                    {
                        Logger.GetCommonLogger().LogWarning($"[ImageOcrDialog] OCR failed on page {i + 1} of '{_imagePath}': {ex.GetType().Name}: {ex.Message}");
                        if (builder.Length > 0) builder.Append("\n\n");
                        builder.AppendLine($"--- Page {i + 1} ---");
                        builder.AppendLine($"(OCR failed: {ex.Message})");
                        continue;
                    }

                    // A blank-line separator goes before every header except the first, so two
                    // pages read "--- Page 1 ---", text, blank line, "--- Page 2 ---", text. The
                    // separator is "\n\n", while AppendLine uses Environment.NewLine.
                    if (builder.Length > 0) builder.Append("\n\n");
                    builder.AppendLine($"--- Page {i + 1} ---");
                    // A blank page keeps only its header, so the numbering still shows which pages
                    // yielded nothing.
                    if (!string.IsNullOrWhiteSpace(pageText))
                    {
                        builder.Append(pageText);
                    }
                }

                return builder.ToString();
            }
            finally
            {
                // Runs on every exit, including cancellation, the no-pages case and exceptions, so
                // the document is released each time.
                pdf.Dispose();
            }
        }

        /// <summary>
        /// Decode any WIC-supported format into a tightly-packed BGRA 8-bit
        /// buffer, the layout the OCR service expects.
        /// </summary>
        private static (byte[] pixels, int width, int height) LoadBgra(string path)
        {
            var source = new BitmapImage();
            source.BeginInit();
            // OnLoad reads the whole file during EndInit, so the file isn't held open afterwards
            // and decode errors surface here.
            source.CacheOption = BitmapCacheOption.OnLoad;
            // Uri needs an absolute path; a relative or empty path throws UriFormatException,
            // which RecognizeImageAsync reports as a decode failure.
            source.UriSource = new Uri(path);
            source.EndInit();
            // Freezing lets the bitmaps be used from threads other than the creating one; this
            // method runs inside Task.Run.
            if (source.CanFreeze) source.Freeze();

            // Convert to Bgra32 explicitly. WIC will pick up the source format
            // from the file (JPEG / PNG / TIFF / BMP) and run the codec-to-pixel
            // conversion for us.
            var converted = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            if (converted.CanFreeze) converted.Freeze();

            int w = converted.PixelWidth;
            int h = converted.PixelHeight;
            // Four bytes per pixel with no row padding: a 1000 x 500 image gives stride 4000 and a
            // 2,000,000-byte buffer. The checked arithmetic turns overflow on huge images into an
            // OverflowException that the caller reports.
            int stride = checked(w * 4);
            var pixels = new byte[checked(h * stride)];
            converted.CopyPixels(pixels, stride, 0);
            return (pixels, w, h);
        }

        private void ShowError(string message)
        {
            // The result box is reused for the message; _recognisedText is left untouched.
            HeaderSummary.Text = "OCR not run.";
            ResultBox.Text = message;
            CopyAllButton.IsEnabled = false;
            SaveAsTxtButton.IsEnabled = false;
        }

        private static int CountWords(string text)
        {
            // A word starts at each non-whitespace character that follows whitespace or the start,
            // so "two  words\n" counts 2.
            if (string.IsNullOrWhiteSpace(text)) return 0;
            int count = 0;
            bool inWord = false;
            foreach (var c in text)
            {
                if (char.IsWhiteSpace(c))
                {
                    inWord = false;
                }
                else if (!inWord)
                {
                    count++;
                    inWord = true;
                }
            }
            return count;
        }

        // ---- buttons ---------------------------------------------------------

        private void OnCopyAllClick(object sender, RoutedEventArgs e)
        {
            // Nothing to copy until a run has stored text.
            if (string.IsNullOrEmpty(_recognisedText)) return;
            try
            {
                // Setting the clipboard can throw when another process holds it open; failures are
                // only logged.
                Clipboard.SetText(_recognisedText);
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger().LogWarning("[ImageOcrDialog] clipboard copy failed: " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        private void OnSaveAsTxtClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_recognisedText)) return;

            // Default save target: same folder as the image, same basename with .txt.
            var defaultName = "ocr.txt";
            string? initialDir = null;
            try
            {
                if (!string.IsNullOrEmpty(_imagePath))
                {
                    // "C:\scans\page.png" gives "page.txt" in "C:\scans"; a PDF path is handled
                    // the same way.
                    defaultName = Path.GetFileNameWithoutExtension(_imagePath) + ".txt";
                    initialDir = Path.GetDirectoryName(_imagePath);
                }
            }
            catch
            {
                // Path isn't on disk or has illegal chars — let the user pick.
            }

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Save OCR text",
                Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*",
                FileName = defaultName,
                AddExtension = true,
                DefaultExt = ".txt",
                OverwritePrompt = true,
            };
            // The folder is used only if it still exists; otherwise the dialog chooses its own
            // start folder.
            if (!string.IsNullOrEmpty(initialDir) && Directory.Exists(initialDir))
            {
                dlg.InitialDirectory = initialDir;
            }

            // ShowDialog returns false or null on cancel; only an explicit true proceeds.
            if (dlg.ShowDialog(this) != true) return;

            try
            {
                // Writes UTF-8 without a byte order mark, replacing an existing file only after
                // the overwrite prompt was confirmed.
                File.WriteAllText(dlg.FileName, _recognisedText);
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger().LogWarning("[ImageOcrDialog] save '.txt' failed: " + ex.GetType().Name + ": " + ex.Message);
                MessageBox.Show(this, "Could not save the OCR text:\n\n" + ex.Message, "Save failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e) => Close();

        private void OnWindowPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marked handled before closing, so the bubbling key event doesn't reach other
            // handlers.
            if (e.Key == System.Windows.Input.Key.Escape) { e.Handled = true; Close(); }
        }
    }

}
