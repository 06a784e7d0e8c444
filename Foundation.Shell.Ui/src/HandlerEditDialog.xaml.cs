using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui
{
    public partial class HandlerEditDialog : Window
    {
        public HandlerEditDialog(string initialExtension, string initialCommand)
        {
            InitializeComponent();
            // The ?? guards are there because callers may pass null despite the parameter types.
            ExtensionBox.Text = initialExtension ?? "";
            CommandBox.Text = initialCommand ?? "";
            Loaded += (_, _) =>
            {
                if (string.IsNullOrEmpty(ExtensionBox.Text))
                    ExtensionBox.Focus();
                else
                    CommandBox.Focus();
            };
        }

        /// <summary>
        /// These stay null until OK is pressed, so read them only after ShowDialog returns true.
        /// </summary>
        public string Extension { get; private set; }
        public string Command { get; private set; }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Trim only, with no check, so empty values can come back with DialogResult true.
            Extension = ExtensionBox.Text.Trim();
            Command = CommandBox.Text.Trim();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Browses for an executable and replaces the command with its quoted path followed by
        /// a quoted <c>{0}</c> placeholder for the file argument.
        /// </summary>
        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Title = LocalizationManager.Instance["HandlerEdit_SelectExecutable_Title"],
                Filter = "Executables (*.exe;*.cmd;*.bat)|*.exe;*.cmd;*.bat|All files (*.*)|*.*",
                CheckFileExists = true
            };

            // pre-fill the browse dialog
            // with the directory of whatever the user already typed, so they don't
            // start from the system root every time they re-open the dialog.
            string? existingExe = TryExtractExePath(CommandBox.Text);
            if (!string.IsNullOrEmpty(existingExe) && File.Exists(existingExe))
            {
                try { dlg.InitialDirectory = Path.GetDirectoryName(existingExe); }
                catch { /* leave InitialDirectory unset */ }
            }
            else
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

            if (dlg.ShowDialog(this) != true) return;

            // The typed command is replaced completely, and any arguments other than {0} are lost.
            CommandBox.Text = "\"" + dlg.FileName + "\" \"{0}\"";
        }

        /// <summary>
        /// Pulls a leading quoted (or unquoted, up to the first space) path token off the
        /// command string so the file picker has a folder to start in.
        /// </summary>
        private static string? TryExtractExePath(string? command)
        {
            if (string.IsNullOrWhiteSpace(command)) return null;
            string trim = command!.TrimStart();
            // An opening quote with no closing quote gives null, and the dialog then starts in
            // Program Files.
            if (trim.StartsWith("\""))
            {
                int close = trim.IndexOf('"', 1);
                if (close < 0) return null;
                return trim.Substring(1, close - 1);
            }
            int firstSpace = trim.IndexOf(' ');
            // A path with spaces only survives if it is quoted; otherwise it is cut at the first
            // space.
            return firstSpace < 0 ? trim : trim.Substring(0, firstSpace);
        }
    }
}
