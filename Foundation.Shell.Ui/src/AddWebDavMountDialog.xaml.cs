/*
 * Collects the settings for a new WebDAV drive mount, using Basic-Auth credentials, and returns
 * them as an AddWebDavMountRequest through Result. Loading, validation and the OK path follow the
 * same sequence as the S3 dialog: the free-letter picker is filled on load, and Validate gates the
 * building of Result. DialogResult is set to true only after Result has been assigned.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Foundation.Shell.Contracts.V1.Mounts;

namespace Foundation.Shell.Ui;

/// <summary>
/// Add-WebDAV dialog — fields for friendly name, mount point, base URL + optional
/// sub-path, Basic-Auth username + password, cache budget, read-only checkbox.
/// Mirrors <see cref="AddS3MountDialog"/>'s drive-letter picker.
/// </summary>
public partial class AddWebDavMountDialog : Window
{
    public AddWebDavMountDialog()
    {
        InitializeComponent();
        Loaded += (_, _) =>
        {
            PopulateMountPointPicker();
            FriendlyNameBox.Focus();
        };
    }

    /// <summary>Populated after DialogResult = true. Read this from the caller.</summary>
    public AddWebDavMountRequest? Result { get; private set; }

    private void PopulateMountPointPicker()
    {
        HashSet<char> used;
        try
        {
            // Root names give the taken letters; if enumeration throws, the fallback below offers
            // every letter from D to Z.
            used = new HashSet<char>(
                DriveInfo.GetDrives().Select(d => d.Name.Length > 0 ? char.ToUpperInvariant(d.Name[0]) : '\0'));
        }
        catch
        {
            used = new HashSet<char>();
        }

        var candidates = new List<string>();
        // Descends from Z to D, skipping used letters, so the first entry is the highest free
        // drive.
        for (var c = 'Z'; c >= 'D'; c--)
        {
            if (used.Contains(c)) continue;
            candidates.Add($"{c}:\\");
        }

        MountPointBox.ItemsSource = candidates;
        if (candidates.Count > 0)
        {
            MountPointBox.SelectedIndex = 0;
        }
    }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        var error = Validate(out var cacheBudgetBytes);
        if (error is not null)
        {
            ErrorText.Text = error;
            ErrorText.Visibility = Visibility.Visible;
            return;
        }

        // Trimmed once here; a null selection becomes an empty string, though Validate has already
        // required a non-blank one.
        var mountPoint = (MountPointBox.SelectedItem as string)?.Trim() ?? string.Empty;

        // The username is trimmed but the password is kept exactly as typed, spaces included.
        Result = new AddWebDavMountRequest(
            FriendlyName: FriendlyNameBox.Text.Trim(),
            MountPoint: mountPoint,
            CacheBudgetBytes: cacheBudgetBytes,
            ReadOnly: ReadOnlyBox.IsChecked == true,
            BaseUrl: BaseUrlBox.Text.Trim(),
            BasePath: BasePathBox.Text?.Trim() ?? string.Empty,
            Credentials: new WebDavBasicCredentials(UsernameBox.Text.Trim(), PasswordBox.Password));

        DialogResult = true;
        Close();
    }

    private string? Validate(out long cacheBudgetBytes)
    {
        cacheBudgetBytes = 0;

        if (string.IsNullOrWhiteSpace(FriendlyNameBox.Text)) return "Friendly name is required.";
        if (MountPointBox.SelectedItem is not string mountPoint || string.IsNullOrWhiteSpace(mountPoint))
            return "Mount point is required (no free drive letters available).";

        if (string.IsNullOrWhiteSpace(BaseUrlBox.Text))
            return "Base URL is required.";
        // Only requires an absolute URI, so any scheme passes; relative input such as "files/dav"
        // is rejected.
        if (!Uri.TryCreate(BaseUrlBox.Text.Trim(), UriKind.Absolute, out _))
            return "Base URL must be a valid absolute URL (e.g. https://files.example.com/dav/).";

        if (string.IsNullOrWhiteSpace(UsernameBox.Text)) return "Username is required.";
        // Checks only for emptiness, so a password made only of spaces is accepted.
        if (string.IsNullOrEmpty(PasswordBox.Password)) return "Password is required.";

        if (!double.TryParse(CacheBudgetBox.Text.Trim(), out var gib) || gib <= 0)
            return "Cache budget must be a positive number of GiB.";
        // Converts GiB to bytes: 0.5 gives 536870912 bytes, with any fractional byte dropped by
        // the cast.
        cacheBudgetBytes = (long)(gib * 1024d * 1024d * 1024d);

        return null;
    }
}
