/*
 * Collects the settings for a new S3-backed drive mount in a WPF dialog and returns them to the
 * caller as an AddS3MountRequest through Result. When the window loads, the drive-letter dropdown
 * is filled with free letters and focus moves to the friendly-name box. OK runs Validate first.
 * Only when it returns null is Result built from the field values, DialogResult set to true and
 * the window closed, so Result is meaningful only after a true dialog result.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Foundation.Shell.Contracts.V1.Mounts;

namespace Foundation.Shell.Ui;

/// <summary>Add-S3 dialog with form fields and validation.</summary>
public partial class AddS3MountDialog : Window
{
    public AddS3MountDialog()
    {
        InitializeComponent();
        // The picker is filled and focus requested only once the window has loaded, not in the
        // constructor.
        Loaded += (_, _) =>
        {
            PopulateMountPointPicker();
            FriendlyNameBox.Focus();
        };
    }

    /// <summary>
    /// Populate the mount-point dropdown with unused drive letters D..Z, descending
    /// from Z so users see their preferred picks first. Currently-mounted letters
    /// (physical drives like C, D, plus existing mounts) are hidden so the user can
    /// only select genuinely free slots. Pre-selects the top option for the operator.
    /// </summary>
    private void PopulateMountPointPicker()
    {
        HashSet<char> used;
        try
        {
            // Each drive's root name gives a taken letter, upper-cased; an empty name adds '\0',
            // which never matches a candidate letter.
            used = new HashSet<char>(
                DriveInfo.GetDrives().Select(d => d.Name.Length > 0 ? char.ToUpperInvariant(d.Name[0]) : '\0'));
        }
        catch
        {
            // If drive enumeration throws, no letter counts as used and every letter from D to Z
            // is offered.
            used = new HashSet<char>();
        }

        var candidates = new List<string>();
        // Walks downward, so with C, D and E in use the list runs Z:\, Y:\ … F:\, which is 21
        // entries.
        for (var c = 'Z'; c >= 'D'; c--)
        {
            if (used.Contains(c)) continue;
            candidates.Add($"{c}:\\");
        }

        MountPointBox.ItemsSource = candidates;
        if (candidates.Count > 0)
        {
            // Pre-selects the highest free letter; with no candidates nothing is selected, and
            // Validate then reports the missing mount point.
            MountPointBox.SelectedIndex = 0;
        }
    }

    /// <summary>Populated after DialogResult = true. Read this from the caller.</summary>
    public AddS3MountRequest? Result { get; private set; }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        var error = Validate(out var cacheBudgetBytes);
        if (error is not null)
        {
            ErrorText.Text = error;
            ErrorText.Visibility = Visibility.Visible;
            return;
        }

        // Text fields are trimmed but the secret key is passed exactly as typed. Provider falls
        // back to "other-s3-compatible" when no item is selected or its Tag is not a string.
        Result = new AddS3MountRequest(
            FriendlyName: FriendlyNameBox.Text.Trim(),
            MountPoint: ((MountPointBox.SelectedItem as string) ?? string.Empty).Trim(),
            CacheBudgetBytes: cacheBudgetBytes,
            ReadOnly: ReadOnlyBox.IsChecked == true,
            Provider: ((ProviderBox.SelectedItem as ComboBoxItem)?.Tag as string) ?? "other-s3-compatible",
            Endpoint: EndpointBox.Text.Trim(),
            Region: RegionBox.Text.Trim(),
            Bucket: BucketBox.Text.Trim(),
            RootPrefix: (RootPrefixBox.Text ?? string.Empty).Trim(),
            AccessKey: AccessKeyBox.Text.Trim(),
            SecretKey: SecretKeyBox.Password);

        DialogResult = true;
        Close();
    }

    private string? Validate(out long cacheBudgetBytes)
    {
        // Zeroed first so every early error return still leaves the out value defined.
        cacheBudgetBytes = 0;

        // Checks run in field order and return at the first failure, so only one message is shown
        // at a time.
        if (string.IsNullOrWhiteSpace(FriendlyNameBox.Text)) return "Friendly name is required.";
        if (MountPointBox.SelectedItem is not string mountPoint || string.IsNullOrWhiteSpace(mountPoint))
            return "Mount point is required (no free drive letters available).";
        if (string.IsNullOrWhiteSpace(EndpointBox.Text)) return "Endpoint is required.";
        if (string.IsNullOrWhiteSpace(RegionBox.Text)) return "Region is required.";
        if (string.IsNullOrWhiteSpace(BucketBox.Text)) return "Bucket is required.";
        if (string.IsNullOrWhiteSpace(AccessKeyBox.Text)) return "Access key is required.";
        if (string.IsNullOrEmpty(SecretKeyBox.Password)) return "Secret access key is required.";

        // Parsed with the current culture; zero, negative and non-numeric input are all rejected.
        if (!double.TryParse(CacheBudgetBox.Text.Trim(), out var gib) || gib <= 0)
            return "Cache budget must be a positive number of GiB.";
        // GiB to bytes, truncated by the cast: 1.5 gives 1.5 × 1073741824 = 1610612736 bytes.
        cacheBudgetBytes = (long)(gib * 1024d * 1024d * 1024d);

        return null;
    }
}
