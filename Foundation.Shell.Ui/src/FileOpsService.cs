using System.Diagnostics;
using System.Windows;
using Foundation.Shell.Transport;

namespace Foundation.Shell.Ui;

/// <summary>
/// File actions shared by the Commander, Explorer, Finder and Console windows: activating a file
/// per the user's double-click setting, the built-in viewer, the per-extension editor and the
/// delete confirmation.
/// </summary>
public static class FileOpsService
{
    /// <summary>Double-click / Enter on a file: view, edit or open with the shell, per settings.</summary>
    public static void ActivateFile(string path, UiSettings settings, IClientTransport? transport, Window owner)
    {
        switch (settings?.FileActivateAction ?? DoubleClickAction.OpenDefault)
        {
            case DoubleClickAction.View:
                OpenInViewer(path, transport, owner);
                break;
            case DoubleClickAction.Edit:
                OpenInPreferredEditor(path, settings!, transport, owner);
                break;
            default:
                OpenWithShell(path, owner);
                break;
        }
    }

    /// <summary>Opens the built-in viewer (F3); without an engine connection the shell opens the file.</summary>
    public static void OpenInViewer(string path, IClientTransport? transport, Window owner)
    {
        if (transport is null)
        {
            OpenWithShell(path, owner);
            return;
        }
        var viewer = new FileViewerWindow(transport, path) { Owner = owner };
        viewer.Show();
    }

    /// <summary>
    /// Opens the file in the editor configured for its extension (F4); with none configured, the
    /// best text editor found on this machine.
    /// </summary>
    public static void OpenInPreferredEditor(string path, UiSettings settings, IClientTransport? transport, Window owner)
    {
        var ext = Path.GetExtension(path).ToLowerInvariant();
        string? command = null;
        if (settings?.EditHandlers is { } handlers && handlers.TryGetValue(ext, out var configured)
            && !string.IsNullOrWhiteSpace(configured))
            command = configured.Trim();
        command ??= DefaultEditHandlers.FindBestTextEditor();

        try
        {
            Process.Start(new ProcessStartInfo(command, "\"" + path + "\"") { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger()?.LogWarning($"[FileOpsService] editor '{command}' failed for '{path}': {ex.Message}");
            MessageBox.Show(owner, $"Could not start the editor:\n{command}\n\n{ex.Message}", "Edit",
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// Confirms a delete with the user and returns the paths to delete (".." rows are never
    /// targets). Recycle-bin deletes skip the question once the user ticked "don't ask again";
    /// permanent deletes always ask.
    /// </summary>
    public static bool ConfirmAndPrepareDelete(IReadOnlyList<DirEntryRow> rows, bool permanent, UiSettings settings,
        Window owner, out string[] paths)
    {
        paths = rows
            .Where(r => r is not null && !string.IsNullOrEmpty(r.Path) && r.Name != "..")
            .Select(r => r.Path)
            .ToArray();
        if (paths.Length == 0) return false;

        if (!permanent && settings?.SkipDeleteConfirmation == true) return true;

        var names = rows.Where(r => r is not null && r.Name != "..").Select(r => r.Name).ToList();
        string heading = paths.Length == 1
            ? (permanent ? $"Permanently delete \"{names[0]}\"?" : $"Move \"{names[0]}\" to the Recycle Bin?")
            : (permanent ? $"Permanently delete {paths.Length} items?" : $"Move {paths.Length} items to the Recycle Bin?");
        string message = permanent
            ? "This cannot be undone."
            : "You can restore them from the Recycle Bin.";
        var dialog = new ConfirmDeleteDialog(heading, message, permanent ? "Delete permanently" : "Delete",
            permanent, names) { Owner = owner };
        if (dialog.ShowDialog() != true) return false;

        if (!permanent && dialog.DontAskAgain)
        {
            if (settings is not null) settings.SkipDeleteConfirmation = true;
            SettingsStore.Update(s => s.SkipDeleteConfirmation = true);
        }
        return true;
    }

    private static void OpenWithShell(string path, Window owner)
    {
        try
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger()?.LogWarning($"[FileOpsService] shell open failed for '{path}': {ex.Message}");
            MessageBox.Show(owner, $"Could not open the file:\n{path}\n\n{ex.Message}", "Open",
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
