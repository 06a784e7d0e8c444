/*
 * Builds a two-pane file commander entirely in code: a toolbar, two list views with path headers,
 * and a status line. The constructor only lays out controls and wires events. The panes are
 * created in OnLoaded, and only after the shared MainViewModel has initialized and supplied a
 * transport, so every handler must cope with null view models. The _focused side decides which
 * pane is FocusedVm and which is OtherVm: copy and move take the focused pane's selection and
 * default to the other pane's folder. On close, the pane folders and window size go to settings,
 * then each tab and the view model are disposed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Foundation.Shell.Contracts.V1.Mounts;
using Foundation.Shell.Contracts.V1.Operations;

namespace Foundation.Shell.Ui;

/// <summary>
/// The Commander: two directory panes side by side with keyboard file operations (F3 view, F4
/// edit, F5 copy, F6 move, F7 new folder, F8/Del delete, Shift+F6 rename, Tab switches pane), a
/// right-click OCR… for images and scanned PDFs, plus a toolbar for search, settings, Foundation mounts (add S3 / WebDAV) and their upload
/// queue. The starting folders come from the constructor, the command line (--left/--right) or
/// the last session.
/// </summary>
public sealed class MainWindow : Window
{
    private enum Side { Left, Right }

    private readonly MainViewModel _viewModel = new();
    /// <summary>
    /// Takes precedence over the --left argument and the saved left-pane folder when the starting
    /// folders are resolved in OnLoaded.
    /// </summary>
    private readonly string? _leftPathOverride;
    /// <summary>
    /// Loaded once at construction and replaced only when the settings dialog is confirmed; F3/F4,
    /// activation and delete confirmation read it.
    /// </summary>
    private UiSettings _settings = SettingsStore.Load();

    private PaneViewModel? _leftPane;
    private PaneViewModel? _rightPane;
    private readonly ListView _leftList = NewList();
    private readonly ListView _rightList = NewList();
    private readonly TextBlock _leftPath = new() { Margin = new Thickness(4, 2, 4, 2), FontWeight = FontWeights.SemiBold };
    private readonly TextBlock _rightPath = new() { Margin = new Thickness(4, 2, 4, 2), FontWeight = FontWeights.SemiBold };
    private readonly TextBlock _status = new() { Margin = new Thickness(6, 2, 6, 2) };
    /// <summary>
    /// Changed by keyboard focus, double-click and Tab; FocusedVm, OtherVm and FocusedList all
    /// derive from it.
    /// </summary>
    private Side _focused = Side.Left;

    public MainWindow() : this(null) { }

    public MainWindow(string? leftPath)
    {
        _leftPathOverride = leftPath;
        Title = "Commander";
        // A missing or too small saved size falls back to the default: a saved width of 500 gives
        // 1200. OnClosed applies the same 600×400 minimums before saving.
        Width = _settings.WindowWidth is { } w && w >= 600 ? w : 1200;
        Height = _settings.WindowHeight is { } h && h >= 400 ? h : 720;

        var toolbar = new ToolBar();
        toolbar.Items.Add(ToolButton("Find…", (_, _) => OpenSearch()));
        toolbar.Items.Add(ToolButton("Settings…", (_, _) => OpenSettings()));
        toolbar.Items.Add(new Separator());
        toolbar.Items.Add(ToolButton("Add S3 mount…", async (_, _) => await AddS3MountAsync()));
        toolbar.Items.Add(ToolButton("Add WebDAV mount…", async (_, _) => await AddWebDavMountAsync()));
        // The queue window is modeless, and each click opens a new one.
        toolbar.Items.Add(ToolButton("Upload queue…", (_, _) => new QueuePanelWindow(_viewModel) { Owner = this }.Show()));

        var panes = new Grid();
        panes.ColumnDefinitions.Add(new ColumnDefinition());
        // The 4-pixel middle column holds the splitter; the two unsized columns split the
        // remaining width equally.
        panes.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) });
        panes.ColumnDefinitions.Add(new ColumnDefinition());
        var left = PaneColumn(_leftPath, _leftList);
        var right = PaneColumn(_rightPath, _rightList);
        Grid.SetColumn(right, 2);
        var splitter = new GridSplitter { HorizontalAlignment = HorizontalAlignment.Stretch };
        Grid.SetColumn(splitter, 1);
        panes.Children.Add(left);
        panes.Children.Add(splitter);
        panes.Children.Add(right);

        var root = new DockPanel();
        DockPanel.SetDock(toolbar, Dock.Top);
        DockPanel.SetDock(_status, Dock.Bottom);
        root.Children.Add(toolbar);
        root.Children.Add(_status);
        // Added last so the panes grid fills the space left after the toolbar and the status line
        // are docked.
        root.Children.Add(panes);
        Content = root;

        _leftList.GotKeyboardFocus += (_, _) => _focused = Side.Left;
        _rightList.GotKeyboardFocus += (_, _) => _focused = Side.Right;
        // The side is set explicitly here, because ActivateFocusedAsync acts on whichever pane
        // _focused names.
        _leftList.MouseDoubleClick += async (_, _) => { _focused = Side.Left; await ActivateFocusedAsync(); };
        _rightList.MouseDoubleClick += async (_, _) => { _focused = Side.Right; await ActivateFocusedAsync(); };
        // Column header clicks bubble up from GridViewColumnHeader, so they are caught on the
        // list. The null-conditional covers clicks before OnLoaded has created the pane.
        _leftList.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler((_, e) => SortHeaderHelper.HandleHeaderClick(_leftPane?.ActiveTab, _leftList, e)));
        _rightList.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler((_, e) => SortHeaderHelper.HandleHeaderClick(_rightPane?.ActiveTab, _rightList, e)));
        _leftList.ContextMenu = ListContextMenu();
        _rightList.ContextMenu = ListContextMenu();
        // Handled at window level in the preview (tunnelling) phase, so Tab, Enter and Backspace
        // reach this code before the ListView reacts to them.
        PreviewKeyDown += OnPreviewKeyDown;
        Loaded += OnLoaded;
        Closed += OnClosed;
    }

    /// <summary>
    /// Both stay null until OnLoaded builds the panes, and they stay null for good if the transport
    /// never arrives.
    /// </summary>
    private DirectoryPaneViewModel? LeftVm => _leftPane?.ActiveTab;
    private DirectoryPaneViewModel? RightVm => _rightPane?.ActiveTab;
    private DirectoryPaneViewModel? FocusedVm => _focused == Side.Left ? LeftVm : RightVm;
    private DirectoryPaneViewModel? OtherVm => _focused == Side.Left ? RightVm : LeftVm;
    private ListView FocusedList => _focused == Side.Left ? _leftList : _rightList;

    private static ListView NewList()
    {
        var grid = new GridView();
        grid.Columns.Add(new GridViewColumn { Header = "Name", Width = 280, DisplayMemberBinding = new Binding(nameof(DirEntryRow.Name)) });
        grid.Columns.Add(new GridViewColumn { Header = "Size", Width = 90, DisplayMemberBinding = new Binding(nameof(DirEntryRow.Size)) });
        grid.Columns.Add(new GridViewColumn { Header = "Modified", Width = 140, DisplayMemberBinding = new Binding(nameof(DirEntryRow.Modified)) });
        grid.Columns.Add(new GridViewColumn { Header = "Type", Width = 110, DisplayMemberBinding = new Binding(nameof(DirEntryRow.Type)) });
        // Extended selection lets copy, move and delete work on several rows at once.
        return new ListView { View = grid, SelectionMode = SelectionMode.Extended };
    }

    private static DockPanel PaneColumn(TextBlock path, ListView list)
    {
        var panel = new DockPanel();
        DockPanel.SetDock(path, Dock.Top);
        panel.Children.Add(path);
        panel.Children.Add(list);
        return panel;
    }

    /// <summary>Right-click menu of a pane: OCR of the selected image or scanned PDF.</summary>
    private ContextMenu ListContextMenu()
    {
        var ocr = new MenuItem { Header = "OCR…" };
        ocr.Click += (_, _) =>
        {
            if (SelectedFile() is { } path) new ImageOcrDialog(path) { Owner = this }.Show();
        };
        var menu = new ContextMenu();
        menu.Items.Add(ocr);
        // Recomputed on every opening, so the item is enabled only when the current selection is a
        // file with an OCR-capable extension.
        menu.Opened += (_, _) => ocr.IsEnabled = SelectedFile() is { } p && IsOcrCandidate(p);
        return menu;
    }

    private static bool IsOcrCandidate(string path) =>
        Path.GetExtension(path).ToLowerInvariant() is ".pdf" or ".png" or ".jpg" or ".jpeg" or ".bmp" or ".tif" or ".tiff" or ".gif";

    private static Button ToolButton(string text, RoutedEventHandler onClick)
    {
        var button = new Button { Content = text, Padding = new Thickness(8, 2, 8, 2) };
        button.Click += onClick;
        return button;
    }

    // ---------------------------------------------------------------- lifecycle

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Without a transport no panes are built: the window only shows the engine status, and
        // every pane-dependent action finds null and does nothing.
        await _viewModel.InitializeAsync();
        if (_viewModel.Transport is null)
        {
            _status.Text = EngineSession.Instance.Status;
            return;
        }

        // Order of preference is the constructor argument, then --left, then the saved folder.
        // Anything empty or nonexistent falls back to the user profile.
        var leftStart = ResolveInitialPath(_leftPathOverride ?? App.LeftPathArg ?? _settings.ConsoleLeftPane?.Path);
        var rightStart = ResolveInitialPath(App.RightPathArg ?? _settings.ConsoleRightPane?.Path);
        _leftPane = new PaneViewModel(_viewModel.Transport, _viewModel.Volumes, leftStart);
        _rightPane = new PaneViewModel(_viewModel.Transport, _viewModel.Volumes, rightStart);
        Bind(_leftPane, _leftList, _leftPath);
        Bind(_rightPane, _rightList, _rightPath);

        // Each open is guarded on its own, so one unreadable folder does not stop the other pane
        // from loading. The null-forgiving operator relies on PaneViewModel creating a tab in its
        // constructor.
        try { await LeftVm!.OpenAsync(leftStart); } catch { }
        try { await RightVm!.OpenAsync(rightStart); } catch { }
        _leftList.Focus();
        // Preselects the first row so that arrow keys and Enter work at once.
        if (_leftList.Items.Count > 0) _leftList.SelectedIndex = 0;
    }

    private void Bind(PaneViewModel pane, ListView list, TextBlock path)
    {
        // Binds only the tab that is active now; the list is not rebound if another tab becomes
        // active later.
        var tab = pane.ActiveTab!;
        list.DataContext = tab;
        list.ItemsSource = tab.Entries;
        path.Text = tab.CurrentPath;
        // Both panes write to the single status line, so it shows whichever tab reported last.
        tab.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(DirectoryPaneViewModel.CurrentPath)) path.Text = tab.CurrentPath;
            else if (e.PropertyName == nameof(DirectoryPaneViewModel.Status)) _status.Text = tab.Status;
            else if (e.PropertyName is nameof(DirectoryPaneViewModel.SortColumn) or nameof(DirectoryPaneViewModel.SortDirection))
                SortHeaderHelper.UpdateSortIndicators(list, tab.SortColumn, tab.SortDirection);
        };
        // Sets the header indicators once for the tab's initial sort, before any change event
        // arrives.
        SortHeaderHelper.UpdateSortIndicators(list, tab.SortColumn, tab.SortDirection);
    }

    private static string ResolveInitialPath(string? preferred)
    {
        if (!string.IsNullOrEmpty(preferred) && Directory.Exists(preferred)) return preferred;
        return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
    }

    private async void OnClosed(object? sender, EventArgs e)
    {
        try
        {
            // The paths and size are read into locals before the settings update runs.
            var leftPath = LeftVm?.CurrentPath;
            var rightPath = RightVm?.CurrentPath;
            double width = Width, height = Height;
            SettingsStore.Update(s =>
            {
                // Empty paths leave the previously saved pane folders untouched, and a size under
                // the minimums is not saved.
                if (!string.IsNullOrEmpty(leftPath)) s.ConsoleLeftPane = new PaneSettings { Path = leftPath };
                if (!string.IsNullOrEmpty(rightPath)) s.ConsoleRightPane = new PaneSettings { Path = rightPath };
                if (width >= 600) s.WindowWidth = width;
                if (height >= 400) s.WindowHeight = height;
            });
        }
        catch { }
        // Either pane can be null if OnLoaded returned early for lack of a transport.
        foreach (var pane in new[] { _leftPane, _rightPane })
        {
            if (pane is null) continue;
            // Iterates over a copy of the tab list, and each tab's failure is swallowed so the
            // rest are still disposed.
            foreach (var tab in pane.Tabs.ToList())
            {
                try { await tab.DisposeAsync(); } catch { }
            }
        }
        try { await _viewModel.DisposeAsync(); } catch { }
    }

    // ---------------------------------------------------------------- keys

    private async void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // With Alt held, WPF reports Key.System and puts the real key in SystemKey.
        var key = e.Key == Key.System ? e.SystemKey : e.Key;
        bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
        switch (key)
        {
            case Key.Tab:
                e.Handled = true;
                _focused = _focused == Side.Left ? Side.Right : Side.Left;
                FocusedList.Focus();
                // A pane with nothing selected gets its first row selected, so keyboard use
                // continues there.
                if (FocusedList.SelectedIndex < 0 && FocusedList.Items.Count > 0) FocusedList.SelectedIndex = 0;
                break;
            case Key.Enter:
                e.Handled = true;
                await ActivateFocusedAsync();
                break;
            case Key.Back:
                e.Handled = true;
                // GetDirectoryName returns null at a drive root such as "C:\", so Backspace does
                // nothing there.
                if (FocusedVm?.CurrentPath is { } current && Path.GetDirectoryName(current) is { Length: > 0 } parent)
                    try { await FocusedVm.NavigateAsync(parent); } catch { }
                break;
            case Key.F3:
                e.Handled = true;
                if (SelectedFile() is { } viewPath) FileOpsService.OpenInViewer(viewPath, _viewModel.Transport, this);
                break;
            case Key.F4:
                e.Handled = true;
                if (SelectedFile() is { } editPath) FileOpsService.OpenInPreferredEditor(editPath, _settings, _viewModel.Transport, this);
                break;
            case Key.F5:
                e.Handled = true;
                await CopyOrMoveAsync(move: false);
                break;
            // This guarded case must come before plain F6, because the first matching case wins;
            // otherwise Shift+F6 would move instead of rename.
            case Key.F6 when shift:
                e.Handled = true;
                await RenameAsync();
                break;
            case Key.F6:
                e.Handled = true;
                await CopyOrMoveAsync(move: true);
                break;
            case Key.F7:
                e.Handled = true;
                await NewFolderAsync();
                break;
            case Key.F8:
            case Key.Delete:
                e.Handled = true;
                // Shift makes the deletion permanent; otherwise the items go to the recycle bin.
                await DeleteAsync(permanent: shift);
                break;
            case Key.F when (Keyboard.Modifiers & ModifierKeys.Control) != 0:
                e.Handled = true;
                OpenSearch();
                break;
        }
    }

    /// <summary>
    /// Gives null for directories, for the ".." row and when nothing is selected, so F3, F4 and OCR
    /// act on files only.
    /// </summary>
    private string? SelectedFile() =>
        FocusedList.SelectedItem is DirEntryRow { IsDirectory: false } row && row.Name != ".." ? row.Path : null;

    /// <summary>
    /// Drops ".." and rows without a path, so an empty array means there is nothing to copy or
    /// move.
    /// </summary>
    private string[] SelectedPaths() => FocusedList.SelectedItems.OfType<DirEntryRow>()
        .Where(r => r.Name != ".." && !string.IsNullOrEmpty(r.Path))
        .Select(r => r.Path)
        .ToArray();

    private async Task ActivateFocusedAsync()
    {
        if (FocusedList.SelectedItem is not DirEntryRow row || FocusedVm is null) return;
        if (row.IsDirectory)
        {
            // The ".." row goes to the parent of the current folder instead of to a path of its
            // own.
            var target = row.Name == ".." ? Path.GetDirectoryName(FocusedVm.CurrentPath) : row.Path;
            if (!string.IsNullOrEmpty(target))
                try { await FocusedVm.NavigateAsync(target); } catch { }
            return;
        }
        FileOpsService.ActivateFile(row.Path, _settings, _viewModel.Transport, this);
    }

    private async Task CopyOrMoveAsync(bool move)
    {
        if (FocusedVm is null || OtherVm is null) return;
        var paths = SelectedPaths();
        if (paths.Length == 0) return;
        // The dialog is prefilled with the other pane's folder, and a blank answer falls back to
        // that same folder.
        var dialog = new CopyMoveDialog(move, paths.Length, OtherVm.CurrentPath) { Owner = this };
        if (dialog.ShowDialog() != true) return;
        var destination = string.IsNullOrWhiteSpace(dialog.Destination) ? OtherVm.CurrentPath : dialog.Destination;
        if (move) await FocusedVm.MoveAsync(paths, destination, dialog.Policy);
        else await FocusedVm.CopyAsync(paths, destination, dialog.Policy);
        // The other pane is refreshed so it shows the copied or moved items.
        try { await OtherVm.RefreshAsync(); } catch { }
    }

    private async Task RenameAsync()
    {
        if (FocusedVm is null || FocusedList.SelectedItem is not DirEntryRow row || row.Name == "..") return;
        var name = InputDialog.Prompt(this, "Rename", "New name:", row.Name);
        // A blank answer or the same name after trimming is a no-op: " a.txt " for "a.txt" does
        // nothing, but "A.txt" renames because the comparison is ordinal.
        if (string.IsNullOrWhiteSpace(name) || string.Equals(name.Trim(), row.Name, StringComparison.Ordinal)) return;
        try { await FocusedVm.RenameAsync(row.Path, name.Trim()); } catch { }
    }

    private async Task NewFolderAsync()
    {
        if (FocusedVm is null) return;
        var name = InputDialog.Prompt(this, "New folder", "Folder name:", "");
        if (string.IsNullOrWhiteSpace(name)) return;
        try { await FocusedVm.CreateDirectoryAsync(name.Trim()); } catch { }
    }

    private async Task DeleteAsync(bool permanent)
    {
        if (FocusedVm is null) return;
        // All selected rows, ".." included, are passed as they are; FileOpsService confirms and
        // returns the paths to delete, or false to cancel.
        var rows = FocusedList.SelectedItems.OfType<DirEntryRow>().ToList();
        if (!FileOpsService.ConfirmAndPrepareDelete(rows, permanent, _settings, this, out var paths)) return;
        await FocusedVm.DeleteAsync(paths, recursive: true, moveToRecycleBin: !permanent);
    }

    // ---------------------------------------------------------------- toolbar

    private void OpenSearch()
    {
        // The quick search window gets a callback that opens the full search window with the typed
        // query and scopes built at that moment.
        var window = new SpotlightWindow(OnSearchResultActivated, query =>
        {
            var scopes = new List<SearchScope>();
            // The current folder becomes the first scope, and so the default one; "All volumes"
            // follows only when some volume has a path.
            if (FocusedVm?.CurrentPath is { Length: > 0 } current)
                scopes.Add(new SearchScope { DisplayName = "Current folder: " + current, Roots = new[] { current } });
            var roots = _viewModel.Volumes.Where(v => !string.IsNullOrEmpty(v.Path)).Select(v => v.Path).ToArray();
            if (roots.Length > 0) scopes.Add(new SearchScope { DisplayName = "All volumes", Roots = roots });
            var search = new SearchWindow(scopes, scopes.FirstOrDefault(), OnSearchResultActivated, null) { Owner = this };
            search.SetQuery(query);
            search.Show();
        }) { Owner = this };
        window.Show();
    }

    private async void OnSearchResultActivated(SearchResult result)
    {
        if (result is null || string.IsNullOrEmpty(result.Path) || FocusedVm is null) return;
        // A file result opens its containing folder in the focused pane rather than the file
        // itself.
        var folder = result.IsDirectory ? result.Path : Path.GetDirectoryName(result.Path);
        if (string.IsNullOrEmpty(folder)) return;
        try { await FocusedVm.NavigateAsync(folder); } catch { }
    }

    private void OpenSettings()
    {
        // The dialog works on a freshly loaded copy, and _settings is reloaded only when the
        // dialog returns true.
        var window = new SettingsWindow(SettingsStore.Load()) { Owner = this };
        if (window.ShowDialog() == true) _settings = SettingsStore.Load();
    }

    private async Task AddS3MountAsync()
    {
        // Checked before the dialog opens, so nothing is asked for when cloud mounts are
        // unavailable.
        if (!DriveReadiness.EnsureCloudMountAvailable(this)) return;
        var dialog = new AddS3MountDialog { Owner = this };
        if (dialog.ShowDialog() != true || dialog.Result is null) return;
        await AddMountAsync(dialog.Result);
    }

    private async Task AddWebDavMountAsync()
    {
        if (!DriveReadiness.EnsureCloudMountAvailable(this)) return;
        var dialog = new AddWebDavMountDialog { Owner = this };
        if (dialog.ShowDialog() != true || dialog.Result is null) return;
        await AddMountAsync(dialog.Result);
    }

    /// <summary>Sends mounts.add; the new drive appears through the volumes/mounts subscriptions.</summary>
    private async Task AddMountAsync(AddMountRequest request)
    {
        var transport = _viewModel.Transport;
        if (transport is null) return;
        try
        {
            // On success the status shows the returned mount id; any failure is logged and shown
            // in a warning box.
            var response = await transport.RequestAsync<AddMountRequest, AddMountResponse>(MountOps.Add, request);
            _status.Text = $"Mount \"{request.FriendlyName}\" added ({response.Id.Value}).";
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger()?.LogWarning("[MainWindow] mounts.add failed: " + ex.Message);
            MessageBox.Show(this, "Could not add the mount:\n\n" + ex.Message, "Add mount",
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
