using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Foundation.Shell.Ui.Localization;
using WpfMessageBox = System.Windows.MessageBox;
using WpfMessageBoxButton = System.Windows.MessageBoxButton;
using WpfMessageBoxImage = System.Windows.MessageBoxImage;
using WpfMessageBoxResult = System.Windows.MessageBoxResult;
using WindowsFormsColorDialog = System.Windows.Forms.ColorDialog;

namespace Foundation.Shell.Ui;

/// <summary>
/// Tag management surface. Backed by <see cref="TagsService"/> for the data path: rename, recolor,
/// delete, and create. The window keeps a live observable list of rows so rename and recolor
/// are in-place edits.
/// </summary>
public partial class TagManagementWindow : Window
{
    /// <summary>
    /// Row order follows TagsService.GetAll, which RowsMatch compares against position by position.
    /// </summary>
    public ObservableCollection<TagRowViewModel> Rows { get; } = new();

    private Action<UiSettings>? _settingsChangedHandler;

    /// <summary>
    /// Suppress one inbound bus refresh after a local rename / recolor. The
    /// originator already touched the visual entry in place, and reloading would briefly
    /// flash the text-box caret out of position; tags are low-frequency edits so the
    /// "ignore one echo" approach beats reload-per-commit hard.
    /// </summary>
    private bool _suppressNextRefresh;

    public TagManagementWindow()
    {
        InitializeComponent();
        ReloadRows();
        // Kept in a field so Closed can unsubscribe the same delegate; otherwise the static bus
        // would keep the window alive.
        _settingsChangedHandler = OnSettingsBusChanged;
        SettingsBus.Changed += _settingsChangedHandler;
        Closed += (_, _) =>
        {
            if (_settingsChangedHandler is not null)
            {
                SettingsBus.Changed -= _settingsChangedHandler;
                _settingsChangedHandler = null;
            }
        };
    }

    private void ReloadRows()
    {
        Rows.Clear();
        foreach (FinderTag tag in TagsService.GetAll())
            Rows.Add(new TagRowViewModel(tag.Name, tag.ColorHex));
    }

    /// <summary>Bus may deliver on a background thread; marshal to UI.</summary>
    private void OnSettingsBusChanged(UiSettings fresh)
    {
        if (fresh is null) return;
        if (!Dispatcher.CheckAccess())
        {
            // BeginInvoke can throw once the dispatcher is shutting down; the update is then
            // dropped.
            try { Dispatcher.BeginInvoke(new Action(() => OnSettingsBusChanged(fresh))); }
            catch { }
            return;
        }

        if (_suppressNextRefresh)
        {
            // Swallows exactly one delivery, meant to be the echo of this window's own rename or
            // recolour; an unrelated change arriving first would be skipped in its place.
            _suppressNextRefresh = false;
            return;
        }

        // External tag mutation. Reload rows so the new state lands; skip the rebuild if our
        // local list already matches.
        var incoming = fresh.FinderTags ?? new List<FinderTag>();
        if (RowsMatch(Rows, incoming))
            return;

        ReloadRows();
    }

    /// <summary>Cheap deep equality for the small / ordered tag arrays.</summary>
    private static bool RowsMatch(IList<TagRowViewModel> rows, IList<FinderTag> source)
    {
        if (rows is null || source is null) return false;
        if (rows.Count != source.Count) return false;
        for (int i = 0; i < source.Count; i++)
        {
            var r = rows[i];
            var s = source[i];
            if (r is null || s is null) return false;
            // Compares OriginalName only, so a row whose box shows uncommitted text still
            // counts as matching when the stored name is the same.
            if (!string.Equals(r.OriginalName, s.Name, StringComparison.Ordinal)) return false;
            // Colour compared case-insensitively, so "#ff0000" and "#FF0000" do not force a
            // reload.
            if (!string.Equals(r.ColorHex, s.ColorHex, StringComparison.OrdinalIgnoreCase)) return false;
        }
        return true;
    }

    /// <summary>
    /// Commit the text-box edit as a tag rename. We treat the row's OriginalName as the "before"
    /// snapshot (set on ReloadRows / Rename post-commit) and the binding's current value as
    /// the target. When they differ, we call TagsService.Rename; if the rename didn't take,
    /// the row snaps back to the original display text rather than leaving the box in a
    /// divergent state.
    /// </summary>
    private void OnNameLostFocus(object sender, RoutedEventArgs e)
    {
        if (sender is not TextBox tb) return;
        CommitName(tb);
    }

    private void OnNameKeyDown(object sender, KeyEventArgs e)
    {
        if (sender is not TextBox tb) return;
        if (e.Key == Key.Enter)
        {
            // Marked handled so the window's Enter-to-close handler does not also fire.
            e.Handled = true;
            CommitName(tb);
            Keyboard.ClearFocus();
            RowsList.Focus();
        }
        else if (e.Key == Key.Escape)
        {
            e.Handled = true;
            // Revert visual + binding to the snapshot before committing focus loss.
            if (tb.Tag is TagRowViewModel vm) vm.Name = vm.OriginalName;
            Keyboard.ClearFocus();
            RowsList.Focus();
        }
    }

