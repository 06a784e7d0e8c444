using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui
{
    /// <summary>
    /// Code-behind for <c>FileHashDialog.xaml</c>. Kicks off
    /// <see cref="FileHashService.Compute"/> on a background task
    /// at Loaded, then populates the four hash textboxes once the
    /// computation finishes. Closing the window aborts any in-flight
    /// computation by cancelling the CTS — relevant when the user
    /// closes the dialog on a 30 GB ISO mid-flight; otherwise the
    /// underlying FileStream stays open and the file remains locked
    /// until the task naturally completes.
    ///
    /// Per-row Copy buttons write a single hash to the clipboard;
    /// CopyAll builds a multi-algorithm summary, one line per hash.
    /// </summary>
    public partial class FileHashDialog : Window
    {
        private readonly string _targetPath;
        private System.Threading.CancellationTokenSource? _cts;

        public FileHashDialog(string path)
        {
            InitializeComponent();

            // A null path becomes empty, so Compute returns its "Invalid path." result instead of
            // throwing.
            _targetPath = path ?? string.Empty;
            HeaderPath.Text = string.IsNullOrEmpty(_targetPath) ? "(unknown path)" : _targetPath;
            HeaderSummary.Text = "Computing…";

            // Kick the hash work off on a background thread once the
            // window is fully realised. Doing it in Loaded (rather
            // than the constructor) means the user sees the dialog
            // chrome instantly, then a placeholder until the
            // numbers land.
            Loaded += async (_, _) => await ComputeAsync();

            // If the user closes the window early, abort the hash —
            // there's no point reading the rest of a giant file when
            // nobody's looking at the result anymore.
            Closed += (_, _) =>
            {
                // The token is cancelled before it is disposed. Reversing the order would make
                // Cancel throw ObjectDisposedException. The catch also absorbs a second Closed
                // call.
                try { _cts?.Cancel(); } catch { /* already disposed */ }
                _cts?.Dispose();
            };
        }

        /// <summary>
        /// Drive the hash computation off the UI thread, then
        /// marshal the result back. CancellationToken links the
        /// dialog's Closed event to the underlying hasher's check
        /// loop so we abort within ~milliseconds of the close.
        /// </summary>
        private async Task ComputeAsync()
        {
            // If ComputeAsync runs again, the previous token is cancelled first, so the earlier
            // run returns at its own token check and never writes to the boxes.
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = new System.Threading.CancellationTokenSource();
            var ct = _cts.Token;

            FileHashResult result;
            try
            {
                string capturedPath = _targetPath;
                // Passing ct to Task.Run only prevents the work from starting. Once Compute is
                // running, cancellation is observed inside its read loop.
                result = await Task.Run(() => FileHashService.Compute(capturedPath, ct), ct);
            }
            catch (Exception ex)
            {
                // A cancelled Task.Run lands here as a TaskCanceledException. The token check
                // below then returns before that message is shown.
                result = new FileHashResult { Path = _targetPath, ErrorMessage = ex.Message };
            }

            // Window may have been closed while we were hashing — bail
            // before touching UI elements that may have been disposed.
            if (ct.IsCancellationRequested) return;

            // Any non-empty ErrorMessage counts as a failure, including "Cancelled." from the
            // service.
            if (!string.IsNullOrEmpty(result.ErrorMessage))
            {
                HashesGrid.Visibility = Visibility.Collapsed;
                ErrorState.Text = result.ErrorMessage;
                ErrorState.Visibility = Visibility.Visible;
                HeaderSummary.Text = "Hash failed.";
                CopyAllButton.IsEnabled = false;
                return;
            }

            Md5Box.Text = result.Md5 ?? string.Empty;
            Sha1Box.Text = result.Sha1 ?? string.Empty;
            Sha256Box.Text = result.Sha256 ?? string.Empty;
            Sha512Box.Text = result.Sha512 ?? string.Empty;
            // Example: 5,368,709,120 bytes divides by 1024 three times and displays as "5 GB".
            HeaderSummary.Text = FormatBytes(result.SizeBytes) + " · MD5 / SHA-1 / SHA-256 / SHA-512";
            CopyAllButton.IsEnabled = true;
        }

        // ------------------------------------------------------------
        //  Per-row Copy handlers
        // ------------------------------------------------------------

        private void OnCopyMd5(object sender, RoutedEventArgs e) => CopyToClipboard(Md5Box.Text);
        private void OnCopySha1(object sender, RoutedEventArgs e) => CopyToClipboard(Sha1Box.Text);
        private void OnCopySha256(object sender, RoutedEventArgs e) => CopyToClipboard(Sha256Box.Text);
        private void OnCopySha512(object sender, RoutedEventArgs e) => CopyToClipboard(Sha512Box.Text);

        private void OnCopyAllClick(object sender, RoutedEventArgs e)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"MD5     {Md5Box.Text}");
            sb.AppendLine($"SHA1    {Sha1Box.Text}");
            sb.AppendLine($"SHA256  {Sha256Box.Text}");
            sb.AppendLine($"SHA512  {Sha512Box.Text}");
            // TrimEnd removes the final newline so a paste doesn't add an empty line.
            CopyToClipboard(sb.ToString().TrimEnd());
        }

        private void CopyToClipboard(string text)
        {
            // Empty boxes, such as after a failure or before hashing ends, copy nothing and leave
            // the clipboard unchanged.
            if (string.IsNullOrEmpty(text)) return;
            // Clipboard.SetText can throw when another process has the clipboard open. The copy is
            // dropped in that case.
            try { Clipboard.SetText(text); }
            catch { /* clipboard busy — silent */ }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e) => Close();

        private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter dismisses, but only when focus is on the dialog
            // chrome (labels / buttons / scroll viewer) — NOT when
            // the user is interacting with one of the hash TextBoxes.
            // A user who triple-clicks an MD5 string to select it
            // doesn't want the dialog closed out from under them
            // mid-interaction.
            if (e.Key == Key.Enter && !(Keyboard.FocusedElement is System.Windows.Controls.TextBox))
            {
                e.Handled = true;
                Close();
            }
        }

        private static string FormatBytes(long bytes)
        {
            // FileInfo.Length is never negative, so this branch only guards direct calls.
            if (bytes < 0) return "—";
            const string units = "B KB MB GB TB";
            string[] arr = units.Split(' ');
            double v = bytes;
            int i = 0;
            // The loop stops at TB, so a value of 1024 TB or more displays as a TB count above
            // 1024.
            while (v >= 1024 && i < arr.Length - 1) { v /= 1024; i++; }
            // Example: 1536 bytes shows as "1.5 KB" and 1000 bytes as "1000 B".
            return $"{v:0.#} {arr[i]}";
        }
    }
}
