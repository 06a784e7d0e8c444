/*
 * Code-behind for a tabbed file browser window that shows one folder at a time in icon, list,
 * columns or gallery view, with a sidebar of favourites, volumes, built-in entries and colour
 * tags. OnLoaded waits for MainViewModel to initialise, builds a PaneViewModel of tabs from its
 * transport and volumes, and makes the active DirectoryPaneViewModel the DataContext. Keyboard,
 * context-menu, sidebar and drag-drop handlers act on ActiveTab and on the selection of whichever
 * list is visible. Folder changes from the window go through NavigateAsync, which runs one at a
 * time and lets the newest request win. List view can expand folders inline by splicing child rows
 * into the tab's Entries, and the expanded paths are remembered. Settings are loaded at
 * construction, refreshed from SettingsBus, and written back on close with the window size, view
 * mode and tab paths.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Foundation.Shell.Ui.Tags;

namespace Foundation.Shell.Ui;

/// <summary>
/// Finder-style explorer window with icon, list, column and gallery
/// views, tabs, and a sidebar of favourites, locations and tags.
/// </summary>
public partial class FinderWindow : Window
{
    /// <summary>
    /// Exposes the one MainViewModel made with the window; its Transport and Volumes feed every
    /// tab, every column and the sidebar locations.
    /// </summary>
    public MainViewModel ViewModel => _viewModel;
    /// <summary>
    /// Null until OnLoaded has built _pane, which is why nearly every handler below checks
    /// ActiveTab before touching it.
    /// </summary>
    private DirectoryPaneViewModel ActiveTab =>
        _pane?.ActiveTab;

    /// <summary>
    /// Dependency property so XAML can bind the tab strip to the pane; the setter is private and
    /// OnLoaded assigns it once, after the PaneViewModel exists.
    /// </summary>
    public PaneViewModel Pane
    {
        get => (PaneViewModel)GetValue(PaneProperty);
        private set => SetValue(PaneProperty, value);
    }
    public static readonly DependencyProperty PaneProperty =
        DependencyProperty.Register(
            nameof(Pane),
            typeof(PaneViewModel),
            typeof(FinderWindow),
            new PropertyMetadata(null));
    /// <summary>
    /// File shown in the columns view preview column. OnColumnSelectionChanged sets it for a picked
    /// file and clears it for folders, and the icon, list and gallery switches clear it.
    /// </summary>
    public DirEntryRow PreviewEntry
    {
        get => (DirEntryRow)GetValue(PreviewEntryProperty);
        set => SetValue(PreviewEntryProperty, value);
    }
    public static readonly DependencyProperty PreviewEntryProperty =
        DependencyProperty.Register(
            nameof(PreviewEntry),
            typeof(DirEntryRow),
            typeof(FinderWindow),
            new PropertyMetadata(null, OnPreviewEntryChanged));

    /// <summary>
    /// Current gallery item. OnGalleryViewClick seeds it with the first non-".." entry of the
    /// active tab when it is still null.
    /// </summary>
    public DirEntryRow GallerySelectedEntry
    {
        get => (DirEntryRow)GetValue(GallerySelectedEntryProperty);
        set => SetValue(GallerySelectedEntryProperty, value);
    }
    public static readonly DependencyProperty GallerySelectedEntryProperty =
        DependencyProperty.Register(
            nameof(GallerySelectedEntry),
            typeof(DirEntryRow),
            typeof(FinderWindow),
            new PropertyMetadata(null));

    /// <summary>
    /// Title text for the window chrome. RefreshChromeFromActiveTab sets it from the active tab's
    /// path, while the tag and recents views set "Tag: name" or "Recents".
    /// </summary>
    public string CurrentFolderDisplay
    {
        get => (string)GetValue(CurrentFolderDisplayProperty);
        set => SetValue(CurrentFolderDisplayProperty, value);
    }
    public static readonly DependencyProperty CurrentFolderDisplayProperty =
        DependencyProperty.Register(
            nameof(CurrentFolderDisplay),
            typeof(string),
            typeof(FinderWindow),
            new PropertyMetadata(string.Empty));

    /// <summary>
    /// Footer text built by RefreshChromeFromActiveTab from item counts, selection size and free
    /// space; the tag and recents views blank it.
    /// </summary>
    public string FooterSummary
    {
        get => (string)GetValue(FooterSummaryProperty);
        set => SetValue(FooterSummaryProperty, value);
    }
    public static readonly DependencyProperty FooterSummaryProperty =
        DependencyProperty.Register(
            nameof(FooterSummary),
            typeof(string),
            typeof(FinderWindow),
            new PropertyMetadata(string.Empty));

    /// <summary>
    /// Property-changed callback for PreviewEntry: the preview column is visible exactly while an
    /// entry is set, and collapsed when it goes back to null.
    /// </summary>
    private static void OnPreviewEntryChanged(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        var win = d as FinderWindow;
        if (win == null) return;
        win.PreviewColumn.Visibility = e.NewValue != null
            ? Visibility.Visible
            : Visibility.Collapsed;
        if (e.NewValue != null)
        {
            // Deferred to Background priority so layout has measured the newly visible preview
            // column first; ScrollableWidth then includes it, and the strip ends flush at its
            // right edge.
            win.Dispatcher.BeginInvoke(new Action(() =>
            {
                win.ColumnsHost.ScrollToHorizontalOffset(win.ColumnsHost.ScrollableWidth);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
    }
    /// <summary>
    /// Sidebar favourites. SeedFavorites fills them on load, RebuildFavoritesFromSettings replaces
    /// them when settings change, and each add, remove, rename or reorder is persisted through
    /// SaveFavoritesToSettings.
    /// </summary>
    public ObservableCollection<FinderFavorite> Favorites { get; } =
        new ObservableCollection<FinderFavorite>();

    /// <summary>
    /// One entry per volume with a non-empty Path, rebuilt wholesale by SyncLocations whenever the
    /// volume list changes.
    /// </summary>
    public ObservableCollection<FinderSidebarLocation> Locations { get; } =
        new ObservableCollection<FinderSidebarLocation>();

    /// <summary>
    /// The tag palette. The same collection is the ItemsSource of the toolbar tag menu and both
    /// context tag menus, so a rebuild shows in all three.
    /// </summary>
    public ObservableCollection<FinderTag> Tags { get; } =
        new ObservableCollection<FinderTag>();

    /// <summary>
    /// Fixed sidebar entries filled by SeedBuiltInSidebarEntries; Recents lives here and is
    /// highlighted while its listing is shown.
    /// </summary>
    public ObservableCollection<FinderSidebarSpecialEntry> BuiltInFavorites { get; } =
        new ObservableCollection<FinderSidebarSpecialEntry>();

    /// <summary>
    /// Fixed Network and Trash entries; clicking them starts the system shell rather than changing
    /// this window's listing.
    /// </summary>
    public ObservableCollection<FinderSidebarSpecialEntry> BuiltInLocations { get; } =
        new ObservableCollection<FinderSidebarSpecialEntry>();

    /// <summary>
    /// Loaded by the field initialiser, which runs before the constructor body, so
    /// ApplyWindowGeometry can read it. Later replaced by SeedFavorites' reload and by each
    /// SettingsBus snapshot.
    /// </summary>
    private UiSettings _settings = SettingsStore.Load();
    /// <summary>
    /// Single-slot gate so only one NavigateAsync call at a time can open a folder on the active
    /// tab.
    /// </summary>
    private readonly SemaphoreSlim _navGate = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Parameterless constructor forwards a null path, so ResolveInitialPath falls back to the
    /// saved pane path, then the user profile.
    /// </summary>
    public FinderWindow() : this((string?)null)
    {
    }

    /// <summary>
    /// Created with the window but initialised asynchronously in OnLoaded; it owns the transport
    /// and volumes and is disposed last in OnClosed.
    /// </summary>
    private readonly MainViewModel _viewModel = new MainViewModel();
    /// <summary>
    /// Folders the user opened inline in list view. Case-insensitive, so "C:\Data" and "c:\data"
    /// count as one entry. Persisted through SaveExpandedPaths.
    /// </summary>
    private readonly HashSet<string> _expandedPaths =
        new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// One DirectoryPaneViewModel per column in columns view, leftmost first. These are separate
    /// from the tabs and are disposed on every view switch and tab change.
    /// </summary>
    public ObservableCollection<DirectoryPaneViewModel> Columns { get; } =
        new ObservableCollection<DirectoryPaneViewModel>();

    /// <summary>
    /// The constructor only wires events and geometry. The pane, the sidebar and the listing are
    /// built in OnLoaded because they need the view model's async initialisation.
    /// </summary>
    public FinderWindow(string? initialPath)
    {
        InitializeComponent();
        _initialPathOverride = initialPath;
        // Applied before the window is shown, so it opens at the saved size rather than resizing
        // visibly.
        ApplyWindowGeometry();
        Loaded += OnLoaded;
        Closed += OnClosed;
        PreviewKeyDown += OnWindowPreviewKeyDown;
        // Apply rounded-corner chrome after the HWND exists, then once
        // more on Loaded to catch the re-create when the window is shown.
        SourceInitialized += (_, _) => WindowChrome.SetRoundedCorners(this, rounded: true);
        // The Loaded pass applies the corners at once and again at Loaded priority; the extra
        // dispatch runs after other Loaded-priority work that is already queued.
        Loaded += (_, _) =>
        {
            WindowChrome.SetRoundedCorners(this, rounded: true);
            Dispatcher.BeginInvoke(
                new Action(() => WindowChrome.SetRoundedCorners(this, rounded: true)),
                System.Windows.Threading.DispatcherPriority.Loaded);
        };
    }

    private void OnTrafficCloseClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void OnTrafficMinimizeClick(object sender, RoutedEventArgs e)
    {
        WindowState = WindowState.Minimized;
    }

    private void OnTrafficMaximizeClick(object sender, RoutedEventArgs e)
    {
        // Toggles between maximised and normal. A minimised window also goes to maximised, because
        // only Maximized maps to Normal.
        WindowState = WindowState == WindowState.Maximized
            ? WindowState.Normal
            : WindowState.Maximized;
    }

    /// <summary>
    /// Saved sizes below 600 wide or 400 tall are ignored and the XAML size stays, so a saved width
    /// of 450 changes nothing. OnClosed only saves values that pass the same limits.
    /// </summary>
    private void ApplyWindowGeometry()
    {
        if (_settings == null) return;
        if (_settings.WindowWidth.HasValue && _settings.WindowWidth.Value >= 600)
        {
            this.Width = _settings.WindowWidth.Value;
        }
        if (_settings.WindowHeight.HasValue && _settings.WindowHeight.Value >= 400)
        {
            this.Height = _settings.WindowHeight.Value;
        }
    }

    /// <summary>
    /// One pass that attaches OverlayScrollBars to each ScrollViewer present at that moment.
    /// OnLoaded queues it at Loaded priority so control templates have produced their
    /// ScrollViewers.
    /// </summary>
    private void WireOverlayScrollBars()
    {
        foreach (var sv in EnumerateDescendants<ScrollViewer>(this))
        {
            OverlayScrollBars.Attach(sv);
        }
    }

    /// <summary>
    /// Lazy, depth-first, pre-order walk of the visual tree. A matching node is yielded before its
    /// own descendants, so nested Ts inside a T are returned as well.
    /// </summary>
    private static IEnumerable<T> EnumerateDescendants<T>(DependencyObject root)
        where T : DependencyObject
    {
        int n = System.Windows.Media.VisualTreeHelper.GetChildrenCount(root);
        for (int i = 0; i < n; i++)
        {
            var child = System.Windows.Media.VisualTreeHelper.GetChild(root, i);
            if (child is T t) yield return t;
            foreach (var g in EnumerateDescendants<T>(child))
                yield return g;
        }
    }

    /// <summary>
    /// Tunnelling handler, so it sees keys before the focused list does. The Ctrl+Shift chords must
    /// be tested before the final switch, which only runs for exactly Control.
    /// </summary>
    private async void OnWindowPreviewKeyDown(object? sender, KeyEventArgs e)
    {
        // If the focus is in a text editor (rename box, address bar) let
        // it have its keystrokes. Same for Find / Replace fields etc.
        if (Keyboard.FocusedElement is TextBox) return;

        // Ctrl/Cmd+Shift+N -> new folder in the current pane.
        if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift)
            && e.Key == Key.N)
        {
            // Marked handled before the await, because WPF reads Handled when the handler first
            // returns, not when the async work finishes.
            e.Handled = true;
            await NewFolderFlowAsync();
            return;
        }
        // Ctrl/Cmd+Shift+F -> open the advanced search window.
        if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift)
            && e.Key == Key.F)
        {
            e.Handled = true;
            OpenSearchWindow();
            return;
        }
        // Ctrl/Cmd+Shift+Tab -> previous tab.
        if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift)
            && e.Key == Key.Tab)
        {
            e.Handled = true;
            _pane?.CycleTab(-1);
            return;
        }
        // Ctrl/Cmd+L opens the address bar.
        if (Keyboard.Modifiers == (ModifierKeys.Control)
            && e.Key == Key.L)
        {
            e.Handled = true;
            ShowAddressBar();
            return;
        }
        // Cmd+1/2/3/4 view switch (Ctrl on Windows).
        if (Keyboard.Modifiers != ModifierKeys.Control) return;
        // Only exactly Control reaches this switch, so Ctrl+Shift+T or Ctrl+Alt+digit fall through
        // unhandled.
        switch (e.Key)
        {
            case Key.D1: case Key.NumPad1:
                OnIconViewClick(this, e); e.Handled = true; break;
            case Key.D2: case Key.NumPad2:
                OnListViewClick(this, e); e.Handled = true; break;
            case Key.D3: case Key.NumPad3:
                OnColumnsViewClick(this, e); e.Handled = true; break;
            case Key.D4: case Key.NumPad4:
                OnGalleryViewClick(this, e); e.Handled = true; break;
            // Ctrl+T opens a new tab that duplicates the active tab's folder, through
            // OpenNewTabAsync.
            case Key.T:
                e.Handled = true;
                await OpenNewTabAsync();
                break;
            // Ctrl+W only closes when more than one tab exists, so the last tab can never be
            // closed this way.
            case Key.W:
                e.Handled = true;
                if (_pane != null && _pane.HasMultipleTabs)
                    _pane.CloseActiveTab();
                break;
            // Ctrl+Tab moves forward; Ctrl+Shift+Tab is caught above and cycles with -1.
            case Key.Tab:
                e.Handled = true;
                _pane?.CycleTab(+1);
                break;
        }
    }

    /// <summary>
    /// The list view wins over the icon view. In columns or gallery view this is null, so rename,
    /// delete, quick look, share and tag commands that read it do nothing there.
    /// </summary>
    private ListView? ActiveItemsView =>
        ListView.Visibility == Visibility.Visible ? ListView :
        IconView.Visibility == Visibility.Visible ? IconView : null;

    /// <summary>
    /// Blank or cancelled input stops the flow. The name is trimmed before CreateDirectoryAsync,
    /// and any failure from that call is swallowed.
    /// </summary>
    private async Task NewFolderFlowAsync()
    {
        var tab = ActiveTab;
        if (tab == null) return;
        var name = InputDialog.Prompt(this, "New folder", "Folder name:", string.Empty);
        if (string.IsNullOrWhiteSpace(name)) return;
        try { await tab.CreateDirectoryAsync(name.Trim()); }
        catch { /* best-effort */ }
    }

    /// <summary>
    /// Starts an inline rename by setting IsRenaming. The row template then shows the rename
    /// TextBox, whose visibility change reaches OnRenameBoxVisibleChanged. The ".." row is never
    /// renamed.
    /// </summary>
    private Task RenameSelectedFlowAsync()
    {
        if (ActiveItemsView?.SelectedItem is not DirEntryRow row) return Task.CompletedTask;
        if (row.Name == "..") return Task.CompletedTask;
        row.IsRenaming = true;
        return Task.CompletedTask;
    }

    private async void OnRenameBoxVisibleChanged(
        object sender,
        DependencyPropertyChangedEventArgs e)
    {
        if (sender is not TextBox tb) return;
        if (!tb.IsVisible) return;
        // Land focus on the rename box and select the basename so the user
        // can start typing immediately.
        await Dispatcher.BeginInvoke(new Action(() =>
        {
            // Runs at Loaded priority so the TextBox that has just become visible is laid out and
            // can take focus.
            tb.Focus();
            Keyboard.Focus(tb);
            // Selects the text before the last dot: "report.final.pdf" selects "report.final". A
            // dot at index 0, as in ".gitignore", or no dot at all selects the whole name.
            int dot = (tb.Text ?? string.Empty).LastIndexOf('.');
            if (dot > 0) tb.Select(0, dot);
            else tb.SelectAll();
        }), System.Windows.Threading.DispatcherPriority.Loaded);
    }

    /// <summary>
    /// Enter commits and Escape cancels; all other keys go to the TextBox itself.
    /// </summary>
    private async void OnRenameBoxKeyDown(object sender, KeyEventArgs e)
    {
        if (sender is not TextBox tb) return;
        if (e.Key == Key.Enter)
        {
            e.Handled = true;
            await CommitInlineRenameAsync(tb);
        }
        else if (e.Key == Key.Escape)
        {
            e.Handled = true;
            CancelInlineRename(tb);
        }
    }

    /// <summary>
    /// Commits when focus leaves the box. Enter and Escape clear IsRenaming first, so the LostFocus
    /// raised by refocusing the list does nothing.
    /// </summary>
    private async void OnRenameBoxLostFocus(object sender, RoutedEventArgs e)
    {
        if (sender is not TextBox tb) return;
        if (tb.DataContext is not DirEntryRow row) return;
        if (!row.IsRenaming) return;   // already committed/cancelled
        await CommitInlineRenameAsync(tb);
    }

    /// <summary>
    /// IsRenaming is cleared before any await, so the LostFocus that follows refocusing cannot
    /// start a second commit. An empty or unchanged name only restores the selection and focus;
    /// otherwise RenameAsync gets the old full path and the new name.
    /// </summary>
    private async Task CommitInlineRenameAsync(TextBox tb)
    {
        if (tb.DataContext is not DirEntryRow row) return;
        var src = row.Path!;
        var newName = (tb.Text ?? string.Empty).Trim();
        row.IsRenaming = false;
        var list = ActiveItemsView;
        if (string.IsNullOrEmpty(newName) || newName == row.Name)
        {
            if (list != null)
            {
                list.SelectedItem = row;
                list.ScrollIntoView(row);
                list.Focus();
            }
            return;
        }
        if (ActiveTab != null)
        {
            try { await ActiveTab.RenameAsync(src, newName); }
            catch { /* best-effort */ }
        }
        list?.Focus();
    }

    private void CancelInlineRename(TextBox tb)
    {
        // Escape restores the original name. Same "swap to read-only"
        // path as a successful commit but with no rename call.
        if (tb.DataContext is DirEntryRow row) row.IsRenaming = false;
        // Focus returns to the visible list so keyboard navigation goes on from the row.
        ActiveItemsView?.Focus();
    }

    /// <summary>
    /// All selected rows go to FileOpsService.ConfirmAndPrepareDelete, which decides whether to
    /// proceed and yields the paths. Deletion is recursive, and only a non-permanent delete goes to
    /// the recycle bin.
    /// </summary>
    private async Task DeleteSelectedFlowAsync(bool permanent)
    {
        var list = ActiveItemsView;
        if (ActiveTab == null || list == null) return;
        var selected = list.SelectedItems.OfType<DirEntryRow>().ToList();
        if (!FileOpsService.ConfirmAndPrepareDelete(selected, permanent, _settings, this, out var paths))
            return;
        try { await ActiveTab.DeleteAsync(paths, recursive: true, moveToRecycleBin: !permanent); }
        catch { /* best-effort */ }
    }

    /// <summary>
    /// Opens only the primary SelectedItem, not every row of a multi-selection.
    /// </summary>
    private async void OnCtxOpen(object sender, RoutedEventArgs e)
    {
        if (ActiveItemsView?.SelectedItem is DirEntryRow row)
            await ActivateRowAsync(row);
    }

    private async void OnCtxRename(object sender, RoutedEventArgs e)
    {
        await RenameSelectedFlowAsync();
    }

    /// <summary>
    /// Context-menu entry point: opens <see cref="BulkRenameDialog"/>
    /// against the current selection. Filters out ".." navigation
    /// row before hand-off so the dialog only sees real items.
    /// </summary>
    private void OnCtxBulkRename(object sender, RoutedEventArgs e)
    {
        // The ".." filtering happens in OpenBulkRename, which the Ctrl+Shift+R key path uses as
        // well.
        OpenBulkRename();
    }

    /// <summary>
    /// When no list view is visible, selected stays null and is passed on as it is, together with
    /// the active tab, to BulkRenameDialog.Run.
    /// </summary>
    private void OpenBulkRename()
    {
        var list = ActiveItemsView;
        var selected = list?.SelectedItems.OfType<DirEntryRow>()
            .Where(r => r != null && r.Name != "..")
            .ToList();
        BulkRenameDialog.Run(this, selected, ActiveTab);
    }

    /// <summary>
    /// Passed to CustomCommandUi.TryRunHotkey as a method group rather than a built value.
    /// Directory is an empty string without a tab, and Selection holds only full paths of real
    /// rows.
    /// </summary>
    private CommandContext BuildCommandContext()
    {
        var list = ActiveItemsView;
        var tab = ActiveTab;
        var sel = (list?.SelectedItems ?? Array.Empty<object>())
            .OfType<DirEntryRow>()
            .Where(r => r != null && r.Name != ".." && !string.IsNullOrEmpty(r.Path))
            .Select(r => r.Path!)
            .ToList();
        return new CommandContext
        {
            Directory = tab?.CurrentPath ?? string.Empty,
            Selection = sel
        };
    }

    private void OnCtxShowHidden(object sender, RoutedEventArgs e)
    {
        ToggleHiddenFiles();
    }

    /// <summary>
    /// The new value is the inverse of the active tab's flag, or true when there is no tab. It is
    /// applied to every tab so all tabs agree, then persisted.
    /// </summary>
    private void ToggleHiddenFiles()
    {
        bool show = !(ActiveTab?.ShowHiddenFiles ?? false);
        if (_pane?.Tabs != null)
        {
            foreach (var tab in _pane.Tabs)
                tab.ShowHiddenFiles = show;
        }
        SettingsStore.Update(s => s.ShowHiddenFiles = show);
    }

    private async void OnCtxDelete(object sender, RoutedEventArgs e)
    {
        await DeleteSelectedFlowAsync(permanent: false);
    }

    private async void OnCtxNewFolder(object sender, RoutedEventArgs e)
    {
        await NewFolderFlowAsync();
    }

    private void OnSearchChipClick(object sender, RoutedEventArgs e)
    {
        OpenSearchWindow();
    }

    /// <summary>
    /// The scopes are ordered with the current folder first, so the default scope is the current
    /// folder when there is one, else "All volumes", else null. The search window is modeless and
    /// owned by this one.
    /// </summary>
    private void OpenSearchWindow()
    {
        if (_viewModel == null) return;
        // Build a sensible default scope: current directory + every
        // mounted volume.
        var scopes = new List<SearchScope>();
        // Only volumes with a non-empty Path are gathered into the "All volumes" scope.
        var currentPath = this.ActiveTab?.CurrentPath;
        if (!string.IsNullOrEmpty(currentPath))
            scopes.Add(new SearchScope { DisplayName = "Current folder: " + currentPath, Roots = new[] { currentPath } });

        var volumeRoots = new List<string>();
        foreach (var v in _viewModel.Volumes)
        {
            if (v is VolumeRow vr && !string.IsNullOrEmpty(vr.Path))
                volumeRoots.Add(vr.Path);
        }
        if (volumeRoots.Count > 0)
            scopes.Add(new SearchScope { DisplayName = "All volumes", Roots = volumeRoots.ToArray() });

        var defaultScope = scopes.Count > 0 ? scopes[0] : null;

        var win = new SearchWindow(
            scopes,
            defaultScope,
            onResultActivated: OnSearchResultActivated,
            onReindexRequested: null)
        {
            Owner = this,
        };
        win.Show();
    }

    /// <summary>
    /// Callback from the search window. It calls the tab's own NavigateAsync, not this window's, so
    /// the navigation gate, tag-filter exit and recents list are not involved.
    /// </summary>
    private async void OnSearchResultActivated(SearchResult r)
    {
        if (r == null || string.IsNullOrEmpty(r.Path)) return;
        var dir = ActiveTab;
        if (dir == null) return;
        // For directory hits: navigate into them. For file hits:
        // navigate to the parent folder.
        string target;
        // A file whose path has no parent directory name ends the handler without navigating.
        if (r.IsDirectory)
            target = r.Path;
        else
        {
            var parent = System.IO.Path.GetDirectoryName(r.Path);
            if (string.IsNullOrEmpty(parent)) return;
            target = parent;
        }
        try { await dir.NavigateAsync(target); }
        catch { /* best-effort */ }
    }

    /// <summary>
    /// Prefilled with the current path. The input is trimmed, and a path that is not an existing
    /// directory is ignored without a message.
    /// </summary>
    private async void ShowAddressBar()
    {
        var tab = ActiveTab;
        if (tab == null) return;
        var path = InputDialog.Prompt(this, "Go to folder", "Folder path:", tab.CurrentPath ?? string.Empty);
        if (string.IsNullOrWhiteSpace(path)) return;
        path = path.Trim();
        if (System.IO.Directory.Exists(path))
            await NavigateAsync(path);
    }
    /// <summary>
    /// The static event subscriptions are removed first, so SettingsBus and TagAssignmentIndex no
    /// longer hold delegates pointing at the closed window.
    /// </summary>
    private async void OnClosed(object sender, EventArgs e)
    {
        if (_settingsChangedHandler != null)
        {
            SettingsBus.Changed -= _settingsChangedHandler;
            _settingsChangedHandler = null;
        }
        if (_tagAssignmentsChangedHandler != null)
        {
            Foundation.Shell.Ui.Tags.TagAssignmentIndex.AssignmentsChanged -=
                _tagAssignmentsChangedHandler;
            _tagAssignmentsChangedHandler = null;
        }
        try
        {
            // The recents list is only kept in memory by PushRecent during the session; this is
            // where it is written to the store.
            if (ActiveTab != null && !string.IsNullOrEmpty(ActiveTab.CurrentPath))
            {
                _settings.FinderPane = new PaneSettings
                {
                    Path = ActiveTab.CurrentPath,
                    BackgroundTabPaths = CollectBackgroundTabPaths()
                };
                var recents = _settings.FinderRecentPaths;
                SettingsStore.Update(s => s.FinderRecentPaths = recents);
            }
            // Only sizes that pass the ApplyWindowGeometry limits are saved, so a window shrunk
            // below 600 by 400 keeps the earlier saved size.
            _settings.FinderViewMode = CurrentViewMode();
            if (this.Width >= 600) _settings.WindowWidth = this.Width;
            if (this.Height >= 400) _settings.WindowHeight = this.Height;
            // Copied into locals so the Update lambda writes these exact values into whatever
            // settings object SettingsStore hands it.
            var finderPane = _settings.FinderPane;
            var finderView = _settings.FinderViewMode;
            var width = _settings.WindowWidth;
            var height = _settings.WindowHeight;
            SettingsStore.Update(s =>
            {
                s.FinderPane = finderPane;
                s.FinderViewMode = finderView;
                if (width.HasValue) s.WindowWidth = width;
                if (height.HasValue) s.WindowHeight = height;
            });
        }
        catch { /* best-effort */ }
        // Tear down column controllers explicitly + unbind active-tab watcher.
        DisposeColumns();
        // Unhooked from the same instances that OnLoaded and OnPanePropertyChanged subscribed to.
        if (ActiveTab != null)
            ActiveTab.PropertyChanged -= OnActiveTabPropertyChanged;
        if (_pane != null)
            _pane.PropertyChanged -= OnPanePropertyChanged;
        // The main view model is disposed last, after the columns and tabs built on its transport
        // have been released.
        try { await _viewModel.DisposeAsync(); }
        catch { /* best-effort */ }
    }

    /// <summary>
    /// The order matters: the pane needs Transport and Volumes from InitializeAsync, and if there
    /// is no transport the window stays empty. The active tab is recorded in _activeTabSubscribed
    /// so a later tab switch can unhook it.
    /// </summary>
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        await _viewModel.InitializeAsync();
        if (_viewModel.Transport == null) return;
        var initial = ResolveInitialPath();
        _pane = new PaneViewModel(_viewModel.Transport, _viewModel.Volumes, initial);
        _pane.PropertyChanged += OnPanePropertyChanged;
        _pane.Tabs.CollectionChanged += OnPaneTabsChanged;
        Pane = _pane;
        DataContext = ActiveTab;
        _activeTabSubscribed = ActiveTab;
        if (ActiveTab != null)
        {
            ActiveTab.PropertyChanged += OnActiveTabPropertyChanged;
            // The first tab opens the resolved start folder before the sidebar and the views are
            // wired.
            await ActiveTab.OpenAsync(initial);
        }
        // A class-level ButtonBase.Click handler on the tab strip catches the close buttons inside
        // tab items, which OnTabListButtonClick reads from OriginalSource.
        TabList.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(OnTabListButtonClick));
        Dispatcher.BeginInvoke(new Action(WireOverlayScrollBars), System.Windows.Threading.DispatcherPriority.Loaded);
        SeedFavorites();
        SeedTags();
        TagToolbarMenu.ItemsSource = Tags;
        CtxTagsA.ItemsSource = Tags;
        CtxTagsB.ItemsSource = Tags;
        // The handlers are stored in fields so OnClosed can remove the same delegate instances it
        // added.
        _settingsChangedHandler = fresh => OnSettingsBusChanged(fresh);
        SettingsBus.Changed += _settingsChangedHandler;
        _tagAssignmentsChangedHandler = _affectedPaths =>
            OnTagAssignmentsChanged(_affectedPaths);
        Foundation.Shell.Ui.Tags.TagAssignmentIndex.AssignmentsChanged +=
            _tagAssignmentsChangedHandler;
        SeedBuiltInSidebarEntries();
        SyncLocations();
        // Each change in the volume list rebuilds the sidebar Locations.
        _viewModel.Volumes.CollectionChanged += (_, _) => SyncLocations();
        RefreshSidebarActiveStates();
        RefreshChromeFromActiveTab();
        UpdateNavButtons();
        UpdateTabStripVisibility();
        RefreshListSortIndicators();
        // Group styles are installed from window resources, replacing any set in XAML.
        IconView.GroupStyle.Clear();
        IconView.GroupStyle.Add((GroupStyle)FindResource("FinderIconGroupStyle"));
        ListView.GroupStyle.Clear();
        ListView.GroupStyle.Add((GroupStyle)FindResource("FinderListGroupStyle"));
        // The remembered expansions load before the debounce timer and HookActiveTabEntries exist,
        // so the first burst of entry changes can re-expand them.
        if (_settings?.FinderExpandedPaths != null)
        {
            foreach (var p in _settings.FinderExpandedPaths)
            {
                if (!string.IsNullOrEmpty(p)) _expandedPaths.Add(p);
            }
        }
        // A 150 ms timer that each tick stops at once, so it fires a single time per burst of
        // Entries changes.
        _autoExpandDebounce = new System.Windows.Threading.DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(150)
        };
        _autoExpandDebounce.Tick += (_, _) =>
        {
            _autoExpandDebounce!.Stop();
            try { InstallTreeSortComparer(); } catch { /* best-effort */ }
            try { AutoExpandRemembered(); } catch { /* best-effort */ }
        };
        // Hooks the Entries collection and installs the tree comparer and ".." filter on its
        // default view.
        HookActiveTabEntries(ActiveTab);
        // Restores the saved view mode; Icon when settings hold none.
        ApplyViewMode(_settings?.FinderViewMode ?? FinderViewMode.Icon);
        // Install the column-toggle binder after the initial view is
        // selected (above).
        _columnBinder = ColumnVisibilityBinder.Attach(_pane, ListView);
        // Background tabs come back only when no explicit start path was given; the saved active
        // path was already opened above.
        if (_initialPathOverride == null && _settings?.FinderPane?.BackgroundTabPaths != null)
        {
            await RestoreBackgroundTabsAsync(_settings.FinderPane.BackgroundTabPaths);
            UpdateTabStripVisibility();
        }
        // Land keyboard focus in the active pane's items so the user
        // can navigate immediately; selection-driven gestures (Return
        // to enter the selected entry) work without a click first.
        FocusActiveView();
    }

    private void OnPaneTabsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateTabStripVisibility();
    }

    /// <summary>
    /// The view handlers ignore their event arguments, so null is passed for them.
    /// </summary>
    private void ApplyViewMode(FinderViewMode mode)
    {
        switch (mode)
        {
            case FinderViewMode.List: OnListViewClick(this, null!); break;
            case FinderViewMode.Columns: OnColumnsViewClick(this, null!); break;
            case FinderViewMode.Gallery: OnGalleryViewClick(this, null!); break;
            default: OnIconViewClick(this, null!); break;
        }
    }

    /// <summary>
    /// Checked in the order Gallery, Columns, List; anything else counts as Icon. OnClosed saves
    /// this value.
    /// </summary>
    private FinderViewMode CurrentViewMode()
    {
        if (GalleryHost.Visibility == Visibility.Visible) return FinderViewMode.Gallery;
        if (ColumnsHost.Visibility == Visibility.Visible) return FinderViewMode.Columns;
        if (ListView.Visibility == Visibility.Visible) return FinderViewMode.List;
        return FinderViewMode.Icon;
    }

    /// <summary>
    /// Selects the first item when nothing is selected, so arrow keys and Return act without a
    /// click.
    /// </summary>
    private void FocusActiveView()
    {
        if (GalleryHost.Visibility == Visibility.Visible)
        {
            GalleryFilmstrip.Focus();
            if (GalleryFilmstrip.Items.Count > 0 && GalleryFilmstrip.SelectedItem == null)
                GalleryFilmstrip.SelectedIndex = 0;
            return;
        }
        if (ColumnsHost.Visibility == Visibility.Visible)
        {
            ColumnsHost.Focus();
            return;
        }
        var view = ListView.Visibility == Visibility.Visible ? ListView : IconView;
        view.Focus();
        if (view.Items.Count > 0 && view.SelectedItem == null)
            view.SelectedIndex = 0;
    }

    /// <summary>
    /// Only ActiveTab changes matter. The old tab is unhooked through _activeTabSubscribed because
    /// ActiveTab already returns the new tab here.
    /// </summary>
    private void OnPanePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(PaneViewModel.ActiveTab)) return;
        if (_activeTabSubscribed != null)
            _activeTabSubscribed.PropertyChanged -= OnActiveTabPropertyChanged;
        _activeTabSubscribed = ActiveTab;
        DataContext = ActiveTab;
        if (ActiveTab != null)
            ActiveTab.PropertyChanged += OnActiveTabPropertyChanged;
        RefreshChromeFromActiveTab();
        UpdateNavButtons();
        RefreshSidebarActiveStates();
        RefreshListSortIndicators();
        HookActiveTabEntries(ActiveTab);
        // Column view: switching tabs drops the existing columns so the
        // new tab starts fresh.
        if (ColumnsHost.Visibility == Visibility.Visible)
        {
            // Columns view rebuilds its strip from the new tab's folder.
            DisposeColumns();
            _ = OpenColumnAsync(ActiveTab?.CurrentPath ?? ResolveInitialPath());
        }
    }

    /// <summary>
    /// Maps each tab property to the chrome it affects. Path changes also move the sidebar
    /// highlight, and sort or grouping changes rebuild the tree.
    /// </summary>
    private void OnActiveTabPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(DirectoryPaneViewModel.CurrentPath):
                RefreshChromeFromActiveTab();
                RefreshSidebarActiveStates();
                break;
            case nameof(DirectoryPaneViewModel.Entries):
                RefreshChromeFromActiveTab();
                break;
            case nameof(DirectoryPaneViewModel.CanGoBack):
            case nameof(DirectoryPaneViewModel.CanGoForward):
                UpdateNavButtons();
                break;
            case nameof(DirectoryPaneViewModel.SortColumn):
            case nameof(DirectoryPaneViewModel.SortDirection):
                // The comparer copies the sort column, direction and grouping when it is built, so
                // each change needs a new one; expanded children are dropped first so they are not
                // sorted as roots.
                DiscardTreeState();
                InstallTreeSortComparer();
                break;
            case nameof(DirectoryPaneViewModel.Grouping):
                DiscardTreeState();
                InstallTreeSortComparer();
                break;
        }
    }

    /// <summary>
    /// Sort and group changes reset the tree to the root level and
    /// forget the remembered expansions, so inline children never end
    /// up under a freshly-sorted parent in the wrong place.
    /// </summary>
    private void DiscardTreeState()
    {
        // Does nothing when no folder is remembered; otherwise it flattens the tree, forgets every
        // path and saves the empty set.
        if (_expandedPaths.Count == 0) return;
        CollapseAllExpandedRows();
        _expandedPaths.Clear();
        SaveExpandedPaths();
    }

    /// <summary>
    /// Without a tab both texts are blanked. Otherwise the footer is built in segments joined by "
    /// · ", for example "12 items · 1.5 KB · 20 GB free".
    /// </summary>
    private void RefreshChromeFromActiveTab()
    {
        var tab = ActiveTab;
        if (tab == null)
        {
            CurrentFolderDisplay = string.Empty;
            FooterSummary = string.Empty;
            return;
        }
        var path = tab.CurrentPath ?? string.Empty;
        CurrentFolderDisplay = DisplayNameForPath(path);
        // The total counts every row in Entries, including inline-expanded children and any ".."
        // row, even though the view hides ".." from display.
        int total = tab.Entries?.Count ?? 0;
        var view = ActiveItemsView;
        int sel = view?.SelectedItems?.Count ?? 0;
        string itemsSegment;
        string? sizeSegment;
        // Two or more selected: only file sizes of zero or more are added, folders are skipped,
        // and the free-space segment is left off. Two files of 1500 and 2600 bytes among 12 rows
        // give "2 of 12 selected · 4 KB".
        if (sel >= 2)
        {
            long totalBytes = 0;
            foreach (var item in view!.SelectedItems)
            {
                if (item is DirEntryRow r && !r.IsDirectory && r.SizeBytes >= 0)
                    totalBytes += r.SizeBytes;
            }
            itemsSegment = $"{sel} of {total} selected";
            sizeSegment = totalBytes > 0 ? FormatSize(totalBytes) : null;
        }
        else if (sel == 1 && view?.SelectedItem is DirEntryRow one && !one.IsDirectory)
        {
            // A single selected file adds its own size; a single selected folder falls to the
            // plain item count below.
            itemsSegment = total == 1 ? "1 item" : $"{total} items";
            sizeSegment = one.SizeBytes >= 0 ? FormatSize(one.SizeBytes) : null;
        }
        else
        {
            itemsSegment = total == 1 ? "1 item" : $"{total} items";
            sizeSegment = null;
        }

        // Append free-space hint if we can match the current path against
        // a known volume; otherwise leave the summary alone.
        var free = FreeSpaceForPath(path);
        // The free space comes from the best-matching volume's Free text; an unknown volume leaves
        // it out.
        var summary = itemsSegment;
        if (!string.IsNullOrEmpty(sizeSegment))
            summary = summary + " · " + sizeSegment;
        if (sel < 2 && !string.IsNullOrEmpty(free))
            summary = summary + " · " + free + " free";
        FooterSummary = summary;
    }

    /// <summary>
    /// Human-readable byte size used by the footer's size segment.
    /// </summary>
    private static string FormatSize(long bytes)
    {
        // Divides by 1024 until the value is below 1024 or PB is reached, then shows at most one
        // decimal: 1536 gives "1.5 KB", 1023 gives "1023 B", 1048576 gives "1 MB". A negative
        // input returns an empty string.
        if (bytes < 0) return string.Empty;
        string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
        double value = bytes;
        int i = 0;
        while (value >= 1024 && i < units.Length - 1)
        {
            value /= 1024;
            i++;
        }
        return $"{value:0.#} {units[i]}";
    }

    private string DisplayNameForPath(string path)
    {
        if (string.IsNullOrEmpty(path)) return string.Empty;
        try
        {
            // Trailing separators are trimmed first, so "C:\Users\Docs\" gives "Docs".
            var trimmed = path.TrimEnd('\\', '/');
            if (string.IsNullOrEmpty(trimmed) || trimmed.EndsWith(":"))
            {
                // Top-level: show the volume display name when known.
                var vol = MatchVolume(path);
                // A drive root such as "C:\" trims to "C:", so the matching volume's display name
                // is shown, or the raw path when no volume matches.
                return vol?.DisplayName ?? path;
            }
            return System.IO.Path.GetFileName(trimmed);
        }
        catch { return path; }
    }

    private string FreeSpaceForPath(string path)
    {
        // Empty when no volume matches, which makes RefreshChromeFromActiveTab leave out the
        // free-space segment.
        var vol = MatchVolume(path);
        return vol?.Free ?? string.Empty;
    }

    /// <summary>
    /// Longest-prefix match, ignoring case. With volumes "C:\" and "C:\Mount\Data\", the path
    /// "C:\Mount\Data\x" picks the second. The test is a plain StartsWith, not split by separators.
    /// </summary>
    private VolumeRow? MatchVolume(string path)
    {
        if (string.IsNullOrEmpty(path) || _viewModel?.Volumes == null) return null;
        VolumeRow? best = null;
        int longest = -1;
        foreach (var v in _viewModel.Volumes)
        {
            if (v?.Path is not string vp || string.IsNullOrEmpty(vp)) continue;
            if (path.StartsWith(vp, StringComparison.OrdinalIgnoreCase) && vp.Length > longest)
            {
                best = v;
                longest = vp.Length;
            }
        }
        return best;
    }

    private void UpdateNavButtons()
    {
        var tab = ActiveTab;
        // Both buttons are disabled while there is no active tab.
        BackButton.IsEnabled = tab?.CanGoBack ?? false;
        ForwardButton.IsEnabled = tab?.CanGoForward ?? false;
    }

    /// <summary>
    /// Reapplies the view-mode toggle highlight: only one of the four
    /// view buttons stays filled at a time, matching Finder's segmented
    /// control behaviour.
    /// </summary>
    private void UpdateViewModeChrome()
    {
        // Reads the four visibilities, so each view switch calls it after setting them. The active
        // view's button gets the subtle accent brush.
        var subtle = (Brush)FindResource("Brush.Accent.Subtle");
        var transparent = Brushes.Transparent;
        IconViewButton.Background = IconView.Visibility == Visibility.Visible ? subtle : transparent;
        ListViewButton.Background = ListView.Visibility == Visibility.Visible ? subtle : transparent;
        ColumnsViewButton.Background = ColumnsHost.Visibility == Visibility.Visible ? subtle : transparent;
        GalleryViewButton.Background = GalleryHost.Visibility == Visibility.Visible ? subtle : transparent;
    }

    /// <summary>
    /// Set once in OnLoaded; null before then, or for good when the transport is missing.
    /// </summary>
    private PaneViewModel? _pane;
    /// <summary>
    /// Attached after the first view mode is applied; suspended while a tag or recents listing is
    /// the DataContext.
    /// </summary>
    private ColumnVisibilityBinder? _columnBinder;
    /// <summary>
    /// The path passed to the constructor. It wins over saved state in ResolveInitialPath and also
    /// blocks the restore of background tabs.
    /// </summary>
    private readonly string? _initialPathOverride;
    private System.Windows.Threading.DispatcherTimer? _autoExpandDebounce;
    /// <summary>
    /// The exact Entries collection that is hooked, kept so it can be unhooked even after the
    /// active tab has changed.
    /// </summary>
    private System.Collections.ObjectModel.ObservableCollection<DirEntryRow>? _subscribedEntries;
    /// <summary>
    /// Generation counter bumped by each NavigateAsync call; a waiting call proceeds only if no
    /// newer call arrived.
    /// </summary>
    private long _navGen;
    /// <summary>
    /// Non-null while a tag or recents listing replaces the active tab as DataContext.
    /// </summary>
    private FinderTagFilterView? _tagFilterView;
    /// <summary>
    /// The tab that was active when the first filter listing opened; entering a second filter keeps
    /// it, and ExitTagFilter clears it.
    /// </summary>
    private DirectoryPaneViewModel? _suspendedTab;
    private Action<UiSettings>? _settingsChangedHandler;
    private Action<IReadOnlyList<string>>? _tagAssignmentsChangedHandler;
    /// <summary>
    /// The tab whose PropertyChanged is hooked, so the handler can be removed from that exact
    /// instance on a tab switch.
    /// </summary>
    private DirectoryPaneViewModel? _activeTabSubscribed;

    /// <summary>
    /// The start folder comes, in order, from the constructor path, then the last saved pane path,
    /// then the user profile. Each is used only if the directory exists; "C:\" is the final
    /// fallback.
    /// </summary>
    private string ResolveInitialPath()
    {
        if (!string.IsNullOrEmpty(_initialPathOverride) && Directory.Exists(_initialPathOverride))
            return _initialPathOverride!;
        var last = _settings?.FinderPane?.Path;
        if (!string.IsNullOrEmpty(last) && Directory.Exists(last))
            return last;
        var profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        if (!Directory.Exists(profile)) return @"C:\";
        return profile;
    }

    private async void OnBackClick(object sender, RoutedEventArgs e)
    {
        // Goes through the tab's own history, not NavigateAsync, so it neither takes the gate nor
        // adds to recents.
        if (ActiveTab?.CanGoBack ?? false)
            await ActiveTab.GoBackAsync();
    }

    private async void OnForwardClick(object sender, RoutedEventArgs e)
    {
        if (ActiveTab?.CanGoForward ?? false)
            await ActiveTab.GoForwardAsync();
    }

    /// <summary>
    /// The button's Tag carries the sidebar location; a location with no path does nothing.
    /// </summary>
    private async void OnLocationClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button button) return;
        if (button.Tag is not FinderSidebarLocation loc) return;
        if (string.IsNullOrEmpty(loc.Path)) return;
        await NavigateAsync(loc.Path);
    }

    private void OnLocationCtxDiskMapClick(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem mi) return;
        if (mi.Tag is not FinderSidebarLocation loc) return;
        if (string.IsNullOrEmpty(loc.Path)) return;
        // The disk map gets a callback so picking a folder there navigates this window, with
        // errors swallowed.
        AnalyticsLauncher.OpenDiskMap(this, loc.Path, async path =>
        {
            if (string.IsNullOrEmpty(path)) return;
            try { await NavigateAsync(path); }
            catch { /* best-effort */ }
        });
    }

    private void OnLocationCtxStorageClick(object sender, RoutedEventArgs e)
    {
        // Only VolumeRow items are passed on to the storage window.
        var volumes = new List<VolumeRow>();
        foreach (var v in _viewModel.Volumes)
        {
            if (v is VolumeRow vr) volumes.Add(vr);
        }
        AnalyticsLauncher.OpenStorageWindow(this, volumes);
    }

    private void OnCtxAnalyzeDiskMapClick(object sender, RoutedEventArgs e)
    {
        // The scope is the selected folder when one is selected, otherwise the current folder;
        // with neither, no window opens.
        string? scope = null;
        if (ActiveItemsView?.SelectedItem is DirEntryRow dr &&
            dr.IsDirectory && dr.Name != "..")
        {
            scope = dr.Path;
        }
        else
        {
            scope = ActiveTab?.CurrentPath;
        }
        if (string.IsNullOrEmpty(scope)) return;
        AnalyticsLauncher.OpenDiskMap(this, scope, async path =>
        {
            if (string.IsNullOrEmpty(path)) return;
            try { await NavigateAsync(path); }
            catch { /* best-effort */ }
        });
    }

    private void OnCtxAnalyzeStorageClick(object sender, RoutedEventArgs e)
    {
        var volumes = new List<VolumeRow>();
        foreach (var v in _viewModel.Volumes)
        {
            if (v is VolumeRow vr) volumes.Add(vr);
        }
        AnalyticsLauncher.OpenStorageWindow(this, volumes);
    }

    /// <summary>
    /// Each call takes a number, then waits. If A (5) is opening and B (6) and C (7) queue, B sees
    /// 7 once it gets the gate and returns, so only C runs. An active filter listing is left first,
    /// and the resulting path is recorded in recents.
    /// </summary>
    private async Task NavigateAsync(string path)
    {
        if (ActiveTab == null) return;
        var myGen = Interlocked.Increment(ref _navGen);
        await _navGate.WaitAsync();
        try
        {
            if (Interlocked.Read(ref _navGen) != myGen) return;
            if (_tagFilterView != null) ExitTagFilter();
            try { await ActiveTab.OpenAsync(path); } catch { /* best-effort */ }
            if (!string.IsNullOrEmpty(ActiveTab?.CurrentPath))
                PushRecent(ActiveTab!.CurrentPath!);
        }
        finally
        {
            _navGate.Release();
        }
    }

    private void OnIconViewClick(object sender, RoutedEventArgs e)
    {
        // The inline tree is flattened first, since only list view shows child rows.
        CollapseAllExpandedRows();
        IconView.Visibility = Visibility.Visible;
        ListView.Visibility = Visibility.Collapsed;
        ColumnsHost.Visibility = Visibility.Collapsed;
        GalleryHost.Visibility = Visibility.Collapsed;
        PreviewEntry = null;
        // Columns are disposed on every switch away from the columns view, so returning to it
        // builds a fresh strip.
        DisposeColumns();
        UpdateViewModeChrome();
        IconView.Focus();
    }

    /// <summary>
    /// List view is the only layout that shows the inline tree, so
    /// switching into it keeps the rows and re-expands remembered
    /// folders.
    /// </summary>
    private void OnListViewClick(object sender, RoutedEventArgs e)
    {
        // The rows are not collapsed here, and ListView is made visible before
        // AutoExpandRemembered runs, because that method returns at once while the list is hidden.
        IconView.Visibility = Visibility.Collapsed;
        ListView.Visibility = Visibility.Visible;
        ColumnsHost.Visibility = Visibility.Collapsed;
        GalleryHost.Visibility = Visibility.Collapsed;
        PreviewEntry = null;
        DisposeColumns();
        UpdateViewModeChrome();
        ListView.Focus();
        // Re-expand any folders the user had open before. The expand is
        // gated on the list view being visible.
        AutoExpandRemembered();
    }

    private async void OnColumnsViewClick(object sender, RoutedEventArgs e)
    {
        // Flattened before the switch so the tab's Entries hold only roots while the columns show
        // the folder on their own.
        CollapseAllExpandedRows();
        IconView.Visibility = Visibility.Collapsed;
        ListView.Visibility = Visibility.Collapsed;
        ColumnsHost.Visibility = Visibility.Visible;
        GalleryHost.Visibility = Visibility.Collapsed;
        UpdateViewModeChrome();
        // The first column starts at the tab's folder, or at the start folder if there is no tab
        // yet. Existing columns are disposed first, so the strip is rebuilt from that folder.
        DisposeColumns();
        // In columns view the first column reads the folder through its own
        // DirectoryPaneViewModel, separate from the active tab's listing.
        var path = ActiveTab?.CurrentPath ?? ResolveInitialPath();
        await OpenColumnAsync(path);
    }

    private void OnGalleryViewClick(object sender, RoutedEventArgs e)
    {
        // If no gallery entry is selected yet, the first real entry becomes the current one before
        // the filmstrip takes focus.
        CollapseAllExpandedRows();
        IconView.Visibility = Visibility.Collapsed;
        ListView.Visibility = Visibility.Collapsed;
        ColumnsHost.Visibility = Visibility.Collapsed;
        GalleryHost.Visibility = Visibility.Visible;
        PreviewEntry = null;
        DisposeColumns();
        UpdateViewModeChrome();
        if (GallerySelectedEntry == null)
        {
            var entries = ActiveTab?.Entries;
            if (entries is not null)
            {
                foreach (var r in entries)
                {
                    if (r is DirEntryRow row && row.Name != "..")
                    {
                        GallerySelectedEntry = row;
                        break;
                    }
                }
            }
        }
        GalleryFilmstrip.Focus();
    }

    private async Task OpenColumnAsync(string path)
    {
        // A new DirectoryPaneViewModel is made for each column. It is added to Columns before it
        // opens, so the column appears at once and fills in when loading ends.
        if (_viewModel?.Transport is null) return;
        var tab = new DirectoryPaneViewModel(_viewModel.Transport, path, _viewModel.Volumes);
        Columns.Add(tab);
        // A failed open leaves an empty column in place rather than removing it.
        try { await tab.OpenAsync(path); }
        catch { /* best-effort */ }
        // Auto-scroll the column strip to the right so the freshly
        // requested column is visible.
        await Dispatcher.BeginInvoke(new Action(() =>
        {
            ColumnsHost.ScrollToHorizontalOffset(ColumnsHost.ScrollableWidth);
        }), System.Windows.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Finds which column changed, then drops every column to its right. For columns [C:\,
    /// C:\Users, C:\Users\Docs], picking another folder in column 0 removes columns 1 and 2 and
    /// opens the new folder as column 1.
    /// </summary>
    private async void OnColumnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is not ListBox list) return;
        if (list.DataContext is not DirectoryPaneViewModel tab) return;
        var idx = Columns.IndexOf(tab);
        if (idx < 0) return;
        // Drop any deeper columns - the user has changed the trailing
        // selection so the deeper branches are no longer reachable.
        TrimColumnsAfter(idx);
        // A cleared selection or the ".." row hides the preview and opens nothing.
        if (list.SelectedItem is not DirEntryRow sel)
        {
            PreviewEntry = null;
            return;
        }
        if (string.Equals(sel.Name, "..", StringComparison.Ordinal))
        {
            PreviewEntry = null;
            return;
        }
        // A folder opens as a new column to the right; a file becomes the preview entry instead.
        if (sel.IsDirectory && !string.IsNullOrEmpty(sel.Path))
        {
            PreviewEntry = null;
            await OpenColumnAsync(sel.Path!);
        }
        else
        {
            PreviewEntry = sel;
        }
    }

    private void OnColumnResizeDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
    {
        // The thumb sits in a StackPanel next to the column's Border, and that first Border is
        // resized.
        if (sender is not System.Windows.Controls.Primitives.Thumb thumb) return;
        if (thumb.Parent is not StackPanel sp) return;
        var column = sp.Children.OfType<Border>().FirstOrDefault();
        if (column == null) return;
        const double minWidth = 140;
        const double maxWidth = 600;
        // Clamped to 140 through 600; a 580 wide column dragged by +50 stops at 600.
        double newWidth = column.Width + e.HorizontalChange;
        if (newWidth < minWidth) newWidth = minWidth;
        else if (newWidth > maxWidth) newWidth = maxWidth;
        column.Width = newWidth;
    }

    private void TrimColumnsAfter(int keepIndex)
    {
        // Keeps indices 0 through keepIndex; a keepIndex of 0 leaves only the first column.
        while (Columns.Count > keepIndex + 1)
        {
            // Remove from the tail so dispose order matches add order.
            int last = Columns.Count - 1;
            var dropping = Columns[last];
            Columns.RemoveAt(last);
            dropping.DisposeAsync();
        }
    }

    private void DisposeColumns()
    {
        // Removes every column from the tail and starts each one's DisposeAsync; also used when
        // the window closes.
        while (Columns.Count > 0)
        {
            int last = Columns.Count - 1;
            var c = Columns[last];
            Columns.RemoveAt(last);
            c.DisposeAsync();
        }
    }

    private async void OnEntryDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Double-click opens whatever row is selected, a folder by navigation or a file by the
        // file handler.
        await ActivateSelectedAsync();
    }

    /// <summary>
    /// Checked in a fixed order: F10, user hotkeys, Ctrl+Shift+R, Ctrl+H, Ctrl chords, then plain
    /// keys. A user chord can therefore take over any built-in binding below it.
    /// </summary>
    private async void OnEntryKeyDown(object sender, KeyEventArgs e)
    {
        // Bail if the keystroke is destined for a control with its own
        // keyboard handling (inline rename TextBox, etc.). Only the
        // listing owns these bindings.
        if (Keyboard.FocusedElement is TextBox) return;

        // F10 opens the diff window for the selected row. WPF reports
        // F10 as a system key, so accept both shapes.
        if (e.Key == Key.F10
            || e.Key == Key.System && e.SystemKey == Key.F10)
        {
            // F10 only acts on a selected row that IsRowDiffable accepts; other rows mark the key
            // handled and do nothing.
            e.Handled = true;
            if (ActiveItemsView?.SelectedItem is DirEntryRow dr)
                OpenDiffWindow(dr);
            return;
        }

        // Custom commands: any user-configured hotkey wins over the
        // built-in handlers below. Falls through if no command's
        // chord matches.
        if (CustomCommandUi.TryRunHotkey(e.Key, Keyboard.Modifiers, BuildCommandContext, this))
        {
            // TryRunHotkey gets the context builder and this window, and returning true ends the
            // handling.
            e.Handled = true;
            return;
        }

        // Ctrl+Shift+R fires bulk rename.
        if (e.Key == Key.R &&
            (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift))
                == (ModifierKeys.Control | ModifierKeys.Shift))
        {
            // Only Control and Shift are masked, so Ctrl+Alt+Shift+R opens bulk rename too.
            e.Handled = true;
            OpenBulkRename();
            return;
        }

        // Ctrl+H toggles hidden files.
        if (e.Key == Key.H && Keyboard.Modifiers == ModifierKeys.Control)
        {
            // Needs exactly Control, so Ctrl+Shift+H is not caught here.
            e.Handled = true;
            ToggleHiddenFiles();
            return;
        }

        // Ctrl without Shift or Alt: O / Down activates, Up goes to the
        // parent folder, R refreshes.
        if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
            && (Keyboard.Modifiers & ModifierKeys.Shift) == 0
            && (Keyboard.Modifiers & ModifierKeys.Alt) == 0)
        {
            // Ctrl with neither Shift nor Alt. Ctrl+O and Ctrl+Down open the selection the same
            // way a double-click does.
            if (e.Key == Key.O || e.Key == Key.Down)
            {
                e.Handled = true;
                await ActivateSelectedAsync();
                return;
            }
            // Up: navigate to the parent folder, paralleling the
            // Backspace handler below.
            if (e.Key == Key.Up)
            {
                // Ctrl+Up goes to the parent folder; at a drive root TryGetParent gives null and
                // nothing happens.
                e.Handled = true;
                if (ActiveTab is { } tab)
                {
                    var parentUp = TryGetParent(tab.CurrentPath);
                    if (!string.IsNullOrEmpty(parentUp)) await NavigateAsync(parentUp!);
                }
                return;
            }
            if (e.Key == Key.R)
            {
                // Ctrl+R refreshes; Ctrl+Shift+R was taken by bulk rename above.
                e.Handled = true;
                if (ActiveTab != null)
                    await ActiveTab.RefreshAsync();
                return;
            }
        }

        switch (e.Key)
        {
            case Key.Enter:
                // A plain Enter starts an inline rename rather than opening; opening is Ctrl+O,
                // Ctrl+Down or a double-click.
                if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    e.Handled = true;
                    await RenameSelectedFlowAsync();
                }
                break;
            case Key.Back:
                // Backspace is marked handled even when there is no parent to go to.
                e.Handled = true;
                if (ActiveTab is { } tab)
                {
                    var parent = TryGetParent(tab.CurrentPath);
                    if (!string.IsNullOrEmpty(parent)) await NavigateAsync(parent!);
                }
                break;
            case Key.F2:
                e.Handled = true;
                await RenameSelectedFlowAsync();
                break;
            case Key.Delete:
                // Shift+Delete skips the trash entirely so the item
                // can't be recovered.
                e.Handled = true;
                // Shift+Delete is permanent; a plain Delete goes to the recycle bin.
                await DeleteSelectedFlowAsync(permanent: (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);
                break;
        }
    }

    /// <summary>
    /// Spacebar = QuickLook preview. Mirrors the same guard against
    /// rename boxes so typing space in a TextBox edit field doesn't
    /// accidentally fire the preview window.
    /// </summary>
    private void OnEntryPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (Keyboard.FocusedElement is TextBox) return;
        if (e.Key != Key.Space) return;
        // Space with any modifier is left to other handlers.
        if (Keyboard.Modifiers != ModifierKeys.None) return;
        e.Handled = true;
        QuickLookSelected();
    }

    private async Task ActivateSelectedAsync()
    {
        // Icon view's selection when it is visible; every other view reads ListView's selection.
        var sel = (IconView.Visibility == Visibility.Visible
            ? (object?)IconView.SelectedItem
            : ListView.SelectedItem);
        if (sel is not DirEntryRow row) return;
        await ActivateRowAsync(row);
    }

    private async Task ActivateRowAsync(DirEntryRow row)
    {
        // Folders navigate through NavigateAsync, so they use the gate and enter recents. Files go
        // to FileOpsService.ActivateFile with the settings, transport and owner window.
        if (row == null || string.IsNullOrEmpty(row.Path)) return;
        if (row.IsDirectory)
        {
            await NavigateAsync(row.Path!);
            return;
        }
        FileOpsService.ActivateFile(row.Path!, _settings, _viewModel?.Transport, this);
    }

    private static string? TryGetParent(string? path)
    {
        // "C:\Users\Docs" gives "C:\Users". A root such as "C:\" has no directory name, so null
        // comes back; invalid paths are caught and also give null.
        if (string.IsNullOrEmpty(path)) return null;
        try
        {
            var parent = System.IO.Path.GetDirectoryName(path);
            return string.IsNullOrEmpty(parent) ? null : parent;
        }
        catch { return null; }
    }

    private void OnListHeaderClick(object sender, RoutedEventArgs e)
    {
        if (ActiveTab == null) return;
        // The helper changes the active tab's sort from the clicked header; the tab's property
        // changes then rebuild the tree comparer.
        SortHeaderHelper.HandleHeaderClick(ActiveTab, ListView, e);
    }

    private void RefreshListSortIndicators()
    {
        if (ActiveTab == null) return;
        // Redraws the header arrows from the active tab's sort column and direction.
        SortHeaderHelper.UpdateSortIndicators(ListView, ActiveTab.SortColumn, ActiveTab.SortDirection);
    }

    private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // While a filter listing is shown the footer stays blank, so selection changes are
        // ignored.
        if (DataContext is FinderTagFilterView) return;
        RefreshChromeFromActiveTab();
    }

    private void OnDisclosureClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn) return;
        if (btn.DataContext is not DirEntryRow row) return;
        // Only rows that report children, with an active tab, can expand.
        if (!row.HasChildren || ActiveTab == null) return;
        e.Handled = true;
        if (row.IsExpanded)
        {
            CollapseRow(row);
            _expandedPaths.Remove(row.Path!);
        }
        else
        {
            // The path is remembered only if ExpandRow really set IsExpanded; a folder that cannot
            // be read stays collapsed and is not stored.
            ExpandRow(row);
            if (row.IsExpanded && !string.IsNullOrEmpty(row.Path))
                _expandedPaths.Add(row.Path!);
        }
        SaveExpandedPaths();
    }

    private void SaveExpandedPaths()
    {
        try
        {
            // A snapshot list, so neither the in-memory settings nor the store shares the live
            // HashSet.
            var snapshot = new List<string>(_expandedPaths);
            if (_settings != null)
                _settings.FinderExpandedPaths = snapshot;
            SettingsStore.Update(s => s.FinderExpandedPaths = snapshot);
        }
        catch { /* best-effort */ }
    }

    private void OnActiveTabEntriesCollectionChanged(
        object? sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // The timer is created in OnLoaded; changes that arrive before then are ignored.
        if (_autoExpandDebounce == null) return;
        // Debounce: a sort toggle, tab switch, or filter shift fires
        // Clear + a burst of Add events back-to-back, each one hopping
        // through the WPF dispatcher mid-flight. Restarting the timer
        // on every event lets the whole burst land before AutoExpand
        // walks the tree, so the collapse / sort / re-expand sequence
        // happens in a single visible update.
        _autoExpandDebounce.Stop();
        _autoExpandDebounce.Start();
    }

    /// <summary>
    /// For each remembered path in <see cref="_expandedPaths"/>, walk and
    /// expand the matching depth-0 row. The recursive expand stops at
    /// any path not in the remembered set, so unrelated subtrees stay
    /// collapsed. Folders that no longer exist simply don't expand.
    /// </summary>
    private void AutoExpandRemembered()
    {
        // Needs an active tab, at least one remembered path and a visible list view.
        if (ActiveTab == null) return;
        if (_expandedPaths.Count == 0) return;
        // Only the list view shows inline child rows; skip the expand
        // while any other view is active.
        if (ListView == null || ListView.Visibility != Visibility.Visible) return;
        // The roots are copied to a list first, because ExpandRow inserts into Entries and an
        // ObservableCollection throws if changed while it is being enumerated.
        var roots = new List<DirEntryRow>();
        foreach (var r in ActiveTab.Entries)
        {
            if (r.Depth == 0) roots.Add(r);
        }
        foreach (var root in roots)
        {
            ExpandRowWithRememberedDescendants(root);
        }
    }

    private void ExpandRowWithRememberedDescendants(DirEntryRow parent)
    {
        // Stops at a row without children or path, or one whose path is not remembered. A row
        // already expanded is not reloaded, but its children are still walked.
        if (parent == null) return;
        if (!parent.HasChildren) return;
        if (string.IsNullOrEmpty(parent.Path)) return;
        if (!_expandedPaths.Contains(parent.Path)) return;

        if (!parent.IsExpanded)
        {
            ExpandRow(parent);
            if (!parent.IsExpanded) return;
        }

        // Walk the just-spliced kids; recurse into any whose path is in
        // the remembered set.
        int i = ActiveTab!.Entries.IndexOf(parent);
        // The scan stops at the first row no deeper than the parent, which ends that parent's
        // subtree. Direct children are collected first because recursive expands insert rows and
        // shift the indexes.
        if (i < 0) return;
        var directKids = new List<DirEntryRow>();
        for (int j = i + 1; j < ActiveTab.Entries.Count; j++)
        {
            var row = ActiveTab.Entries[j];
            if (row.Depth <= parent.Depth) break;
            if (row.Depth == parent.Depth + 1) directKids.Add(row);
        }
        foreach (var kid in directKids)
        {
            ExpandRowWithRememberedDescendants(kid);
        }
    }

    private void HookActiveTabEntries(DirectoryPaneViewModel? tab)
    {
        // The previous collection is unhooked first, so at most one Entries collection feeds the
        // debounce timer.
        if (_subscribedEntries != null)
        {
            _subscribedEntries.CollectionChanged -= OnActiveTabEntriesCollectionChanged;
            _subscribedEntries = null;
        }
        if (tab?.Entries == null) return;
        _subscribedEntries = tab.Entries;
        _subscribedEntries.CollectionChanged += OnActiveTabEntriesCollectionChanged;
        // Each newly hooked collection also gets the comparer and ".." filter, since a new
        // collection has its own default view.
        InstallTreeSortComparer();
    }

    /// <summary>
    /// Install a depth-aware tree comparer on the active pane's entries
    /// collection so root items get the active sort while nested
    /// children stay ordered under their parent. The ".." row is
    /// filtered out; the toolbar Back button covers it.
    /// </summary>
    private void InstallTreeSortComparer()
    {
        // GetDefaultView returns the shared view WPF uses for every control bound straight to this
        // collection. Setting CustomSort and Filter here therefore shapes both the icon and list
        // listings.
        var tab = ActiveTab;
        if (tab?.Entries == null) return;
        var view = System.Windows.Data.CollectionViewSource.GetDefaultView(tab.Entries)
            as System.Windows.Data.ListCollectionView;
        if (view == null) return;
        // The comparer receives the collection and the current sort values when it is built, so
        // sort or grouping changes must replace it.
        view.CustomSort = new FinderTreeSortComparer(
            tab.Entries,
            tab.SortColumn,
            tab.SortDirection,
            tab.Grouping);
        view.Filter = o => !(o is DirEntryRow r && r.Name == "..");
    }

    /// <summary>
    /// Collapse every currently-expanded folder so view switches present a
    /// flat roots-only listing. The toolbar's "Columns" / "Icons" / etc.
    /// modes don't know about the Finder tree state; without this reset
    /// the inline-expanded rows stay indented under whatever view you
    /// switch into.
    /// </summary>
    private void CollapseAllExpandedRows()
    {
        // Removes rows from the end backwards, so each removal leaves the indexes still to be
        // visited unchanged, then clears IsExpanded on every remaining root.
        if (ActiveTab == null) return;
        // Pass 1: drop nested rows (depth > 0). The trailing roots stay.
        for (int i = ActiveTab.Entries.Count - 1; i >= 0; i--)
        {
            if (ActiveTab.Entries[i].Depth > 0)
                ActiveTab.Entries.RemoveAt(i);
        }
        // Pass 2: clear the per-row Expanded toggle on the remaining roots.
        foreach (var r in ActiveTab.Entries) r.IsExpanded = false;
    }

    private void ExpandRow(DirEntryRow parent)
    {
        // Reads the disk through Directory.EnumerateFileSystemEntries rather than the tab's
        // transport. Children are inserted right after the parent: a parent at index 4 with three
        // children fills 5, 6 and 7.
        if (parent == null || ActiveTab == null) return;
        var entries = ActiveTab.Entries;
        int parentIdx = entries.IndexOf(parent);
        if (parentIdx < 0) return;
        // Wrap each child as a nested row: depth+1 so the disclosure
        // indent reads correctly in the Name column.
        var children = new List<DirEntryRow>();
        // Any exception while listing abandons the expand before anything is inserted, leaving the
        // parent collapsed; FromFileSystem results that are null are skipped.
        try
        {
            foreach (var childPath in Directory.EnumerateFileSystemEntries(parent.Path!))
            {
                var child = DirEntryRow.FromFileSystem(childPath, parent.Depth + 1);
                if (child != null) children.Add(child);
            }
        }
        catch { return; }
        // The children are sorted before insertion so they follow the same column and direction as
        // the tab.
        SortChildrenLikeActiveTab(children);
        for (int i = 0; i < children.Count; i++)
        {
            entries.Insert(parentIdx + 1 + i, children[i]);
        }
        parent.IsExpanded = true;
    }

    private void CollapseRow(DirEntryRow parent)
    {
        // Removes every following row deeper than the parent, so grandchildren go too, and stops
        // at the first sibling or shallower row.
        if (parent == null || ActiveTab == null) return;
        var entries = ActiveTab.Entries;
        int parentIdx = entries.IndexOf(parent);
        if (parentIdx < 0) return;
        int i = parentIdx + 1;
        while (i < entries.Count && entries[i].Depth > parent.Depth)
        {
            entries[i].IsExpanded = false;
            entries.RemoveAt(i);
        }
        parent.IsExpanded = false;
    }

    private void SortChildrenLikeActiveTab(List<DirEntryRow> rows)
    {
        // Folders always come before files, whatever the direction. Only the column comparison is
        // reversed, so descending by Size lists folders first, then the largest file. An unknown
        // column sorts by Name.
        if (rows == null || rows.Count == 0) return;
        string col = ActiveTab?.SortColumn ?? "Name";
        bool asc = ActiveTab?.SortDirection != ListSortDirection.Descending;
        rows.Sort((a, b) =>
        {
            if (a.IsDirectory != b.IsDirectory)
            {
                return a.IsDirectory ? -1 : 1;
            }
            int c = col switch
            {
                "Size" => a.SizeBytes.CompareTo(b.SizeBytes),
                "Modified" => a.ModifiedUtc.CompareTo(b.ModifiedUtc),
                "Type" => string.Compare(a.Type, b.Type, StringComparison.OrdinalIgnoreCase),
                _ => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase)
            };
            return asc ? c : -c;
        });
    }

    private void QuickLookSelected()
    {
        // Files only; folders, pathless rows and views without a list are ignored, and a failing
        // preview window is swallowed.
        if (ActiveItemsView?.SelectedItem is not DirEntryRow row) return;
        if (row.IsDirectory || string.IsNullOrEmpty(row.Path)) return;
        try
        {
            var win = new QuickLookWindow(row) { Owner = this };
            win.Show();
        }
        catch { /* QL is best-effort */ }
    }

    private void OnCtxQuickLook(object sender, RoutedEventArgs e)
    {
        QuickLookSelected();
    }

    private void OnCtxShowChanges(object sender, RoutedEventArgs e)
    {
        // Uses the primary selected row of the visible list.
        if (ActiveItemsView?.SelectedItem is DirEntryRow row)
            OpenDiffWindow(row);
    }

    private void OpenDiffWindow(DirEntryRow row)
    {
        // The repository root is searched from the file's own path; when none is found, no window
        // opens.
        if (!IsRowDiffable(row)) return;
        var root = GitStatusService.FindRepoRoot(row.Path!);
        if (string.IsNullOrEmpty(root)) return;
        var win = new DiffWindow(root!, row.Path!, row.GitStatus!) { Owner = this };
        win.Show();
    }

    private static bool IsRowDiffable(DirEntryRow row)
    {
        // Only files with a non-empty git status qualify; ".." and folders never do.
        if (row == null || row.Name == "..") return false;
        if (row.IsDirectory) return false;
        if (string.IsNullOrEmpty(row.GitStatus)) return false;
        // Untracked rows have no HEAD side to diff against, so the menu
        // item stays disabled instead of opening an empty window.
        if (row.GitStatus == "?") return false;
        return true;
    }

    private void OnFinderListContextOpened(object sender, RoutedEventArgs e)
    {
        // Disable "Show changes" when the right-clicked row isn't a
        // diff-able file (item with no git status, a directory, the
        // ".." row, or an untracked file).
        if (sender is not ContextMenu cm) return;
        // Reads the placement target's SelectedItem. The hash item is enabled for any real file
        // with a path, and the "Show changes" item is found by an exact Header match and updated.
        var host = cm.PlacementTarget as ListView;
        var row = host?.SelectedItem as DirEntryRow;
        bool diffable = IsRowDiffable(row);
        bool hashable = row != null
            && row.Name != ".."
            && !row.IsDirectory
            && !string.IsNullOrEmpty(row.Path);
        if (CtxComputeHashes != null) CtxComputeHashes.IsEnabled = hashable;
        foreach (var item in cm.Items)
        {
            if (item is not MenuItem mi) continue;
            var header = mi.Header as string;
            if (header != null && header == "Show changes")
            {
                mi.IsEnabled = diffable;
                break;
            }
        }
    }

    private void SeedFavorites()
    {
        // FavoritesService may write default favourites, so settings are reloaded to see them
        // before the list is filled. Each entry is copied, pathless ones are skipped, and a
        // missing glyph gets the default glyph string.
        FavoritesService.SeedDefaultsIfEmpty();
        _settings = SettingsStore.Load();
        Favorites.Clear();
        foreach (var fav in _settings?.FinderFavorites ?? new List<FinderFavorite>())
        {
            if (fav == null || string.IsNullOrEmpty(fav.Path)) continue;
            Favorites.Add(new FinderFavorite
            {
                Path = fav.Path!,
                DisplayName = fav.DisplayName,
                Glyph = string.IsNullOrEmpty(fav.Glyph) ? "\uE8B7" : fav.Glyph
            });
        }
    }

    private void SaveFavoritesToSettings()
    {
        // The whole current list is handed to FavoritesService, replacing what was stored.
        FavoritesService.ReplaceAll(Favorites);
    }

    /// <summary>
    /// Called when SettingsBus.Changed fires. Diffs the new snapshot
    /// against the live favourites/tags lists and rebuilds the affected
    /// ObservableCollection in-place. Used to keep the Finder UI in sync
    /// without every call site needing to remember a matching refresh.
    /// </summary>
    private void OnSettingsBusChanged(UiSettings fresh)
    {
        if (fresh == null) return;
        // SettingsBus can fire on another thread, so the call is re-posted to the UI dispatcher
        // and runs there with the same snapshot.
        if (!Dispatcher.CheckAccess())
        {
            try { Dispatcher.BeginInvoke(new Action(() => OnSettingsBusChanged(fresh))); }
            catch { /* swallow */ }
            return;
        }
        _settings = fresh;
        RebuildFavoritesFromSettings();
        RebuildTagsFromSettings();
        FinderTagLookup.UpdatePalette(Tags);
        // Items.Refresh re-applies sorting and filtering and re-creates the rows, so tag colours
        // from the new palette show up.
        try { ActiveItemsView?.Items.Refresh(); } catch { /* best-effort */ }
        RefreshSidebarActiveStates();
    }

    /// <summary>
    /// Fires when the centralised <see cref="TagAssignmentIndex"/>
    /// reports an assignment change. Refreshes the active file listing
    /// in place so the tag swatches reflect the change without
    /// requiring the user to switch tabs.
    /// </summary>
    private void OnTagAssignmentsChanged(IReadOnlyList<string> _affectedPaths)
    {
        // Same marshalling to the UI thread as the settings handler; the affected paths are not
        // used, and the whole visible listing is refreshed.
        if (!Dispatcher.CheckAccess())
        {
            try { Dispatcher.BeginInvoke(new Action(() => OnTagAssignmentsChanged(_affectedPaths))); }
            catch { /* swallow */ }
            return;
        }
        try { ActiveItemsView?.Items.Refresh(); } catch { /* best-effort */ }
    }

    private void RebuildFavoritesFromSettings()
    {
        var src = _settings?.FinderFavorites ?? new List<FinderFavorite>();
        // An equal list returns early, so unchanged favourites are not cleared and recreated with
        // their IsActive flags reset.
        if (FavoritesListsMatch(Favorites, src)) return;
        Favorites.Clear();
        foreach (var f in src)
        {
            if (f == null || string.IsNullOrEmpty(f.Path)) continue;
            Favorites.Add(new FinderFavorite
            {
                Path = f.Path!,
                DisplayName = f.DisplayName,
                Glyph = string.IsNullOrEmpty(f.Glyph) ? "" : f.Glyph
            });
        }
    }

    private void RebuildTagsFromSettings()
    {
        var src = _settings?.FinderTags ?? new List<FinderTag>();
        if (TagListsMatch(Tags, src)) return;
        Tags.Clear();
        foreach (var t in src)
        {
            if (t == null || string.IsNullOrWhiteSpace(t.Name)) continue;
            Tags.Add(new FinderTag { Name = t.Name, ColorHex = t.ColorHex });
        }
    }

    private static bool FavoritesListsMatch(
        IList<FinderFavorite>? live, IList<FinderFavorite>? source)
    {
        // Order-sensitive. A null list on either side forces a rebuild; paths match ignoring case,
        // while names and glyphs must match exactly.
        if (live == null || source == null) return false;
        if (live.Count != source.Count) return false;
        for (int i = 0; i < source.Count; i++)
        {
            var a = live[i]; var b = source[i];
            if (a == null && b == null) continue;
            if (a == null || b == null) return false;
            if (!string.Equals(a.Path, b.Path, StringComparison.OrdinalIgnoreCase)) return false;
            if (!string.Equals(a.DisplayName, b.DisplayName, StringComparison.Ordinal)) return false;
            if (!string.Equals(a.Glyph, b.Glyph, StringComparison.Ordinal)) return false;
        }
        return true;
    }

    private static bool TagListsMatch(
        IList<FinderTag>? live, IList<FinderTag>? source)
    {
        // Names must match exactly, but colours ignore case, so "#ff3b30" equals "#FF3B30".
        if (live == null || source == null) return false;
        if (live.Count != source.Count) return false;
        for (int i = 0; i < source.Count; i++)
        {
            var a = live[i]; var b = source[i];
            if (a == null && b == null) continue;
            if (a == null || b == null) return false;
            if (!string.Equals(a.Name, b.Name, StringComparison.Ordinal)) return false;
            if (!string.Equals(a.ColorHex, b.ColorHex, StringComparison.OrdinalIgnoreCase)) return false;
        }
        return true;
    }

    private static List<FinderTag> BuildDefaultTags()
    {
        // Ten default tags; the last three reuse the colours of earlier entries.
        return new List<FinderTag>
        {
            new FinderTag { Name = "Red", ColorHex = "#FF3B30" },
            new FinderTag { Name = "Orange", ColorHex = "#FF9500" },
            new FinderTag { Name = "Yellow", ColorHex = "#FFCC00" },
            new FinderTag { Name = "Green", ColorHex = "#34C759" },
            new FinderTag { Name = "Blue", ColorHex = "#007AFF" },
            new FinderTag { Name = "Purple", ColorHex = "#AF52DE" },
            new FinderTag { Name = "Gray", ColorHex = "#8E8E93" },
            new FinderTag { Name = "Important", ColorHex = "#FF3B30" },
            new FinderTag { Name = "Work", ColorHex = "#FF9500" },
            new FinderTag { Name = "Home", ColorHex = "#8E8E93" },
        };
    }

    private void SeedTags()
    {
        // Stored tags are used when there is at least one; otherwise the defaults are used and
        // written back through TagsService, so the next load finds them.
        Tags.Clear();
        var defaults = BuildDefaultTags();
        foreach (var t in _settings?.FinderTags != null && _settings.FinderTags.Count > 0
            ? _settings.FinderTags
            : defaults)
        {
            if (t == null || string.IsNullOrWhiteSpace(t.Name)) continue;
            Tags.Add(new FinderTag
            {
                Name = t.Name,
                ColorHex = t.ColorHex
            });
        }
        if (_settings != null && (_settings.FinderTags == null || _settings.FinderTags.Count == 0))
        {
            SaveTagsToSettings();
        }
        // The lookup palette follows the rebuilt list, so row swatches use these colours.
        FinderTagLookup.UpdatePalette(Tags);
    }

    private void SaveTagsToSettings()
    {
        TagsService.ReplaceAll(Tags);
    }

    private void ToggleTagOnSelection(FinderTag tag)
    {
        if (tag == null || string.IsNullOrWhiteSpace(tag.Name)) return;
        // Full paths of the real selected rows go to TagsService by tag name; no selection, or no
        // visible list, does nothing.
        var sel = ActiveItemsView?.SelectedItems?.OfType<DirEntryRow>()
            .Where(r => r != null && !string.IsNullOrEmpty(r.Path) && r.Name != "..")
            .Select(r => r.Path!)
            .ToList();
        if (sel == null || sel.Count == 0) return;

        TagsService.ToggleTagOnPaths(tag.Name, sel);
    }

    /// <summary>
    /// Tag menu item handler. The tag comes from the MenuItem's
    /// DataContext, falling back to its Tag.
    /// </summary>
    private void OnTagAssignClick(object sender, RoutedEventArgs e)
    {
        // Items generated from Tags carry the tag as DataContext; fixed items can set it in Tag.
        if (sender is not MenuItem mi) return;
        if (mi.DataContext is not FinderTag tag)
            tag = mi.Tag as FinderTag;
        if (tag == null) return;
        ToggleTagOnSelection(tag);
    }

    private void OnManageTagsClick(object sender, RoutedEventArgs e)
    {
        // Modal, so the window waits until tag management is closed.
        var win = new TagManagementWindow { Owner = this };
        win.ShowDialog();
    }

    /// <summary>
    /// Right-click "Who's Using..." handler. Opens a window listing the
    /// processes holding a lock on the selected item.
    /// </summary>
    private void OnCtxWhosUsing(object sender, RoutedEventArgs e)
    {
        // Each of these detail windows is modeless and owned by this window; ".." and pathless
        // rows are ignored.
        if (ActiveItemsView?.SelectedItem is not DirEntryRow row)
            return;
        if (row.Name == ".." || string.IsNullOrEmpty(row.Path)) return;
        var win = new FileLocksDialog(row.Path!);
        win.Owner = this;
        win.Show();
    }

    private void OnCtxPermissions(object sender, RoutedEventArgs e)
    {
        if (ActiveItemsView?.SelectedItem is not DirEntryRow row)
            return;
        if (row.Name == ".." || string.IsNullOrEmpty(row.Path)) return;
        var win = new FilePermissionsDialog(row.Path!);
        win.Owner = this;
        win.Show();
    }

    private void OnCtxFileDetails(object sender, RoutedEventArgs e)
    {
        if (ActiveItemsView?.SelectedItem is not DirEntryRow row)
            return;
        if (row.Name == ".." || string.IsNullOrEmpty(row.Path)) return;
        var win = new FileMetadataDialog(row.Path!);
        win.Owner = this;
        win.Show();
    }

    private void OnCtxComputeHashes(object sender, RoutedEventArgs e)
    {
        if (ActiveItemsView?.SelectedItem is not DirEntryRow row)
            return;
        // Files only, the same rule that enables the hash item when the context menu opens.
        if (row.Name == ".." || row.IsDirectory) return;
        if (string.IsNullOrEmpty(row.Path)) return;
        var win = new FileHashDialog(row.Path!);
        win.Owner = this;
        win.Show();
    }

    private async void OnCtxNewLink(object sender, RoutedEventArgs e)
    {
        var dir = ActiveTab?.CurrentPath;
        if (string.IsNullOrEmpty(dir)) return;
        var dlg = new CreateLinkDialog(dir!) { Owner = this };
        var ok = dlg.ShowDialog();
        // The listing is refreshed only when the dialog returns true.
        if (ok == true && ActiveTab != null)
        {
            try { await ActiveTab.RefreshAsync(); }
            catch { /* best-effort */ }
        }
    }

    private static void OpenButtonMenu(object sender)
    {
        // Toolbar buttons open their own ContextMenu on a left click, placed under the button.
        if (sender is not Button b || b.ContextMenu == null) return;
        b.ContextMenu.PlacementTarget = b;
        b.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        b.ContextMenu.IsOpen = true;
    }

    private void OnSortMenuClick(object sender, RoutedEventArgs e)
    {
        OpenButtonMenu(sender);
    }
    private void OnShareMenuClick(object sender, RoutedEventArgs e)
    {
        OpenButtonMenu(sender);
    }
    private void OnTagMenuClick(object sender, RoutedEventArgs e)
    {
        OpenButtonMenu(sender);
    }
    private void OnMoreMenuClick(object sender, RoutedEventArgs e)
    {
        OpenButtonMenu(sender);
    }

    private void OnSortMenuOpened(object sender, RoutedEventArgs e)
    {
        // Sets the check marks from the active tab, defaulting to Name and ascending without one.
        var col = ActiveTab?.SortColumn ?? "Name";
        var dir = ActiveTab?.SortDirection ?? ListSortDirection.Ascending;
        SortByName.IsChecked = col == "Name";
        SortByType.IsChecked = col == "Type";
        SortBySize.IsChecked = col == "Size";
        SortByModified.IsChecked = col == "Modified";
        SortAsc.IsChecked = dir == ListSortDirection.Ascending;
        SortDesc.IsChecked = dir == ListSortDirection.Descending;
        UseGroups.IsChecked = ActiveTab?.Grouping == DirGrouping.Kind;
    }

    private void OnUseGroupsClick(object sender, RoutedEventArgs e)
    {
        if (ActiveTab == null) return;
        // Toggles between Kind and None; the property change reaches OnActiveTabPropertyChanged,
        // which resets the tree.
        ActiveTab.Grouping = ActiveTab.Grouping == DirGrouping.Kind
            ? DirGrouping.None
            : DirGrouping.Kind;
    }

    private void OnSortByClick(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem mi) return;
        // The menu item's Tag names the sort key; a missing Tag sorts by Name.
        var key = mi.Tag as string ?? "Name";
        ActiveTab?.ToggleSort(key);
        RefreshListSortIndicators();
    }

    private void OnSortDirectionClick(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem mi) return;
        // A Tag of "Desc" means descending and any other value ascending; picking the current
        // direction changes nothing.
        var dir = (mi.Tag as string) == "Desc" ? ListSortDirection.Descending : ListSortDirection.Ascending;
        if (ActiveTab?.SortDirection == dir) return;
        ActiveTab?.SetSort(ActiveTab.SortColumn, dir);
        RefreshListSortIndicators();
    }
    private void OnShareCopyPathClick(object sender, RoutedEventArgs e)
    {
        // The selected real row's path, or the current folder when nothing usable is selected.
        var target = ResolveTargetPath();
        if (string.IsNullOrEmpty(target)) return;
        try { Clipboard.SetText(target); }
        catch { /* best-effort */ }
    }

    private void OnShareCopyNameClick(object sender, RoutedEventArgs e)
    {
        // Every selected name except "..", one per line.
        var sel = (ActiveItemsView?.SelectedItems ?? Array.Empty<object>())
            .OfType<DirEntryRow>()
            .Where(r => r != null && r.Name != "..")
            .Select(r => r.Name)
            .ToList();
        if (sel.Count == 0) return;
        try { Clipboard.SetText(string.Join(Environment.NewLine, sel)); }
        catch { /* best-effort */ }
    }

    private void OnShareCopyFileClick(object sender, RoutedEventArgs e)
    {
        var list = ActiveItemsView;
        if (list == null) return;
        var paths = list.SelectedItems.OfType<DirEntryRow>()
            .Where(r => r != null && !string.IsNullOrEmpty(r.Path) && r.Name != "..")
            .Select(r => r.Path!)
            .ToArray();
        if (paths.Length == 0) return;
        try
        {
            // A file drop list, so pasting in the system shell copies the files themselves, not
            // their paths as text.
            var sc = new System.Collections.Specialized.StringCollection();
            sc.AddRange(paths);
            Clipboard.SetFileDropList(sc);
        }
        catch { /* best-effort */ }
    }

    private void OnShareEmailClick(object sender, RoutedEventArgs e)
    {
        var target = ResolveTargetPath();
        if (string.IsNullOrEmpty(target)) return;
        try
        {
            // Only the path goes into the body, percent-encoded like the subject; no file is
            // attached.
            var encoded = Uri.EscapeDataString(target);
            var subject = Uri.EscapeDataString("File: " + System.IO.Path.GetFileName(target));
            var url = $"mailto:?subject={subject}&body={encoded}";
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }
        catch { /* best-effort */ }
    }

    private void OnMoreShowInExplorerClick(object sender, RoutedEventArgs e)
    {
        var target = ResolveTargetPath();
        if (string.IsNullOrEmpty(target)) return;
        try
        {
            // "/select," opens the parent folder with the item highlighted; the quotes keep paths
            // with spaces whole.
            System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + target + "\"");
        }
        catch { /* best-effort */ }
    }

    private string? ResolveTargetPath()
    {
        // Shared by copy-path, email and show-in-explorer.
        if (ActiveItemsView?.SelectedItem is DirEntryRow row && !string.IsNullOrEmpty(row.Path) && row.Name != "..")
            return row.Path;
        return ActiveTab?.CurrentPath;
    }

    private void OnSidebarTagClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button b) return;
        var tag = b.Tag as FinderTag ?? b.DataContext as FinderTag;
        if (tag == null) return;
        // Clicking the tag whose listing is already shown leaves it.
        if (_tagFilterView != null && _tagFilterView.Tag == tag)
        {
            ExitTagFilter();
            return;
        }
        EnterTagFilter(tag);
    }

    private void EnterTagFilter(FinderTag tag)
    {
        if (tag == null) return;
        // Fresh filter view bound to the same sidebar tag. Saves a
        // reference to the original tab so it survives the round-trip,
        // then swaps DataContext.
        var view = new FinderTagFilterView { Tag = tag };
        // Rows come from a snapshot of all tag assignments, matched by tag name ignoring case;
        // paths for which FromFileSystem gives null are skipped.
        foreach (var kv in TagAssignmentIndex.SnapshotAssignments())
        {
            if (kv.Value == null) continue;
            bool found = false;
            foreach (var t in kv.Value)
            {
                if (string.Equals(t, tag.Name, StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                    break;
                }
            }
            if (!found) continue;
            var row = DirEntryRow.FromFileSystem(kv.Key);
            if (row != null) view.Entries.Add(row);
        }
        // The first suspended tab is kept when moving from one filter listing to another.
        if (_suspendedTab == null) _suspendedTab = ActiveTab;
        _tagFilterView = view;
        DataContext = view;
        // The List-view column chooser is tied to the active tab; suspend
        // it while the filtered listing is shown.
        if (_columnBinder != null) _columnBinder.Suspended = true;

        // Only the chosen tag stays highlighted; every other sidebar entry is cleared.
        foreach (var t in Tags)
            t.IsActive = ReferenceEquals(t, tag);
        foreach (var f in Favorites) f.IsActive = false;
        foreach (var l in Locations) l.IsActive = false;
        foreach (var s in BuiltInFavorites) s.IsActive = false;
        foreach (var s in BuiltInLocations) s.IsActive = false;

        CurrentFolderDisplay = $"Tag: {tag.Name}";
        FooterSummary = string.Empty;
        ActiveItemsView?.Items.Refresh();
    }

    private void ExitTagFilter()
    {
        if (_tagFilterView == null) return;
        _tagFilterView = null;
        foreach (var t in Tags) t.IsActive = false;
        foreach (var s in BuiltInFavorites) s.IsActive = false;
        foreach (var s in BuiltInLocations) s.IsActive = false;
        // The listing goes back to the tab that is active now. The tab's own back stack was never
        // touched, so the browsing history is still there.
        DataContext = ActiveTab;
        // The suspended tab reference is dropped and the column chooser resumes; the chrome and
        // sidebar are rebuilt from the active tab.
        _suspendedTab = null;
        if (_columnBinder != null) _columnBinder.Suspended = false;
        RefreshChromeFromActiveTab();
        RefreshSidebarActiveStates();
    }

    /// <summary>
    /// Seeds the built-in sidebar entries: "Recents" under favourites,
    /// "Network" and "Trash" under locations.
    /// </summary>
    private void SeedBuiltInSidebarEntries()
    {
        // Both lists are cleared first, so calling this again does not duplicate entries; the
        // glyphs here are asset paths.
        BuiltInFavorites.Clear();
        BuiltInFavorites.Add(new FinderSidebarSpecialEntry
        {
            Name = "Recents",
            Glyph = "/Assets/Finder/sidebar/recents.png",
            Kind = FinderSidebarSpecialKind.Recents
        });
        BuiltInLocations.Clear();
        BuiltInLocations.Add(new FinderSidebarSpecialEntry
        {
            Name = "Network",
            Glyph = "/Assets/Finder/sidebar/network.png",
            Kind = FinderSidebarSpecialKind.Network
        });
        BuiltInLocations.Add(new FinderSidebarSpecialEntry
        {
            Name = "Trash",
            Glyph = "/Assets/Finder/sidebar/trash.png",
            Kind = FinderSidebarSpecialKind.Trash
        });
    }

    private void OnSidebarSpecialClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button b) return;
        var entry = b.Tag as FinderSidebarSpecialEntry ?? b.DataContext as FinderSidebarSpecialEntry;
        if (entry == null) return;
        // Recents toggles like a tag. Network and Trash start the system shell on a shell folder
        // rather than listing anything here.
        switch (entry.Kind)
        {
            case FinderSidebarSpecialKind.Recents:
                if (_tagFilterView != null && _tagFilterView.Source == entry)
                {
                    ExitTagFilter();
                    break;
                }
                EnterRecentsView(entry);
                break;
            case FinderSidebarSpecialKind.Network:
                TryStartShellFolder(@"shell:NetworkPlacesFolder");
                break;
            case FinderSidebarSpecialKind.Trash:
                TryStartShellFolder(@"shell:RecycleBinFolder");
                break;
        }
    }

    private static void TryStartShellFolder(string shellPath)
    {
        // Starts explorer.exe with the shell path as argument; a failed start is swallowed.
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = shellPath,
                UseShellExecute = true
            });
        }
        catch { /* best-effort */ }
    }

    /// <summary>
    /// Recents view: a flat listing of the settings-backed MRU paths.
    /// Suspends the active tab same as a tag filter so the back-stack
    /// stays intact across the round-trip.
    /// </summary>
    private void EnterRecentsView(FinderSidebarSpecialEntry entry)
    {
        var view = new FinderTagFilterView { Source = entry };
        // Rows follow the recents order, newest first; paths that no longer give a row are
        // skipped.
        foreach (var path in _settings?.FinderRecentPaths ?? new List<string>())
        {
            var row = DirEntryRow.FromFileSystem(path);
            if (row != null) view.Entries.Add(row);
        }
        if (_suspendedTab == null) _suspendedTab = ActiveTab;
        _tagFilterView = view;
        DataContext = view;
        if (_columnBinder != null) _columnBinder.Suspended = true;

        foreach (var t in Tags) t.IsActive = false;
        foreach (var f in Favorites) f.IsActive = false;
        foreach (var l in Locations) l.IsActive = false;
        foreach (var s in BuiltInFavorites) s.IsActive = ReferenceEquals(s, entry);
        foreach (var s in BuiltInLocations) s.IsActive = false;

        CurrentFolderDisplay = "Recents";
        FooterSummary = string.Empty;
        ActiveItemsView?.Items.Refresh();
    }

    /// <summary>
    /// Upper bound on remembered recent folders.
    /// </summary>
    private const int RecentsCap = 20;

    /// <summary>
    /// Pushes a navigated path onto the settings-backed MRU list, bounded
    /// to <see cref="RecentsCap"/> entries; dedupes by path so a bounce
    /// between two folders doesn't bloat the list with duplicates.
    /// </summary>
    private void PushRecent(string path)
    {
        if (string.IsNullOrEmpty(path)) return;
        if (_settings is null) return;
        // With no list yet, a new one is made and assigned back at the end. Pushing A onto [B, A,
        // C] gives [A, B, C]; a 21st path drops the oldest. Only memory changes here; OnClosed
        // saves it.
        var list = _settings.FinderRecentPaths ?? new List<string>();
        // Remove any duplicate (case-insensitive) so the entry bubbles
        // to the top.
        list.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
        list.Insert(0, path);
        while (list.Count > RecentsCap)
            list.RemoveAt(list.Count - 1);
        _settings.FinderRecentPaths = list;
    }

    /// <summary>
    /// Walks the Favorites and Locations collections after a navigation
    /// to flip each one's <see cref="FinderSidebarLocation.IsActive"/>
    /// flag (or the favourite equivalent) so only the row equal to the
    /// active tab's current path is highlighted.
    /// </summary>
    private void RefreshSidebarActiveStates()
    {
        // Trailing separators are trimmed on both sides, so "C:\Users\" and "C:\Users" match.
        // Built-in entries and tags are not touched.
        var current = NormalizePath(ActiveTab?.CurrentPath ?? string.Empty);
        foreach (var fav in Favorites)
            fav.IsActive = !string.IsNullOrEmpty(fav.Path)
                && string.Equals(NormalizePath(fav.Path), current, StringComparison.OrdinalIgnoreCase);
        foreach (var loc in Locations)
            loc.IsActive = !string.IsNullOrEmpty(loc.Path)
                && string.Equals(NormalizePath(loc.Path), current, StringComparison.OrdinalIgnoreCase);
    }

    private void SyncLocations()
    {
        // Rebuilt wholesale from the volume list, then the highlight is recomputed.
        Locations.Clear();
        if (_viewModel?.Volumes == null) return;
        foreach (var item in _viewModel.Volumes)
        {
            if (item is not VolumeRow row) continue;
            if (string.IsNullOrEmpty(row.Path)) continue;
            Locations.Add(new FinderSidebarLocation { Volume = row });
        }
        RefreshSidebarActiveStates();
    }

    private static string NormalizePath(string p)
    {
        // "C:\" becomes "C:", so roots compare the same with or without the separator.
        if (string.IsNullOrEmpty(p)) return string.Empty;
        return p.TrimEnd('\\', '/');
    }

    private async void OnFavoriteClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button b) return;
        if (b.Tag is not FinderFavorite fav) return;
        if (string.IsNullOrEmpty(fav.Path)) return;
        // Goes through NavigateAsync, so it also leaves any filter listing and adds to recents.
        await NavigateAsync(fav.Path!);
    }

    private void OnCtxAddToSidebar(object sender, RoutedEventArgs e)
    {
        // Add the right-clicked row (if it's a directory) or the current pane path
        // to the sidebar's FINDER FAVORITES list. Mirrors Mac Finder's
        // "Add to Sidebar" gesture on folders.
        string? path = null;
        // A selected folder is added under its own name; otherwise the current folder, under its
        // display name.
        string? name = null;
        if (ActiveItemsView?.SelectedItem is DirEntryRow row &&
            row.IsDirectory && !string.IsNullOrEmpty(row.Path))
        {
            path = row.Path;
            name = row.Name;
        }
        else if (ActiveTab != null && !string.IsNullOrEmpty(ActiveTab.CurrentPath))
        {
            path = ActiveTab.CurrentPath;
            name = DisplayNameForPath(path!);
        }
        if (string.IsNullOrEmpty(path)) return;
        // A path already present, compared after normalising and ignoring case, is not added
        // again.
        var normalized = NormalizePath(path!);
        foreach (var f in Favorites)
        {
            if (string.Equals(NormalizePath(f.Path), normalized, StringComparison.OrdinalIgnoreCase))
                return;
        }
        Favorites.Add(new FinderFavorite
        {
            Path = path!,
            DisplayName = string.IsNullOrEmpty(name) ? path! : name!,
            Glyph = "\uE8B7"
        });
        SaveFavoritesToSettings();
        RefreshSidebarActiveStates();
    }

    private void OnFavoriteRemove(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem mi) return;
        if (mi.Tag is not FinderFavorite fav) return;
        // Persisted only when the item was really in the list.
        if (!Favorites.Remove(fav)) return;
        SaveFavoritesToSettings();
    }

    private void OnFavoriteRename(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem mi) return;
        if (mi.Tag is not FinderFavorite fav) return;
        var initial = fav.DisplayName ?? string.Empty;
        var proposed = InputDialog.Prompt(this, "Rename favorite", "Name:", initial);
        if (string.IsNullOrWhiteSpace(proposed)) return;
        proposed = proposed.Trim();
        if (proposed == fav.DisplayName) return;
        // The item is replaced at the same index rather than edited, so the collection raises a
        // replace change and the bound row redraws; IsActive is carried over.
        var idx = Favorites.IndexOf(fav);
        if (idx < 0) return;
        Favorites[idx] = new FinderFavorite
        {
            Path = fav.Path,
            DisplayName = proposed,
            Glyph = fav.Glyph,
            IsActive = fav.IsActive
        };
        SaveFavoritesToSettings();
    }

    private async void OnNewTabClick(object sender, RoutedEventArgs e)
    {
        await OpenNewTabAsync();
    }

    private async Task OpenNewTabAsync()
    {
        if (_pane is null) return;
        // Duplicate the active tab's folder by default - mirrors the
        // Mac Finder convention. The user can navigate elsewhere from
        // there.
        var nextTab = _pane.DuplicateActiveTab();
        // DuplicateActiveTab can return null, and then no tab opens; an open failure leaves the
        // tab in place.
        if (nextTab == null) return;
        try { await nextTab.OpenAsync(nextTab.CurrentPath!); }
        catch { /* best-effort; tab is usable on next refresh */ }
    }

    private void OnTabListPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Middle-click closes a tab. The walk goes up from the clicked element to its ListBoxItem,
        // whose DataContext is the tab.
        if (e.ChangedButton != MouseButton.Middle) return;
        var host = e.OriginalSource as DependencyObject;
        while (host != null && host is not ListBoxItem)
            host = VisualTreeHelper.GetParent(host);
        if (host is not ListBoxItem lbi) return;
        if (lbi.DataContext is not DirectoryPaneViewModel tab) return;
        _pane?.CloseTab(tab);
        e.Handled = true;
    }

    private void OnTabListButtonClick(object sender, RoutedEventArgs e)
    {
        // The close button's Tag carries the tab it belongs to.
        if (e.OriginalSource is not Button b) return;
        if (b.Tag is not DirectoryPaneViewModel tab) return;
        _pane?.CloseTab(tab);
        e.Handled = true;
    }

    private void UpdateTabStripVisibility()
    {
        // The strip shows only with two or more tabs.
        var many = _pane != null && _pane.HasMultipleTabs;
        TabStripRow.Visibility = many ? Visibility.Visible : Visibility.Collapsed;
    }

    private async Task RestoreBackgroundTabsAsync(string[] paths)
    {
        if (_pane == null || paths == null || paths.Length == 0) return;
        // Each saved path that still exists becomes a tab and opens in saved order. The tab active
        // at the start is then selected again, in case adding tabs changed it.
        var originalActive = _pane.ActiveTab;
        foreach (var p in paths)
        {
            if (string.IsNullOrEmpty(p)) continue;
            if (!Directory.Exists(p)) continue; // skip stale entries
            var tab = _pane.AddTab(p);
            try { await tab.OpenAsync(p); }
            catch { /* best-effort; tab stays selectable */ }
        }
        // Restore the originally-saved active tab so closing/reopening
        // the Finder window doesn't silently switch pages.
        if (originalActive != null && _pane.Tabs.Contains(originalActive))
            _pane.SetActiveTab(originalActive);
    }

    // ---- Drag-to-tab (listing → background tab move/copy) ----

    private Point _dragStartPoint;
    /// <summary>
    /// Selection snapshot taken on mouse down; _dragStartPoint is shared with the favourite drags.
    /// </summary>
    private DirEntryRow[]? _pendingDragRows;

    private void OnEntriesDragStartCapture(object sender, MouseButtonEventArgs e)
    {
        // The selection is read at press time, before the drag can change it; with no visible list
        // the snapshot is cleared.
        _dragStartPoint = e.GetPosition(null);
        // Snapshot the current selection so the drag carries every
        // selected path. Skip ".." rows - they're parent-nav
        // placeholders, not files.
        if (ActiveItemsView?.SelectedItems == null)
        {
            _pendingDragRows = null;
            return;
        }
        _pendingDragRows = ActiveItemsView.SelectedItems
            .OfType<DirEntryRow>()
            .Where(r => r != null && !string.IsNullOrEmpty(r.Path) && r.Name != "..")
            .ToArray();
    }

    private void OnEntriesDragMove(object sender, MouseEventArgs e)
    {
        // A drag starts only with the left button held and after moving past the system drag
        // distance on either axis.
        if (e.LeftButton != MouseButtonState.Pressed) return;
        if (_pendingDragRows is not { Length: > 0 }) return;
        var p = e.GetPosition(null);
        if (Math.Abs(p.X - _dragStartPoint.X) < SystemParameters.MinimumHorizontalDragDistance
            && Math.Abs(p.Y - _dragStartPoint.Y) < SystemParameters.MinimumVerticalDragDistance) return;

        var paths = _pendingDragRows.Select(r => r.Path!).ToArray();
        var data = new DataObject();
        data.SetData(DataFormats.FileDrop, paths);
        // Cleared before DoDragDrop, which does not return until the drop ends, so one press
        // starts at most one drag.
        _pendingDragRows = null;
        try
        {
            DragDrop.DoDragDrop((DependencyObject)sender, data,
                DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
        }
        catch { /* drag may be cancelled or interrupted */ }
    }

    /// <summary>
    /// Hit-tests the tab strip at the drag position and walks up the
    /// visual tree to the ListBoxItem (if any) under the cursor.
    /// </summary>
    private static ListBoxItem? TabItemUnderCursor(ListBox host, DragEventArgs e)
    {
        // Use the host's own coordinate system for the hit test.
        var dependencyPos = e.GetPosition(host);
        // Hit-tests the host and walks up from the element under the cursor; null when it is not
        // over a tab item.
        var hit = host.InputHitTest(dependencyPos) as DependencyObject;
        while (hit != null && hit is not ListBoxItem)
            hit = VisualTreeHelper.GetParent(hit);
        return hit as ListBoxItem;
    }

    private void OnTabListDragOver(object sender, DragEventArgs e)
    {
        // Only file drops are accepted, and only onto a tab other than the active one, since those
        // files already came from its folder.
        if (!e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            return;
        }
        var item = TabItemUnderCursor(TabList, e);
        var target = item?.DataContext as DirectoryPaneViewModel;
        if (target == null || ReferenceEquals(target, ActiveTab))
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            return;
        }
        // Ctrl held = copy; otherwise default to move.
        e.Effects = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey
            ? DragDropEffects.Copy
            : DragDropEffects.Move;
        // Holding Ctrl shows copy; otherwise move.
        e.Handled = true;
    }

    private async void OnTabListDrop(object sender, DragEventArgs e)
    {
        // The target is checked again at drop time, and it also needs a current path.
        if (!e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            e.Handled = true;
            return;
        }
        var item = TabItemUnderCursor(TabList, e);
        var target = item?.DataContext as DirectoryPaneViewModel;
        if (target == null || ReferenceEquals(target, ActiveTab) || string.IsNullOrEmpty(target.CurrentPath))
        {
            e.Handled = true;
            return;
        }
        if (e.Data.GetData(DataFormats.FileDrop) is not string[] paths || paths.Length == 0)
        {
            e.Handled = true;
            return;
        }
        // Ctrl at the moment of the drop decides copy or move. The target tab's view model runs it
        // with AutoRename on name clashes, and errors are swallowed.
        bool copy = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
        try
        {
            if (copy)
                await target.CopyAsync(paths, target.CurrentPath!, Foundation.Shell.Contracts.V1.Operations.ConflictPolicy.AutoRename);
            else
                await target.MoveAsync(paths, target.CurrentPath!, Foundation.Shell.Contracts.V1.Operations.ConflictPolicy.AutoRename);
        }
        catch { /* best-effort */ }
        e.Handled = true;
    }

    /// <summary>
    /// Private data format that marks a favourite being reordered, keeping it apart from file
    /// drops.
    /// </summary>
    private const string FavoriteDragFormat = "FinderFavoriteDragItem";

    private void OnFavoritesDragOver(object sender, DragEventArgs e)
    {
        // A favourite being reordered is accepted as a move; file drops are accepted only as
        // links.
        if (e.Data.GetDataPresent(FavoriteDragFormat))
        {
            e.Effects = DragDropEffects.Move;
            e.Handled = true;
            return;
        }
        if (!e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            return;
        }
        // Every dropped path must be an existing directory, otherwise
        // the new favourite row would point at a file.
        var paths = e.Data.GetData(DataFormats.FileDrop) as string[];
        // Every dropped path must be an existing directory, or the whole drop is refused.
        if (paths is not { Length: > 0 } || !paths.All(p => !string.IsNullOrEmpty(p) && Directory.Exists(p)))
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            return;
        }
        e.Effects = DragDropEffects.Link;
        e.Handled = true;
    }

    private void OnFavoritesDrop(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(FavoriteDragFormat))
        {
            // Reorder a favourite to the bottom.
            var src = e.Data.GetData(FavoriteDragFormat) as FinderFavorite;
            // A favourite dropped on the list area rather than on a row moves to the end.
            if (src != null && Favorites.Contains(src))
            {
                Favorites.Move(Favorites.IndexOf(src), Favorites.Count - 1);
                SaveFavoritesToSettings();
            }
            e.Handled = true;
            return;
        }
        if (!e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            e.Handled = true;
            return;
        }
        var paths = e.Data.GetData(DataFormats.FileDrop) as string[];
        if (paths == null)
        {
            e.Handled = true;
            return;
        }
        // Each existing directory not already listed becomes a favourite named by
        // DisplayNameForPath; files and duplicates are skipped. The list is saved even when
        // nothing was added.
        foreach (var p in paths)
        {
            if (string.IsNullOrEmpty(p) || !Directory.Exists(p)) continue;
            var normalized = NormalizePath(p);
            bool already = false;
            foreach (var f in Favorites)
            {
                if (string.Equals(NormalizePath(f.Path), normalized, StringComparison.OrdinalIgnoreCase))
                { already = true; break; }
            }
            if (already) continue;
            Favorites.Add(new FinderFavorite
            {
                Path = p,
                DisplayName = DisplayNameForPath(p),
                Glyph = ""
            });
        }
        SaveFavoritesToSettings();
        RefreshSidebarActiveStates();
        e.Handled = true;
    }

    // ---- Drop onto a specific favourites row (above/below) ----

    private void OnFavoriteDragStart(object sender, MouseButtonEventArgs e)
    {
        // Records the press point for the drag-distance check in OnFavoriteDragMove.
        _dragStartPoint = e.GetPosition(null);
    }

    private void OnFavoriteDragMove(object sender, MouseEventArgs e)
    {
        // Starts a move drag that carries the favourite object itself once the pointer passes the
        // system drag distance.
        if (e.LeftButton != MouseButtonState.Pressed) return;
        if (sender is not Button b) return;
        if (b.DataContext is not FinderFavorite fav) return;
        var p = e.GetPosition(null);
        if (Math.Abs(p.X - _dragStartPoint.X) < SystemParameters.MinimumHorizontalDragDistance
            && Math.Abs(p.Y - _dragStartPoint.Y) < SystemParameters.MinimumVerticalDragDistance) return;
        var data = new DataObject();
        data.SetData(FavoriteDragFormat, fav);
        try { DragDrop.DoDragDrop(b, data, DragDropEffects.Move); }
        catch { /* best-effort */ }
    }

    private void OnFavoriteRowDragOver(object sender, DragEventArgs e)
    {
        // Other drag formats are left unhandled, so they continue along the route to other
        // handlers.
        if (!e.Data.GetDataPresent(FavoriteDragFormat)) return;
        e.Effects = DragDropEffects.Move;
        e.Handled = true;
    }

    private void OnFavoriteRowDrop(object sender, DragEventArgs e)
    {
        if (!e.Data.GetDataPresent(FavoriteDragFormat)) return;
        if (e.Data.GetData(FavoriteDragFormat) is not FinderFavorite src) return;
        if (sender is not Button b) return;
        if (b.DataContext is not FinderFavorite target) return;
        // Dropping onto itself changes nothing.
        if (ReferenceEquals(src, target))
        {
            e.Handled = true;
            return;
        }
        var fromIdx = Favorites.IndexOf(src);
        var toIdx = Favorites.IndexOf(target);
        if (fromIdx < 0 || toIdx < 0) { e.Handled = true; return; }
        // The lower half of the target row inserts after it, the upper half before it. The index
        // then shifts by one when moving down: in [a,b,c,d,e], dropping b below d gives 4, then 3,
        // and Move(1,3) yields [a,c,d,b,e].
        var pos = e.GetPosition(b);
        bool below = pos.Y > b.ActualHeight / 2;
        var newIdx = below ? toIdx + 1 : toIdx;
        if (fromIdx < newIdx) newIdx -= 1;
        // Clamped into the list's range; an unchanged index ends without saving.
        newIdx = Math.Max(0, Math.Min(newIdx, Favorites.Count - 1));
        if (newIdx == fromIdx) { e.Handled = true; return; }
        Favorites.Move(fromIdx, newIdx);
        SaveFavoritesToSettings();
        e.Handled = true;
    }

    private string[]? CollectBackgroundTabPaths()
    {
        // Paths of every tab except the active one, in tab order; null when there is no pane, no
        // active tab or no other tab with a path.
        if (_pane == null || _pane.ActiveTab == null) return null;
        var list = new List<string>();
        foreach (var t in _pane.Tabs)
        {
            if (ReferenceEquals(t, _pane.ActiveTab)) continue;
            if (string.IsNullOrEmpty(t.CurrentPath)) continue;
            list.Add(t.CurrentPath!);
        }
        return list.Count > 0 ? list.ToArray() : null;
    }
}