    private void CommitName(TextBox tb)
    {
        if (tb.Tag is not TagRowViewModel vm) return;
        // Surrounding spaces are trimmed before comparing and renaming, so "Work " renames to
        // "Work".
        string next = (vm.Name ?? string.Empty).Trim();
        if (string.IsNullOrEmpty(next))
        {
            // Empty → revert, so the row doesn't keep showing a blank box.
            vm.Name = vm.OriginalName;
            return;
        }
        if (string.Equals(next, vm.OriginalName, StringComparison.Ordinal))
            return; // No change — typical re-focus on row click.

        // Set before Rename so the echo from the bus is skipped; if the rename is refused and no
        // echo arrives, the flag swallows the next unrelated delivery instead.
        _suppressNextRefresh = true;
        TagsService.Rename(vm.OriginalName, next);
        // TagsService guards against renames that would conflict — if the service refused, the
        // stored name is unchanged and the row would be out of sync; verify and revert if so.
        var confirmed = TagsService.Find(next);
        if (confirmed is null || !string.Equals(confirmed.Name, next, StringComparison.Ordinal))
        {
            vm.Name = vm.OriginalName; // Revert visual to the unchanged stored name.
            WpfMessageBox.Show(this,
                string.Format(LocalizationManager.Instance["Msg_TagRename_Conflict_Body"], next),
                LocalizationManager.Instance["TagManagement_Title"],
                WpfMessageBoxButton.OK, WpfMessageBoxImage.Information);
            return;
        }
        // Commit succeeded — advance the snapshot so a subsequent loss-of-focus is a no-op.
        vm.OriginalName = next;
    }

    /// <summary>
    /// Open a modal colour picker. WPF ships no native picker so we use the WinForms
    /// ColorDialog and translate the selection into a #RRGGBB string. Confirm writes through
    /// TagsService.SetColor, then mutates the row's ColorHex so the swatch re-tints.
    /// </summary>
    private void OnSwatchClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn) return;
        if (btn.Tag is not TagRowViewModel vm) return;

        using var dialog = new WindowsFormsColorDialog
        {
            FullOpen = true,
            AnyColor = true,
            AllowFullOpen = true,
        };
        try
        {
            System.Drawing.Color current = ParseColor(vm.ColorHex);
            dialog.Color = current;
        }
        catch { }

        if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            return;

        // Alpha is dropped; stored colours are always #RRGGBB in upper-case hex.
        string hex = $"#{dialog.Color.R:X2}{dialog.Color.G:X2}{dialog.Color.B:X2}";
        if (string.Equals(hex, vm.ColorHex, StringComparison.OrdinalIgnoreCase))
            return;

        _suppressNextRefresh = true;
        vm.ColorHex = hex;
        TagsService.SetColor(vm.OriginalName, hex);
    }

    private static System.Drawing.Color ParseColor(string? hex)
    {
        // Missing or malformed values, including 3-digit or #AARRGGBB forms, fall back to gray.
        if (string.IsNullOrWhiteSpace(hex)) return System.Drawing.Color.Gray;
        string s = hex.TrimStart('#');
        if (s.Length == 6 &&
            byte.TryParse(s.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out byte r) &&
            byte.TryParse(s.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, null, out byte g) &&
            byte.TryParse(s.Substring(4, 2), System.Globalization.NumberStyles.HexNumber, null, out byte b))
        {
            return System.Drawing.Color.FromArgb(r, g, b);
        }
        return System.Drawing.Color.Gray;
    }

    private void OnDeleteClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn) return;
        if (btn.Tag is not TagRowViewModel vm) return;

        var answer = WpfMessageBox.Show(this,
            string.Format(LocalizationManager.Instance["Msg_TagDelete_Confirm_Body"], vm.OriginalName),
            LocalizationManager.Instance["Msg_TagDelete_Title"],
            WpfMessageBoxButton.OKCancel, WpfMessageBoxImage.Warning);
        if (answer != WpfMessageBoxResult.OK) return;

        TagsService.Delete(vm.OriginalName);
        // The row disappears once the bus delivery lands through OnSettingsBusChanged, which
        // sees the count mismatch and reloads.
    }

    private void OnNewTagClick(object sender, RoutedEventArgs e)
    {
        string baseName = LocalizationManager.Instance["TagManagement_NewTag_DefaultName"];
        string chosen = baseName;
        int suffix = 2;
        // Case-insensitive, so "new tag" already in the store blocks "New Tag"; a null tag counts
        // as the empty name.
        var existing = new System.Collections.Generic.HashSet<string>(
            TagsService.GetAll().Select(t => t?.Name ?? string.Empty),
            StringComparer.OrdinalIgnoreCase);
        // Tries base, then "base 2", "base 3"… until the name is unused.
        while (existing.Contains(chosen))
            chosen = $"{baseName} {suffix++}";

        TagsService.Create(chosen, "#808080");
        // New row appears once the bus delivery lands through OnSettingsBusChanged →
        // ReloadRows. The user can rename / recolor from there.
    }

    private void OnCloseClick(object sender, RoutedEventArgs e) => Close();

    /// <summary>Enter also closes the window unless a text box has focus (so Enter still
    /// commits the in-flight rename — that path is owned by the per-row TextBox handler).</summary>
    private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // FocusedElement is checked because this Preview handler runs before the TextBox's own
        // KeyDown.
        if (e.Key == Key.Enter && Keyboard.FocusedElement is not TextBox)
        {
            e.Handled = true;
            Close();
        }
    }
}
