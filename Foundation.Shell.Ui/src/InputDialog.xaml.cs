/*
 * Modal single-line text prompt. Prompt sets the owner, shows the dialog, and returns the typed
 * text only when OK set DialogResult to true; any other close returns null.
 */
using System.Windows;
using System.Windows.Controls;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui
{
    public partial class InputDialog : Window
    {
        public string? Result { get; private set; }

        public InputDialog(string title, string prompt, string initialValue = "")
        {
            InitializeComponent();
            Title = title;
            PromptText.Text = prompt;
            InputBox.Text = initialValue;
            // Selecting the initial value lets typing replace it outright.
            InputBox.SelectAll();

            Loaded += (s, e) =>
            {
                // Focus is set once loaded, when the window is shown and can take keyboard focus.
                InputBox.Focus();
            };
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Result = InputBox.Text;
            DialogResult = true;
            Close();
        }

        public static string? Prompt(Window owner, string title, string prompt, string initialValue = "")
        {
            var dlg = new InputDialog(title, prompt, initialValue) { Owner = owner };
            // OK with an empty box returns an empty string, distinct from null for a cancelled
            // prompt.
            if (dlg.ShowDialog() == true)
                return dlg.Result;
            return null;
        }

    }
}
