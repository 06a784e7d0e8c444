/*
 * Gathers a link target, name and kind, and fills the name from the target's last path segment. On
 * Create it checks the fields in turn and asks LinkCreationService to create the link at the given
 * directory joined with the name. The browse handlers also switch the kind to Symbolic when the
 * current kind cannot fit the kind of item just picked.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;
using Foundation.Shell.Ui.Localization;
using Microsoft.Win32;

namespace Foundation.Shell.Ui;

/// <summary>
/// Collects the inputs for a new LinkCreationService operation: the
/// target, the link kind, and the name; the destination is the
/// directory passed in. On confirmation the dialog validates the
/// inputs and creates the link itself.
/// </summary>
public partial class CreateLinkDialog : Window
{
    private readonly string _directory;

    /// <summary>
    /// Populated after DialogResult = true with the full path of the
    /// created link.
    /// </summary>
    public string? CreatedLinkPath { get; private set; }

    public CreateLinkDialog(string directory)
    {
        InitializeComponent();
        // A null directory becomes empty. The browse dialogs then skip InitialDirectory, and
        // Create stops with the no-destination error.
        _directory = directory ?? string.Empty;
        LocationDisplay.Text = string.IsNullOrEmpty(_directory) ? "(current directory)" : _directory;

        Loaded += (_, _) =>
        {
            TargetBox.Focus();
            // Sets keyboard focus as well as logical focus so typing goes straight into the target
            // box once the window is shown.
            Keyboard.Focus(TargetBox);
        };
    }

    /// <summary>
    /// Symbolic is the fallback whenever neither the Junction nor the Hard radio button is checked.
    /// </summary>
    private LinkKind SelectedKind =>
        TypeJunction.IsChecked == true ? LinkKind.Junction :
        TypeHard.IsChecked == true ? LinkKind.Hard :
        LinkKind.Symbolic;

    private void OnBrowseFolderClick(object sender, RoutedEventArgs e)
    {
        var dlg = new OpenFolderDialog
        {
            Title = LocalizationManager.Instance["CreateLink_PickFolder_Title"],
            Multiselect = false
        };
        if (!string.IsNullOrEmpty(_directory)) dlg.InitialDirectory = _directory;
        if (dlg.ShowDialog(this) == true)
        {
            TargetBox.Text = dlg.FolderName;
            AutoFillNameFromTarget();
            // A hard link applies only to files, so picking a folder moves Hard to Symbolic. A
            // checked Junction is kept.
            if (TypeHard.IsChecked == true) TypeSymbolic.IsChecked = true;
        }
    }

    private void OnBrowseFileClick(object sender, RoutedEventArgs e)
    {
        var dlg = new OpenFileDialog
        {
            Title = LocalizationManager.Instance["CreateLink_PickFile_Title"],
            Multiselect = false,
            CheckFileExists = true
        };
        if (!string.IsNullOrEmpty(_directory)) dlg.InitialDirectory = _directory;
        if (dlg.ShowDialog(this) == true)
        {
            TargetBox.Text = dlg.FileName;
            AutoFillNameFromTarget();
            // A junction applies only to folders, so picking a file moves Junction to Symbolic.
            if (TypeJunction.IsChecked == true) TypeSymbolic.IsChecked = true;
        }
    }

    private void OnTargetChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        // Typing only fills the name while the name box is blank, so a name the user typed is not
        // overwritten. Browsing calls without this guard and always replaces it.
        AutoFillNameFromTarget(onlyIfEmpty: true);
    }

    private void OnTypeChanged(object sender, RoutedEventArgs e)
    {
        // Junction only applies to folders; hard link only applies to files.
        // A mismatch is reported by the link operation itself.
    }

    private void AutoFillNameFromTarget(bool onlyIfEmpty = false)
    {
        if (onlyIfEmpty && !string.IsNullOrWhiteSpace(NameBox.Text)) return;
        var target = TargetBox.Text?.Trim();
        if (string.IsNullOrEmpty(target)) return;
        try
        {
            // Trailing separators are trimmed so a target such as C:\Data\ yields "Data" rather
            // than an empty leaf. An empty result leaves the name box unchanged.
            string leaf = Path.GetFileName(target.TrimEnd('\\', '/'));
            if (string.IsNullOrEmpty(leaf)) return;
            NameBox.Text = leaf;
        }
        catch { /* path may be mid-editing */ }
    }

    private void OnCancelClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void OnCreateClick(object sender, RoutedEventArgs e)
    {
        var target = TargetBox.Text?.Trim();
        var name = NameBox.Text?.Trim();

        // Checks run in order: target, then name, then destination. Only the first failure is
        // reported, and its field gets focus. Destination has no field, so it shows only the
        // message.
        if (string.IsNullOrWhiteSpace(target))
        {
            MessageBox.Show(this,
                LocalizationManager.Instance["Msg_CreateLink_NoTarget_Body"],
                LocalizationManager.Instance["Msg_CreateLink_Title"],
                MessageBoxButton.OK, MessageBoxImage.Warning);
            TargetBox.Focus();
            return;
        }
        if (string.IsNullOrWhiteSpace(name))
        {
            MessageBox.Show(this,
                LocalizationManager.Instance["Msg_CreateLink_NoName_Body"],
                LocalizationManager.Instance["Msg_CreateLink_Title"],
                MessageBoxButton.OK, MessageBoxImage.Warning);
            NameBox.Focus();
            return;
        }
        if (string.IsNullOrEmpty(_directory))
        {
            MessageBox.Show(this,
                LocalizationManager.Instance["Msg_CreateLink_NoDestination_Body"],
                LocalizationManager.Instance["Msg_CreateLink_Title"],
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // For example, directory C:\Links and name Tools give the link path C:\Links\Tools.
        string link = Path.Combine(_directory, name);
        var result = LinkCreationService.Create(link, target, SelectedKind);
        if (!result.Success)
        {
            // The service's own message is shown when present, otherwise a generic one. The dialog
            // stays open so the inputs can be corrected.
            MessageBox.Show(this, result.ErrorMessage
                ?? LocalizationManager.Instance["Msg_CreateLink_UnknownError_Body"],
                LocalizationManager.Instance["Msg_CreateLink_Title"],
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // CreatedLinkPath is set only after a successful creation, just before the dialog closes
        // with true.
        CreatedLinkPath = link;
        DialogResult = true;
        Close();
    }

    private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Escape cancels only when focus is outside a TextBox. While an edit box has focus, this
        // handler leaves the key alone.
        if (e.Key == Key.Escape && Keyboard.FocusedElement is not System.Windows.Controls.TextBox)
        {
            e.Handled = true;
            OnCancelClick(this, null!);
        }
    }
}
