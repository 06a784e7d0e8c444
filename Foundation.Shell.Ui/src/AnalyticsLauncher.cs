/*
 * Opens the disk-map and storage windows as modeless windows and sets the given owner on them when
 * one is supplied. The disk map opens only for a path that exists as a directory. For any other
 * non-empty path, a localized information box is shown instead, owned by the owner if there is
 * one.
 */
using Foundation.Shell.Ui.Localization;
using System.Windows;

namespace Foundation.Shell.Ui;

/// <summary>Opens analytics windows owned by a parent <see cref="Window"/>.</summary>
public static class AnalyticsLauncher
{
    public static void OpenDiskMap(Window? owner, string path, Action<string> onActivate)
    {
        // A null or empty path does nothing: no window and no message.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        // Any path that is not an existing directory is refused here, with the path inserted into
        // the localized message text.
        if (!Directory.Exists(path))
        {
            var text = string.Format(LocalizationManager.Instance["Msg_DiskMap_RemoteRefused_Body"], path);
            var caption = LocalizationManager.Instance["DiskMap_Heading"];
            if (owner is null)
            {
                MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(owner, text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
            }

            return;
        }

        // onActivate is handed to the window unchanged; Show returns immediately instead of
        // waiting for the window to close.
        var win = new DiskMapWindow(path, onActivate);
        if (owner is not null)
        {
            win.Owner = owner;
        }

        win.Show();
    }

    public static void OpenStorageWindow(Window? owner, IReadOnlyList<VolumeRow> volumes)
    {
        // A null list is ignored silently; an empty list still opens the window.
        if (volumes is null)
        {
            return;
        }

        var win = new StorageWindow(volumes);
        if (owner is not null)
        {
            win.Owner = owner;
        }

        win.Show();
    }
}
