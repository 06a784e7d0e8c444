using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Foundation.Shell.Ui
{
    /// <summary>Confirmation before <c>file.delete</c>. The caller supplies the wording (so the
    /// same dialog serves both "Move to Recycle Bin" and "Delete permanently") and the confirm
    /// button label; the danger flag switches the title and puts focus on Cancel. Optionally the
    /// targeted file names are given — up to six of which are listed individually, with an
    /// "…and N more" tail when the selection is larger. Exposes <see cref="DontAskAgain"/> so the
    /// caller can persist a preference when the user opts out.</summary>
    public partial class ConfirmDeleteDialog : Window
    {
        private const int MaxNamesShown = 6;

        public ConfirmDeleteDialog(string heading, string message, string buttonLabel, bool danger,
                                   IReadOnlyList<string> targetNames = null)
        {
            InitializeComponent();
            Title = danger ? "Confirm permanent delete" : "Confirm delete";
            HeadingText.Text = heading ?? string.Empty;
            MessageText.Text = message ?? string.Empty;
            // Only a null label falls back to "Delete"; an empty string leaves the button blank.
            ConfirmButton.Content = buttonLabel ?? "Delete";
            PopulateNames(targetNames);
            // Focus the safe choice so Enter doesn't default-destroy.
            if (danger) CancelButton.Focus();
            else ConfirmButton.Focus();
        }

        /// <summary>
        /// Read this after ShowDialog returns. It holds whatever the box shows, even if the user
        /// cancelled.
        /// </summary>
        public bool DontAskAgain => DontAskAgainBox.IsChecked == true;

        private void PopulateNames(IReadOnlyList<string> names)
        {
            // A single target is expected to be named in the heading, so the list box only appears
            // for two or more.
            if (names == null || names.Count <= 1)
            {
                NamesPanel.Visibility = Visibility.Collapsed;
                return;
            }
            var sb = new StringBuilder();
            int shown = 0;
            foreach (var name in names)
            {
                if (shown >= MaxNamesShown) break;
                if (sb.Length > 0) sb.Append('\n');
                sb.Append(name ?? string.Empty);
                shown++;
            }
            // With 10 names, 6 are shown and the tail reads "…and 4 more". With 6 or fewer there
            // is no tail.
            int more = names.Count - shown;
            if (more > 0)
            {
                sb.Append('\n');
                sb.Append($"…and {more} more");
            }
            NamesText.Text = sb.ToString();
            NamesPanel.Visibility = Visibility.Visible;
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a modal dialog by itself. Cancel relies on IsCancel,
            // which leaves DialogResult false.
            DialogResult = true;
            Close();
        }
    }
}
