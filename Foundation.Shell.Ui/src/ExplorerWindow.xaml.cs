using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using Markdig;
using Foundation.Shell.Transport;
using Foundation.Shell.Ui.Localization;
using System.IO.Compression;
using Foundation.Shell.Contracts.V1.Operations;

namespace Foundation.Shell.Ui;

/// <summary>
/// Explorer-style file browser. Toolbar (Back/Forward/Up/Refresh),
/// breadcrumb bar, nav tree, tabs, and a sortable details-mode list with
/// drag-drop, type-ahead search, and inline rename.
/// </summary>
public partial class ExplorerWindow : Window
{
    private readonly MainViewModel _viewModel = new();
    private PaneViewModel? _pane;
    private ColumnVisibilityBinder? _columnBinder;
    private UiSettings _settings = SettingsStore.Load();

    // Left nav tree root nodes. Public so the TreeView can bind to them.
    public ObservableCollection<NavTreeNode> NavTreeRoots { get; } = new();

    /// <summary>The MainViewModel that owns the backend pipe transport.</summary>
    public MainViewModel ViewModel => _viewModel;

    /// <summary>Currently-active directory tab. All navigation, sort,
    /// view-mode, and dirty-watch state transits through this.</summary>
    private DirectoryPaneViewModel? ActiveTab => _pane?.ActiveTab;

    private System.Action<UiSettings>? _settingsChangedHandler;
    private System.Action<IReadOnlyList<string>>? _tagAssignmentsHandler;

    private NavTreeNode? _quickAccessNode;
    private NavTreeNode? _localNode;
    private NavTreeNode? _removableNode;
    private NavTreeNode? _networkNode;
    private NavTreeNode? _cloudNode;
    private readonly string? _initialPathOverride;
    private DirectoryPaneViewModel? _activeTabSubscribed;

    public ExplorerWindow() : this(initialPath: null) { }

    public ExplorerWindow(string? initialPath)
    {
        InitializeComponent();
        _initialPathOverride = initialPath;
        ApplyWindowGeometry();
        Loaded += OnLoaded;
        Closed += OnClosed;
    }

    /// <summary>
    /// Restore the saved window size. Skipped when the saved size is
    /// unreasonably narrow / short.
    /// </summary>
    private void ApplyWindowGeometry()
    {
        var s = _settings;
        if (s is null) return;
        // A saved size below 600×400 is ignored and the XAML default size is kept. Width and
        // height are checked on their own.
        if (s.WindowWidth is { } w && w >= 600) Width = w;
        if (s.WindowHeight is { } h && h >= 400) Height = h;
    }

    // ---------------------------------------------------------------
    //  Lifecycle
    // ---------------------------------------------------------------
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        await _viewModel.InitializeAsync();
        // If there is no transport, the window stays empty: no pane, tree or tab is built. Later
        // handlers find ActiveTab null and return early.
        if (_viewModel.Transport is null) return;

        // Single root pane that owns the active tab.
        var initial = ResolveInitialPath();
        _pane = new PaneViewModel(_viewModel.Transport, _viewModel.Volumes, initial);
        _pane.PropertyChanged += OnPanePropertyChanged;

        _columnBinder = ColumnVisibilityBinder.Attach(_pane, Entries);
        if (_pane.ActiveTab is not null)
            _pane.ActiveTab.ViewMode = _settings?.ExplorerViewMode ?? ExplorerViewMode.Details;
        DataContext = _pane;
        ApplyActiveTabDataContexts();

        BuildNavTree();
        _viewModel.Volumes.CollectionChanged += (_, __) => RebuildVolumeGroups();

        _settingsChangedHandler = OnSettingsBusChanged;
        SettingsBus.Changed += _settingsChangedHandler;
        SeedTags();

        _tagAssignmentsHandler = OnTagAssignmentsChanged;
        Foundation.Shell.Ui.Tags.TagAssignmentIndex.AssignmentsChanged += _tagAssignmentsHandler;

        // Re-walk the volume tree when the mount layout changes.
        _viewModel.FoundationMountPathsChanged += RebuildVolumeGroups;

        // Pane tab-close button: the DataTemplate wires Button.Click on
        // each tab item — handle it once at the list level.
        TabList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnTabListButtonClick));

        // Restore sort before opening so the first paint is the right order.
        if (_settings?.ExplorerPane is { } pref && _initialPathOverride is null)
        {
            // When the ActiveTab! assertions run, the PaneViewModel has been built from an initial
            // path. It is assumed to always have an active tab at this point.
            ActiveTab!.SetSort(pref.SortColumn, pref.SortDirection);
        }
        await ActiveTab!.OpenAsync(initial);

        SortHeaderHelper.UpdateSortIndicators(Entries, ActiveTab.SortColumn, ActiveTab.SortDirection);

        ApplyDetailsPaneVisibility(_settings?.ExplorerDetailsPaneVisible == true);

        // Cache original view state and re-apply it by explicit reference.
        _savedGridView = Entries.View as GridView;
        _savedItemsPanel = Entries.ItemsPanel;
        ApplyViewMode(_settings?.ExplorerViewMode ?? ExplorerViewMode.Details);

        // Live-update the details pane as the user moves selection.
        Entries.SelectionChanged += (_, __) => RefreshDetailsPane();
        RefreshDetailsPane();

        // Wire the command bar to the current directory + selection.
        CommandBarControl.Initialize(BuildCommandContext, this);

        // Kind-filter chips changed → refresh the visible-rows count.
        KindChips.FilterChanged += OnKindFilterChanged;

        Entries.Focus();
        // The first row is selected so keyboard navigation and the details pane have a target
        // straight away. It only happens when the list has rows and nothing is selected yet.
        if (Entries.Items.Count > 0 && Entries.SelectedItem is null)
            Entries.SelectedIndex = 0;

        // Restore background tabs after the active one is painted.
        if (_initialPathOverride is null && _settings?.ExplorerPane?.BackgroundTabPaths is { } bg)
        {
            await RestoreBackgroundTabsAsync(_pane, bg);
        }
    }

    private static async Task RestoreBackgroundTabsAsync(PaneViewModel pane, string[] paths)
    {
        if (pane is null || paths is null || paths.Length == 0) return;
        var originalActive = pane.ActiveTab;
        foreach (var p in paths)
        {
            // Saved paths that are empty or no longer exist are skipped silently. One missing
            // folder does not cancel restoring the others.
            if (string.IsNullOrEmpty(p) || !System.IO.Directory.Exists(p)) continue;
            // AddTab may make the new tab active. The originally active tab is therefore
            // reselected afterwards, but only if it is still open.
            var tab = pane.AddTab(p);
            try { await tab.OpenAsync(p); } catch { /* listing failures aren't fatal */ }
        }
        // Give focus back to the originally active tab if it is still open.
        if (originalActive is not null && pane.Tabs.Contains(originalActive))
            pane.SetActiveTab(originalActive);
    }

    // ---------------------------------------------------------------
    //  Tabs
    // ---------------------------------------------------------------
    private void OnTabListButtonClick(object sender, RoutedEventArgs e)
    {
        // The DataTemplate close Button carries its tab in Tag.
        if (e.OriginalSource is not Button btn) return;
        if (btn.Tag is not DirectoryPaneViewModel tab) return;
        _pane?.CloseTab(tab);
        e.Handled = true;
    }

    private string ResolveInitialPath()
    {
        // The first existing candidate wins: explicit path, then the saved active-tab path, then
        // the user profile. C:\ is the last fallback, returned without checking that it exists.
        if (!string.IsNullOrEmpty(_initialPathOverride) && Directory.Exists(_initialPathOverride))
            return _initialPathOverride;
        var saved = _settings?.ExplorerPane?.Path;
        if (!string.IsNullOrEmpty(saved) && Directory.Exists(saved)) return saved;
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        return Directory.Exists(home) ? home : "C:\\";
    }

    /// <summary>Rebinds Entries / BreadcrumbHost to the new
    /// <see cref="PaneViewModel.ActiveTab"/> and refreshes the
    /// Back/Forward button-state subscription. Called from
    /// <see cref="OnLoaded"/> before the first listing and from
    /// <see cref="OnPanePropertyChanged"/> on tab switch.</summary>
    private void ApplyActiveTabDataContexts()
    {
        Entries.DataContext = ActiveTab;
        BreadcrumbHost.DataContext = ActiveTab;
        if (ActiveTab is not null)
        {
            // The ".." row is hidden in this window. Handlers here still test for ".." wherever
            // they read rows.
            ActiveTab.HideParentRow = true;
            ActiveTab.ApplyEntryFilter();

            // Keep the visible filter bar in sync with the new tab's
            // filter state.
            if (FilterBar.Visibility == Visibility.Visible)
            {
                FilterBox.Text = ActiveTab.FilterText;
                KindChips.Bind(ActiveTab);
                FilterCountText.Text = ActiveTab.FilterSummary;
            }
        }

        // Idempotent unsubscribe-then-subscribe so multiple tab switches
        // don't leave a chain of CanGoBack handlers attached.
        if (_activeTabSubscribed is not null)
            _activeTabSubscribed.PropertyChanged -= OnActiveTabPropertyChanged;
        _activeTabSubscribed = ActiveTab;
        if (_activeTabSubscribed is not null)
            _activeTabSubscribed.PropertyChanged += OnActiveTabPropertyChanged;
        RefreshHistoryButtons();
    }

    /// <summary>Switches the Entries ListView between details and
    /// thumbnail mode. Persisted to settings so the next launch remembers
    /// the choice. Details mode restores the cached GridView and items
    /// panel captured on load.</summary>
    private void OnViewDetailsClick(object sender, RoutedEventArgs e)
        => ApplyViewMode(ExplorerViewMode.Details);

    private void OnViewThumbnailsClick(object sender, RoutedEventArgs e)
        => ApplyViewMode(ExplorerViewMode.Thumbnails);

    private GridView? _savedGridView;
    private ItemsPanelTemplate? _savedItemsPanel;

    private void ApplyViewMode(ExplorerViewMode mode)
    {
        // The mode is stored in three places: the in-memory settings, the persisted store and the
        // active tab. Tab switches read the tab's copy, and new tabs read the settings copy.
        _settings.ExplorerViewMode = mode;
        try { SettingsStore.Update(s => s.ExplorerViewMode = mode); }
        catch { /* best-effort */ }
        if (ActiveTab is not null) ActiveTab.ViewMode = mode;

        // Each mode has its own group style. The collection is cleared first so that only one
        // group style is ever applied.
        Entries.GroupStyle.Clear();
        Entries.GroupStyle.Add(
            (GroupStyle)FindResource(mode == ExplorerViewMode.Thumbnails
                ? "ThumbnailGroupStyle"
                : "DetailsGroupStyle"));

        if (mode == ExplorerViewMode.Thumbnails)
        {
            // Tile rendering: drop the GridView, swap in the tile DataTemplate
            // and a WrapPanel ItemsPanel, and swap the row style for the tile
            // selection style.
            Entries.View = null;
            Entries.ItemTemplate = (DataTemplate)FindResource("ThumbnailTileTemplate");
            Entries.ItemsPanel    = (ItemsPanelTemplate)FindResource("ExplorerThumbnailItemsPanel");
            Entries.ItemContainerStyle = (Style)FindResource("ExplorerTileItemStyle");
            // The horizontal scrollbar is disabled so the WrapPanel wraps tiles at the viewport
            // width instead of laying them out in one endless row.
            ScrollViewer.SetHorizontalScrollBarVisibility(Entries, ScrollBarVisibility.Disabled);
            ScrollViewer.SetVerticalScrollBarVisibility(Entries, ScrollBarVisibility.Auto);
        }
        else
        {
            Entries.ItemTemplate = null;
            Entries.View         = _savedGridView;
            Entries.ItemsPanel   = _savedItemsPanel;
            Entries.ItemContainerStyle = (Style)FindResource("ExplorerListRowStyle");
            ScrollViewer.SetCanContentScroll(Entries, true);
            ScrollViewer.SetHorizontalScrollBarVisibility(Entries, ScrollBarVisibility.Auto);
            ScrollViewer.SetVerticalScrollBarVisibility(Entries, ScrollBarVisibility.Auto);
            // Column header arrows live on the GridView. They are only redrawn in details mode,
            // where the GridView is attached.
            if (ActiveTab is not null)
                SortHeaderHelper.UpdateSortIndicators(Entries, ActiveTab.SortColumn, ActiveTab.SortDirection);
        }
    }

    /// <summary>Open the <see cref="ContextMenu"/> attached to a toolbar
    /// <see cref="Button"/> just below it. Invoked by the
    /// Sort / Group / Analyze toolbar buttons.</summary>
    private static void OpenButtonMenu(object sender)
    {
        if (sender is not Button btn) return;
        if (btn.ContextMenu is not { } menu) return;
        // The menu's PlacementTarget is set to the button before it opens. This places the menu
        // under the button rather than at the mouse.
        menu.PlacementTarget = btn;
        menu.Placement = PlacementMode.Bottom;
        menu.IsOpen = true;
    }

    /// <summary>Sort button: opens the sort menu.</summary>
    private void OnSortMenuClick(object sender, RoutedEventArgs e)
        => OpenButtonMenu(sender);

    /// <summary>Group button: opens the group menu.</summary>
    private void OnGroupMenuClick(object sender, RoutedEventArgs e)
        => OpenButtonMenu(sender);

    private void OnAnalyzeMenuClick(object sender, RoutedEventArgs e)
        => OpenButtonMenu(sender);

    private void OnToolbarAnalyzeDiskMapClick(object sender, RoutedEventArgs e)
    {
        var path = ActiveTab?.CurrentPath;
        if (string.IsNullOrEmpty(path)) return;
        AnalyticsLauncher.OpenDiskMap(this, path,
            async p =>
            {
                if (string.IsNullOrEmpty(p) || ActiveTab is null) return;
                try { await ActiveTab.NavigateAsync(p); } catch { /* nav errors painted by status */ }
            });
    }

    private void OnToolbarAnalyzeStorageClick(object sender, RoutedEventArgs e)
    {
        var volumes = new List<VolumeRow>();
        foreach (var v in _viewModel.Volumes)
            if (v is VolumeRow vr) volumes.Add(vr);
        AnalyticsLauncher.OpenStorageWindow(this, volumes);
    }

    /// <summary>Refresh the menu checkmarks each time the menu opens.</summary>
    private void OnSortMenuOpened(object sender, RoutedEventArgs e)
    {
        var col = ActiveTab?.SortColumn ?? "Name";
        var dir = ActiveTab?.SortDirection ?? ListSortDirection.Ascending;
        SortByName.IsChecked     = col == "Name";
        SortByType.IsChecked     = col == "Type";
        SortBySize.IsChecked     = col == "Size";
        SortByModified.IsChecked = col == "Modified";
        SortAsc.IsChecked        = dir == ListSortDirection.Ascending;
        SortDesc.IsChecked       = dir == ListSortDirection.Descending;
    }

    private void OnSortByClick(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem mi || ActiveTab is null) return;
        var col = mi.Tag as string ?? "Name";
        // ToggleSort is used, so picking the column that is already sorted flips its direction
        // instead of keeping it.
        ActiveTab.ToggleSort(col);
        SortHeaderHelper.UpdateSortIndicators(Entries, ActiveTab.SortColumn, ActiveTab.SortDirection);
    }

    private void OnSortDirectionClick(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem mi || ActiveTab is null) return;
        var dir = mi.Tag as string == "Desc" ? ListSortDirection.Descending : ListSortDirection.Ascending;
        // Choosing the direction that is already active does nothing, which avoids a re-sort.
        if (ActiveTab.SortDirection == dir) return;
        ActiveTab.SetSort(ActiveTab.SortColumn, dir);
        SortHeaderHelper.UpdateSortIndicators(Entries, ActiveTab.SortColumn, ActiveTab.SortDirection);
    }

    /// <summary>Refresh checkmarks each time the group menu opens.</summary>
    private void OnGroupMenuOpened(object sender, RoutedEventArgs e)
    {
        var g = ActiveTab?.Grouping ?? DirGrouping.None;
        GroupNone.IsChecked = g == DirGrouping.None;
        GroupKind.IsChecked = g == DirGrouping.Kind;
    }

    private void OnGroupByClick(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem mi || ActiveTab is null) return;
        var tag = mi.Tag as string;
        ActiveTab.Grouping = tag switch
        {
            "Kind" => DirGrouping.Kind,
            _      => DirGrouping.None,
        };
    }

    // ---------------------------------------------------------------
    //  Filter bar
    // ---------------------------------------------------------------

    private void OnFilterToolbarClick(object sender, RoutedEventArgs e)
    {
        if (FilterBar.Visibility == Visibility.Visible) HideFilterBar();
        else ShowFilterBar();
    }

    /// <summary>Subscribed to the active tab's PropertyChanged so the
    /// toolbar's Back/Forward buttons track CanGoBack / CanGoForward
    /// regardless of which tab is active.</summary>
    private void OnActiveTabPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only the two history flags matter here. Every other property change on the tab is
        // ignored.
        if (e.PropertyName is nameof(DirectoryPaneViewModel.CanGoBack) or nameof(DirectoryPaneViewModel.CanGoForward))
            RefreshHistoryButtons();
    }

    private void RefreshHistoryButtons()
    {
        if (BackButton is not null) BackButton.IsEnabled = ActiveTab?.CanGoBack == true;
        if (ForwardButton is not null) ForwardButton.IsEnabled = ActiveTab?.CanGoForward == true;
    }

    /// <summary>Pane.ActiveTab swapped — re-bind the UI's DataContext
    /// and rewire the per-tab view-mode + sorting + filter-bar state.</summary>
    private void OnPanePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(PaneViewModel.ActiveTab)) return;
        var previous = _activeTabSubscribed;
        ApplyActiveTabDataContexts();
        if (ActiveTab is not null)
        {
            // View mode is stored per tab; mirror it onto the ListView.
            ApplyViewMode(ActiveTab.ViewMode);
            SortHeaderHelper.UpdateSortIndicators(Entries, ActiveTab.SortColumn, ActiveTab.SortDirection);
        }
        // Hide the filter bar when switching tabs because the TextBox
        // shows the previous tab's filter text and would be misleading.
        if (FilterBar.Visibility == Visibility.Visible)
        {
            previous?.ClearFilter();
            HideFilterBar();
        }
    }

    private void OnEntriesHeaderClick(object sender, RoutedEventArgs e)
    {
        SortHeaderHelper.HandleHeaderClick(ActiveTab, Entries, e);
    }

    private async void OnClosed(object? sender, EventArgs e)
    {
        // The handlers on the static SettingsBus and TagAssignmentIndex events are removed.
        // Otherwise those static events would keep this closed window alive and keep calling into
        // it.
        if (_settingsChangedHandler is not null)
        {
            SettingsBus.Changed -= _settingsChangedHandler;
            _settingsChangedHandler = null;
        }
        if (_tagAssignmentsHandler is not null)
        {
            Foundation.Shell.Ui.Tags.TagAssignmentIndex.AssignmentsChanged -= _tagAssignmentsHandler;
            _tagAssignmentsHandler = null;
        }

        // Persist the active tab's path and sort, the other tabs' paths,
        // and the details pane width.
        try
        {
            if (_pane is not null && _pane.ActiveTab is not null)
            {
                var active = _pane.ActiveTab;
                // Only the active tab keeps its sort. Background tabs are saved as paths alone;
                // the active tab itself and tabs with no path are left out.
                _settings.ExplorerPane = new PaneSettings
                {
                    Path             = active.CurrentPath,
                    SortColumn       = active.SortColumn,
                    SortDirection    = active.SortDirection,
                    BackgroundTabPaths = _pane.Tabs
                        .Where(t => !ReferenceEquals(t, active))
                        .Select(t => t.CurrentPath)
                        .Where(p => !string.IsNullOrEmpty(p))
                        .ToArray(),
                };
            }
            // The width is saved only while the pane is visible and the column has a real pixel
            // width. A collapsed pane has width 0, and that must not replace the stored width.
            if (_settings!.ExplorerDetailsPaneVisible && DetailsPaneColumn.Width.IsAbsolute && DetailsPaneColumn.Width.Value > 0)
            {
                _settings.ExplorerDetailsPaneWidth = DetailsPaneColumn.Width.Value;
            }
            // Single Update so the same-value short-circuit cannot eat the second write.
            var explorerPane = _settings.ExplorerPane;
            var detailsWidth = _settings.ExplorerDetailsPaneWidth;
            SettingsStore.Update(s =>
            {
                s.ExplorerPane = explorerPane;
                s.ExplorerDetailsPaneWidth = detailsWidth;
            });
        }
        catch { /* best-effort */ }

        if (_pane is not null)
        {
            // Tabs are copied with ToList before being disposed, in case disposing changes the
            // Tabs collection while it is being walked.
            foreach (var tab in _pane.Tabs.ToList())
            {
                try { await tab.DisposeAsync(); } catch { /* best-effort */ }
            }
        }
        // The WebView2 control is disposed before the view model, and every step is wrapped in its
        // own try/catch. One failed teardown step does not stop the rest.
        try { PreviewWeb?.Dispose(); } catch { /* best-effort */ }
        try { await _viewModel.DisposeAsync(); } catch { /* best-effort */ }
    }

    // ---------------------------------------------------------------
    //  Nav tree
    // ---------------------------------------------------------------
    private void BuildNavTree()
    {
        NavTreeRoots.Clear();

        _quickAccessNode = new NavTreeNode
        {
            Title        = LocalizationManager.Instance["NavTree_QuickAccess"],
            Icon         = "\uE734",
            IsExpandable = true,
            IsExpanded   = true,
            IsLoaded     = true,
        };
        // The default favourites are written to the store first. Settings are then reloaded so
        // SyncQuickAccess sees them on the very first run.
        FavoritesService.SeedDefaultsIfEmpty();
        _settings = SettingsStore.Load();
        SyncQuickAccess();
        // Quick Access is added to the roots first, which RebuildVolumeGroups relies on when it
        // starts inserting at slot 1.
        NavTreeRoots.Add(_quickAccessNode);

        _localNode     = NewGroup(LocalizationManager.Instance["NavTree_Local"],     "\uEDA2");
        _removableNode = NewGroup(LocalizationManager.Instance["NavTree_Removable"], "\uE88E");
        _networkNode   = NewGroup(LocalizationManager.Instance["NavTree_Network"],   "\uE968");
        _cloudNode     = NewGroup(LocalizationManager.Instance["NavTree_Cloud"],     "\uE753");

        RebuildVolumeGroups();

        NavTreeRoots.Add(new NavTreeNode
        {
            Title    = LocalizationManager.Instance["NavTree_RecycleBin"],
            Icon     = "\uE107",
            IsLoaded = true,
            OnActivate = () =>
            {
                // Open the Recycle Bin in the system shell.
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName        = "explorer.exe",
                        Arguments       = "shell:RecycleBinFolder",
                        UseShellExecute = true,
                    });
                }
                catch
                {
                    /* best-effort */
                }
            },
        });
    }

    /// <summary>SettingsBus.Changed → UI thread → rebind the nav tree
    /// + tag lookup against the freshly-loaded settings. May be raised
    /// off the UI thread; marshals onto the WPF dispatcher.</summary>
    private void OnSettingsBusChanged(UiSettings fresh)
    {
        if (fresh is null) return;
        // When the event is raised off the UI thread, the handler posts itself back to the
        // dispatcher and returns. All the work then runs on the UI thread.
        if (!Dispatcher.CheckAccess())
        {
            // BeginInvoke can throw InvalidOperationException when the dispatcher has shut down.
            // That only gets logged.
            try { Dispatcher.BeginInvoke(() => OnSettingsBusChanged(fresh)); }
            catch (InvalidOperationException ex) { System.Diagnostics.Debug.WriteLine($"[ExplorerWindow.OnSettingsBusChanged] dispatch failed: {ex}"); }
            return;
        }
        _settings = fresh;
        SyncQuickAccess();
        RebuildTagsFromSettings();
        FinderTagLookup.UpdatePalette(Tags);
        // Force the rows to repaint so tag colours follow the new palette.
        try { Entries?.Items.Refresh(); } catch (Exception reload) { System.Diagnostics.Debug.WriteLine($"[ExplorerWindow.OnSettingsBusChanged] refresh failed: {reload}"); }
    }

    /// <summary>Rebuild the Quick Access nav branch from the cached
    /// <see cref="UiSettings.FinderFavorites"/>.</summary>
    private void SyncQuickAccess()
    {
        if (_quickAccessNode is null) return;
        _quickAccessNode.Children.Clear();
        var favs = _settings?.FinderFavorites ?? new List<FinderFavorite>();
        foreach (var f in favs)
        {
            // Favourites whose folders no longer exist are left out of the tree, but they are kept
            // in settings.
            if (f is null || string.IsNullOrEmpty(f.Path) || !Directory.Exists(f.Path)) continue;
            _quickAccessNode.Children.Add(new NavTreeNode
            {
                Title     = string.IsNullOrEmpty(f.DisplayName)
                                ? System.IO.Path.GetFileName(f.Path.TrimEnd('\\', '/'))
                                : f.DisplayName,
                IconImage = ShellIcon.Resolve(f.Path, true),
                Icon      = f.Glyph,
                Path      = f.Path,
                IsLoaded  = true,
            });
        }
    }

    // ---------------------------------------------------------------
    //  Tags
    // ---------------------------------------------------------------

    public ObservableCollection<FinderTag> Tags { get; } = new();

    /// <summary>Built-in color palette used when no tags have been saved.</summary>
    private static List<FinderTag> BuildDefaultTags() => new()
    {
        new FinderTag { Name = "Red",       ColorHex = "#FF3B30" },
        new FinderTag { Name = "Orange",    ColorHex = "#FF9500" },
        new FinderTag { Name = "Yellow",    ColorHex = "#FFCC00" },
        new FinderTag { Name = "Green",     ColorHex = "#34C759" },
        new FinderTag { Name = "Blue",      ColorHex = "#007AFF" },
        new FinderTag { Name = "Purple",    ColorHex = "#AF52DE" },
        new FinderTag { Name = "Gray",      ColorHex = "#8E8E93" },
        new FinderTag { Name = "Important", ColorHex = "#FF3B30" },
        new FinderTag { Name = "Work",      ColorHex = "#FF9500" },
        new FinderTag { Name = "Home",      ColorHex = "#8E8E93" },
    };

    private void SeedTags()
    {
        Tags.Clear();
        // Saved palette first; an empty or missing one falls back to the defaults.
        var seed = (_settings?.FinderTags is { Count: > 0 })
            ? _settings.FinderTags
            : BuildDefaultTags();
        foreach (var t in seed)
        {
            // Nameless or null entries are dropped both here and in RebuildTagsFromSettings, so
            // Tags never holds a blank tag.
            if (t is null || string.IsNullOrWhiteSpace(t.Name)) continue;
            Tags.Add(new FinderTag { Name = t.Name, ColorHex = t.ColorHex });
        }

        // Persist the built-in seed when nothing was saved yet, so a
        // user-customised palette is never overwritten.
        if (_settings is not null)
        {
            if (_settings.FinderTags is null || _settings.FinderTags.Count == 0)
            {
                Foundation.Shell.Ui.TagsService.ReplaceAll(Tags);
            }
        }
        FinderTagLookup.UpdatePalette(Tags);
    }

    /// <summary>Sync the live <see cref="Tags"/> palette from the current
    /// <see cref="_settings"/>. If the live Tags already match the source,
    /// skip the clear-rebuild so the ItemsSource binding doesn't flicker.
    /// Content is compared rather than references because the
    /// ObservableCollection is mutated in place.</summary>
    private void RebuildTagsFromSettings()
    {
        var src = _settings?.FinderTags ?? new List<FinderTag>();
        // When the content already matches, the collection is left alone so bound menus do not
        // flicker. Any difference leads to a full clear and rebuild.
        if (TagListsMatch(Tags, src)) return;
        Tags.Clear();
        foreach (var t in src)
        {
            if (t is null || string.IsNullOrWhiteSpace(t.Name)) continue;
            Tags.Add(new FinderTag { Name = t.Name, ColorHex = t.ColorHex });
        }
    }

    /// <summary>Content-equal comparison for two tag lists (name is
    /// case-sensitive, colour is not).</summary>
    private static bool TagListsMatch(IList<FinderTag> live, IList<FinderTag> source)
    {
        // The lists are compared in order, so the same tags in a different order count as a change
        // and cause a rebuild.
        if (live is null || source is null) return false;
        if (live.Count != source.Count) return false;
        for (int i = 0; i < source.Count; i++)
        {
            var a = live[i];
            var b = source[i];
            if (a is null && b is null) continue;
            if (a is null || b is null) return false;
            if (!string.Equals(a.Name, b.Name, StringComparison.Ordinal)) return false;
            if (!string.Equals(a.ColorHex, b.ColorHex, StringComparison.OrdinalIgnoreCase)) return false;
        }
        return true;
    }

    // ---------------------------------------------------------------
    //  Tag assignment on selected rows
    // ---------------------------------------------------------------
    private void OnTagAssignmentsChanged(IReadOnlyList<string> _affectedPaths)
    {
        if (!Dispatcher.CheckAccess())
        {
            try { Dispatcher.BeginInvoke(() => OnTagAssignmentsChanged(_affectedPaths)); }
            catch (InvalidOperationException ex) { System.Diagnostics.Debug.WriteLine($"[ExplorerWindow.OnTagAssignmentsChanged] dispatch failed: {ex}"); }
            return;
        }
        // Rows read the live assignment index directly, so a refresh is all
        // that's needed.
        try { Entries?.Items.Refresh(); } catch (Exception reload) { System.Diagnostics.Debug.WriteLine($"[ExplorerWindow.OnTagAssignmentsChanged] refresh failed: {reload}"); }
    }

    private void OnTagAssignClick(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem mi) return;
        // The clicked item carries its tag as its DataContext, because the Tags menu is filled
        // through ItemsSource. Tag is checked as a fallback.
        var tag = (mi.DataContext as FinderTag) ?? (mi.Tag as FinderTag);
        if (tag is null || string.IsNullOrWhiteSpace(tag.Name)) return;
        var paths = Entries.SelectedItems
            .OfType<DirEntryRow>()
            .Where(r => r is not null && !string.IsNullOrEmpty(r.Path) && r.Name != "..")
            .Select(r => r.Path!)
            .ToList();
        if (paths.Count == 0) return;
        // Toggle the tag on every selected path; the AssignmentsChanged
        // subscription handles the refresh on the UI thread.
        TagsService.ToggleTagOnPaths(tag.Name, paths);
    }

    // ---------------------------------------------------------------
    //  Helpers
    // ---------------------------------------------------------------
    private static NavTreeNode NewGroup(string title, string icon) => new()
    {
        Title        = title,
        Icon         = icon,
        IsExpandable = true,
        IsExpanded   = true,
        IsLoaded     = true,
    };

    /// <summary>Append a pinned-folder row to the given parent. Skipped
    /// when the path is empty or doesn't exist.</summary>
    private static void AddPinned(NavTreeNode parent, string title, string icon, string path)
    {
        if (string.IsNullOrEmpty(path)) return;
        if (!Directory.Exists(path)) return;
        parent.Children.Add(new NavTreeNode
        {
            Title     = title,
            IconImage = ShellIcon.Resolve(path, true),
            Icon      = icon,
            Path      = path,
            IsLoaded  = true,
        });
    }

    /// <summary>Rebuild the four nav-tree volume groups (Local /
    /// Removable / Network / Cloud). Called on first load and whenever
    /// MainViewModel.Volumes / FoundationMountPathsChanged fires.</summary>
    private void RebuildVolumeGroups()
    {
        // All four groups are created together in BuildNavTree. If the Local group does not exist
        // yet, the tree is not built and there is nothing to rebuild.
        if (_localNode is null) return;
        _localNode.Children.Clear();
        _removableNode!.Children.Clear();
        _networkNode!.Children.Clear();
        _cloudNode!.Children.Clear();
        foreach (var v in _viewModel.Volumes)
        {
            if (v is not VolumeRow vr || string.IsNullOrEmpty(vr.Path)) continue;
            // Foundation mount paths go to Cloud whatever drive kind they report. This check is
            // made before the Kind lookup.
            var target = _viewModel.IsFoundationMountPath(vr.Path)
                ? _cloudNode
                : GroupFor(vr.Kind);
            if (target is null) continue;
            target.Children.Add(new NavTreeNode
            {
                Title     = vr.DisplayName ?? vr.Path,
                Path      = vr.Path,
                IconImage = ShellIcon.Resolve(vr.Path, true),
                Icon      = vr.Kind switch
                {
                    "LocalRemovable"  => "\uE88E",
                    "LocalOptical"    => "\uE958",
                    "NetworkShare"    => "\uE968",
                    "FoundationCloud" => "\uE753",
                    _                 => "\uEDA2",
                },
                IsLoaded = true,
            });
        }

        // Re-stack: local first, then removable, network, cloud. Only
        // groups with children are shown; Quick Access stays at index 0.
        var allGroups = new[] { _localNode, _removableNode, _networkNode, _cloudNode };
        var presentGroups = allGroups
            .Where(g => g is not null && g.Children.Count > 0)
            .Cast<NavTreeNode>()
            .ToArray();
        // Every group is first removed from the roots, whether present or not. The groups that
        // have children are then reinserted in fixed order, so a group that empties out disappears
        // and the order never drifts.
        foreach (var g in allGroups)
        {
            if (g is null) continue;
            int idx = NavTreeRoots.IndexOf(g);
            if (idx >= 0) NavTreeRoots.RemoveAt(idx);
        }
        // Slot 0 belongs to Quick Access. Volume groups start at 1, so Recycle Bin, which was
        // added last, stays after them.
        int slot = 1; // index 0 = Quick Access
        foreach (var g in presentGroups)
        {
            if (g is null) continue;
            // The index is clamped to Count so Insert stays in range. This matters if Quick Access
            // is not at index 0 and the list is shorter than expected.
            NavTreeRoots.Insert(Math.Min(slot, NavTreeRoots.Count), g);
            slot++;
        }
    }

    /// <summary>
    /// Any unlisted or null kind, including Ramdisk and Unknown, falls back to Local, so a volume
    /// always gets a group.
    /// </summary>
    private NavTreeNode? GroupFor(string? kind) => kind switch
    {
        "LocalFixed"      => _localNode,
        "LocalRemovable"  => _removableNode,
        "LocalOptical"    => _removableNode,
        "NetworkShare"    => _networkNode,
        "FoundationCloud" => _cloudNode,
        "Ramdisk"         => _localNode,
        "Unknown"         => _localNode,
        _                 => _localNode,
    };

    /// <summary>Only show the nav context menu on nodes that point at a
    /// folder; action nodes (Recycle Bin) and group headers get none.</summary>
    private void OnNavNodeContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        // The menu is only allowed on nodes that point at a folder and are not action nodes.
        // Setting Handled suppresses it on group headers and Recycle Bin.
        if (sender is FrameworkElement fe
            && fe.Tag is NavTreeNode ctxNode
            && !string.IsNullOrEmpty(ctxNode.Path)
            && ctxNode.OnActivate is null)
        {
            return;
        }
        e.Handled = true;
    }

    private static NavTreeNode? ResolveNavContextNode(object sender)
    {
        if (sender is not MenuItem mi) return null;
        // A menu item reaches its node through the ContextMenu's PlacementTarget, the StackPanel
        // that carries the node in its Tag. A nested or reparented menu item yields null.
        if (mi.Parent is not ContextMenu cm) return null;
        if (cm.PlacementTarget is not FrameworkElement fe) return null;
        return fe.Tag as NavTreeNode;
    }

    /// <summary>Mirror of <see cref="OnCtxAnalyzeDiskMapClick"/> for the nav
    /// tree's right-click menu — opens the disk map for the node's path and
    /// navigates the active tab to whatever folder the map hands back.</summary>
    private void OnNavCtxDiskMapClick(object sender, RoutedEventArgs e)
    {
        var node = ResolveNavContextNode(sender);
        if (node is null || string.IsNullOrEmpty(node.Path)) return;
        AnalyticsLauncher.OpenDiskMap(this, node.Path,
            async path =>
            {
                if (string.IsNullOrEmpty(path) || ActiveTab is null) return;
                try { await ActiveTab.NavigateAsync(path); } catch { /* nav errors painted by status */ }
            });
    }

    /// <summary>Mirror of <see cref="OnCtxAnalyzeStorageClick"/> for the nav
    /// tree's right-click menu. The storage window covers every volume, so
    /// the node's path is not used.</summary>
    private void OnNavCtxStorageClick(object sender, RoutedEventArgs e)
    {
        // The node is checked only to make sure the click came from a nav menu. Its path is not
        // used.
        if (ResolveNavContextNode(sender) is null) return;
        var volumes = new List<VolumeRow>();
        foreach (var v in _viewModel.Volumes)
            if (v is VolumeRow vr) volumes.Add(vr);
        AnalyticsLauncher.OpenStorageWindow(this, volumes);
    }

    private void OnNavCtxTerminalClick(object sender, RoutedEventArgs e)
    {
        var node = ResolveNavContextNode(sender);
        if (node is null || string.IsNullOrEmpty(node.Path)) return;
        OpenTerminalAt(node.Path);
    }

    private async void OnNavNodeClicked(object sender, MouseButtonEventArgs e)
    {
        // StackPanel parent → trigger navigation. NavTree itself handles
        // expansion via TreeViewItem indicator arrows.
        if (sender is not StackPanel stackPanel) return;
        if (stackPanel.Tag is not NavTreeNode node) return;

        // Action nodes (e.g. Recycle Bin) run their action instead of navigating.
        if (node.OnActivate is { } activate)
        {
            activate();
            e.Handled = true;
            return;
        }

        if (string.IsNullOrEmpty(node.Path)) return;
        // A node's folder can vanish after the tree was built, so it is checked again before
        // navigating.
        if (!Directory.Exists(node.Path)) return;
        if (ActiveTab is not null)
        {
            try { await ActiveTab.NavigateAsync(node.Path); }
            catch { /* bubbled to status bar */ }
        }
        Entries.Focus();
        // Re-seed selection on directory change.
        if (Entries.Items.Count > 0 && Entries.SelectedItem is null)
            Entries.SelectedIndex = 0;
        e.Handled = true;
    }

    // ---------------------------------------------------------------
    //  New tab / close tab
    // ---------------------------------------------------------------
    private async void OnNewTabClick(object sender, RoutedEventArgs e) => await OpenNewTabAsync();

    private async Task OpenNewTabAsync()
    {
        if (_pane is null) return;
        // The new tab duplicates the active tab's folder. Its view mode comes from the saved
        // setting, not from the tab it was copied from.
        var tab = _pane.DuplicateActiveTab();
        if (tab is null) return;
        tab.ViewMode = _settings?.ExplorerViewMode ?? ExplorerViewMode.Details;
        try
        {
            await tab.OpenAsync(tab.CurrentPath);
        }
        catch
        {
            // Listing failures surface through the status bar.
        }
    }

    /// <summary>Middle-click on a tab item closes it. Observed at the
    /// preview level so item selection can't swallow it.</summary>
    private void OnTabListPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Middle) return;
        var src = e.OriginalSource as DependencyObject;
        // Walk up to find the ListBoxItem so middle-clicking the title
        // text closes the tab too (not just exact ListBoxItem hits).
        while (src is not null && src is not ListBoxItem)
            src = VisualTreeHelper.GetParent(src);
        if (src is not ListBoxItem lbi) return;
        if (lbi.DataContext is not DirectoryPaneViewModel tab) return;
        _pane?.CloseTab(tab);
        e.Handled = true;
    }

    // ---------------------------------------------------------------
    //  Breadcrumb
    // ---------------------------------------------------------------
    private async void OnBreadcrumbClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn) return;
        // Tag carries the crumb's full path.
        if (btn.Tag is not string path || string.IsNullOrEmpty(path)) return;
        if (ActiveTab is not null)
        {
            try { await ActiveTab.NavigateAsync(path); }
            catch { /* surfaces through status bar path */ }
        }
        Entries.Focus();
        if (Entries.Items.Count > 0 && Entries.SelectedItem is null)
            Entries.SelectedIndex = 0;
    }

    // ---------------------------------------------------------------
    //  Address editor (Ctrl+L)
    // ---------------------------------------------------------------

    private void ShowAddressEditor()
    {
        if (ActiveTab is null) return;
        BreadcrumbHost.Visibility = Visibility.Collapsed;
        AddressBox.Text = ActiveTab.CurrentPath ?? string.Empty;
        AddressBox.Visibility = Visibility.Visible;
        AddressBox.Focus();
        AddressBox.SelectAll();
    }

    private void HideAddressEditor()
    {
        AddressBox.Visibility = Visibility.Collapsed;
        BreadcrumbHost.Visibility = Visibility.Visible;
    }

    private async void OnAddressBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            HideAddressEditor();
            Entries.Focus();
            e.Handled = true;
            return;
        }
        if (e.Key != Key.Enter) return;

        e.Handled = true;
        // The text is read before HideAddressEditor runs, since hiding the box does not clear it.
        // Trimmed empty input just closes the editor.
        var target = (AddressBox.Text ?? string.Empty).Trim();
        HideAddressEditor();
        if (string.IsNullOrEmpty(target)) return;

        // Unknown paths get a message instead of a navigation attempt.
        if (!Directory.Exists(target))
        {
            MessageBox.Show(this,
                string.Format(LocalizationManager.Instance["Msg_AddressBar_NotFound_Body"], target),
                LocalizationManager.Instance["Msg_AddressBar_Title"], MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        if (ActiveTab is not null)
            await ActiveTab.NavigateAsync(target);
        Entries.Focus();
    }

    /// <summary>
    /// Losing focus closes the editor without navigating. Enter reads the text before the box is
    /// hidden.
    /// </summary>
    private void OnAddressBoxLostFocus(object sender, RoutedEventArgs e) => HideAddressEditor();

    // ---------------------------------------------------------------
    //  Toolbar
    // ---------------------------------------------------------------
    private async void OnBackClick(object sender, RoutedEventArgs e)
    {
        if (ActiveTab is null || !ActiveTab.CanGoBack) return;
        await ActiveTab.GoBackAsync();
    }

    private async void OnForwardClick(object sender, RoutedEventArgs e)
    {
        if (ActiveTab is null || !ActiveTab.CanGoForward) return;
        await ActiveTab.GoForwardAsync();
    }

    private async void OnUpClick(object sender, RoutedEventArgs e)
    {
        await GoParentAsync();
    }

    private async void OnRefreshClick(object sender, RoutedEventArgs e)
    {
        if (ActiveTab is not null) await ActiveTab.RefreshAsync();
    }

    private async void OnNewFolderClick(object sender, RoutedEventArgs e)
    {
        if (ActiveTab is null) return;
        var name = InputDialog.Prompt(this, "New folder", "Folder name:", "");
        if (string.IsNullOrEmpty(name)) return;
        try { await ActiveTab.CreateDirectoryAsync(name.Trim()); }
        catch { /* surfaces through status */ }
    }

    private void OnRenameClick(object sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is not DirEntryRow row) return;
        // The ".." row is never renamed. The same rule holds for F2 and the context menu.
        if (row.Name == "..") return;
        row.IsRenaming = true;
    }

    private async void OnDeleteClick(object sender, RoutedEventArgs e)
    {
        await DeleteSelectedFlowAsync(permanent: false);
    }

    private void OnViewClick(object sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is not DirEntryRow row || row.IsDirectory) return;
        new FileViewerWindow(_viewModel.Transport, row.Path) { Owner = this }.Show();
    }

    private void OnTerminalClick(object sender, RoutedEventArgs e)
    {
        OpenTerminalAt(ActiveTab?.CurrentPath);
    }

    /// <summary>"Open in Commander" — opens the Commander window on the
    /// current folder, offset from this window. The Explorer stays open
    /// so the user can keep both views.</summary>
    private void OnOpenInCommanderClick(object sender, RoutedEventArgs e)
    {
        // The offset of 32 px, and 48 for Finder, is applied before Show. WindowStartupLocation is
        // set to Manual so that Left and Top are actually used.
        var mainWin = new MainWindow(ActiveTab?.CurrentPath);
        try
        {
            mainWin.Left = Left + 32;
            mainWin.Top = Top + 32;
            mainWin.WindowStartupLocation = WindowStartupLocation.Manual;
        }
        catch { /* WPF may reject pre-Show adjusts — safe to ignore */ }
        mainWin.Show();
        mainWin.Activate();
    }

    /// <summary>"Open in Finder" — opens the Finder window on the current
    /// folder, offset from this window's <c>Left</c>/<c>Top</c> so it
    /// doesn't snap to the screen centre.</summary>
    private void OnOpenInFinderClick(object sender, RoutedEventArgs e)
    {
        var win = new FinderWindow(ActiveTab?.CurrentPath);
        try
        {
            win.Left = Left + 48;
            win.Top = Top + 48;
            win.WindowStartupLocation = WindowStartupLocation.Manual;
        }
        catch { /* see OnOpenInCommanderClick */ }
        win.Show();
        win.Activate();
    }

    /// <summary>Find button — open SearchWindow scoped to current tab + every
    /// configured volume. Picking a hit navigates the active tab to the
    /// hit's folder.</summary>
    private void OnFindClick(object sender, RoutedEventArgs e)
    {
        var scopes = new List<SearchScope>();
        if (ActiveTab is not null && !string.IsNullOrEmpty(ActiveTab.CurrentPath))
            scopes.Add(new SearchScope { DisplayName = "Current tab: " + ActiveTab.CurrentPath, Roots = new[] { ActiveTab.CurrentPath! } });

        var allPaths = new List<string>();
        foreach (var v in _viewModel.Volumes)
            if (v is VolumeRow vr && !string.IsNullOrEmpty(vr.Path)) allPaths.Add(vr.Path!);
        if (allPaths.Count > 0)
            scopes.Add(new SearchScope { DisplayName = "All volumes", Roots = allPaths.ToArray() });

        // The current-tab scope comes first when it exists, so it is the default. Without a tab,
        // "All volumes" is the default, and with no volumes either the default is null.
        var defaultScope = scopes.Count > 0 ? scopes[0] : null;
        new SearchWindow(scopes, defaultScope, OnSearchResultActivated, null) { Owner = this }.Show();
    }

    /// <summary>SearchWindow activation — navigate the active tab to the
    /// hit's parent folder (or to the hit itself for directories).</summary>
    private async void OnSearchResultActivated(SearchResult r)
    {
        if (r is null || string.IsNullOrEmpty(r.Path) || ActiveTab is null) return;
        // A file hit navigates to its folder and a directory hit navigates into itself. A root
        // path with no parent does nothing.
        var parent = r.IsDirectory ? r.Path : System.IO.Path.GetDirectoryName(r.Path);
        if (string.IsNullOrEmpty(parent)) return;
        try { await ActiveTab.NavigateAsync(parent); }
        catch { /* surfaces via status */ }
    }

    // ---------------------------------------------------------------
    //  User interactivity
    // ---------------------------------------------------------------

    private async void OnEntriesDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (Entries.SelectedItem is not DirEntryRow row) return;
        await ActivateRowAsync(row);
    }

    private async void OnEntriesKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // A focused rename TextBox handles its own Enter, so the list ignores keys while one has
        // focus.
        if (Keyboard.FocusedElement is TextBox) return; // F2 rename edit box handles its own keys
        // Alt+Enter opens the file details dialog.
        if (e.Key == Key.Enter && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt
            && Entries.SelectedItem is DirEntryRow altRow)
        {
            e.Handled = true;
            if (altRow.Name != ".." && !string.IsNullOrEmpty(altRow.Path))
            {
                new FileMetadataDialog(altRow.Path!) { Owner = this }.Show();
            }
            return;
        }
        if (e.Key != Key.Enter) return;
        if (Entries.SelectedItem is not DirEntryRow row) return;
        e.Handled = true;
        await ActivateRowAsync(row);
    }

    /// <summary>Space-bar QuickLook. Skipped while a rename TextBox owns focus.</summary>
    private void OnEntriesPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (Keyboard.FocusedElement is TextBox) return;
        if (e.Key != Key.Space) return;
        // Space with any modifier is left alone. Only a bare Space opens QuickLook, and it is
        // marked handled so the ListView does not also toggle the selection.
        if (Keyboard.Modifiers != ModifierKeys.None) return;
        e.Handled = true;
        QuickLookSelectedRow();
    }

    private void QuickLookSelectedRow()
    {
        if (Entries.SelectedItem is not DirEntryRow row) return;
        if (row.IsDirectory) return; // .. + dirs are no-ops for QuickLook
        if (string.IsNullOrEmpty(row.Path) || row.Name == "..") return;
        try
        {
            new QuickLookWindow(row) { Owner = this }.Show();
        }
        catch
        {
            // surfaces through status bar; modal alert would obscure
        }
    }

    private void OnEntriesTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
    {
        if (ActiveTab is null) return;
        // Leave typing in text boxes (rename, filter) alone; type-ahead
        // only applies to the file list.
        if (Keyboard.FocusedElement is TextBox) return;

        // An empty composition becomes '\0', which counts as a control character and is ignored.
        var ch = e.Text?.Length > 0 ? e.Text[0] : '\0';
        if (char.IsControl(ch)) return;

        var hit = ActiveTab.AcceptTypeAheadChar(ch, Entries.Items.OfType<DirEntryRow>());
        if (hit is not null)
        {
            Entries.SelectedItem = hit;
            Entries.ScrollIntoView(hit);
        }
        // Printable keys are always marked handled, even without a type-ahead match, so the
        // ListView's built-in text search never runs alongside it.
        e.Handled = true;
    }

    private async Task ActivateRowAsync(DirEntryRow row)
    {
        if (ActiveTab is null || row is null) return;
        if (row.IsDirectory)
        {
            try { await ActiveTab.NavigateAsync(row.Path); }
            catch { /* surfaces through status bar path */ }
            return;
        }

        FileOpsService.ActivateFile(row.Path, _settings, _viewModel?.Transport, this);
    }

    private void OnEntriesContextOpened(object sender, RoutedEventArgs e)
    {
        var sel = Entries.SelectedItem as DirEntryRow;
        var hasSel = sel is not null;
        var hasFile = hasSel && !sel!.IsDirectory && sel.Name != "..";
        var hasAny = hasSel && sel!.Name != "..";
        var hasClipboardFiles = ClipboardHasFiles();

        CtxOpen.IsEnabled        = hasSel;
        CtxView.IsEnabled        = hasFile;
        CtxEdit.IsEnabled        = hasFile;
        // Show changes needs a git status that is neither empty nor "?". Untracked files have
        // nothing to diff against.
        CtxShowChanges.IsEnabled = hasFile && sel?.GitStatus is not null and not ""
                                   && sel.GitStatus != "?";
        CtxWhosUsing.IsEnabled   = hasAny;
        CtxPermissions.IsEnabled = hasAny;
        CtxFileDetails.IsEnabled = hasAny;
        CtxComputeHashes.IsEnabled = hasFile;
        CtxCut.IsEnabled         = hasAny;
        CtxCopy.IsEnabled        = hasAny;
        CtxPaste.IsEnabled       = hasClipboardFiles && ActiveTab is not null;
        CtxRename.IsEnabled      = hasAny;
        CtxBulkRename.IsEnabled  = hasAny;
        CtxShowHidden.IsChecked  = ActiveTab?.ShowHiddenFiles ?? false;
        CtxConvert.Visibility    = RecipeMenu.HasAny(sel) ? Visibility.Visible : Visibility.Collapsed;
        // ItemsSource is assigned only when it differs, so the Tags submenu is not rebuilt each
        // time the menu opens.
        if (!ReferenceEquals(CtxTags.ItemsSource, Tags))
            CtxTags.ItemsSource = Tags;
        CtxDelete.IsEnabled      = hasAny;
        CtxDeletePerm.IsEnabled  = hasAny;
        CtxShowInExplorer.IsEnabled = hasSel;
        CtxCopyPath.IsEnabled    = hasSel;
        CtxNewFolder.IsEnabled   = ActiveTab is not null;
        CtxNewLink.IsEnabled     = ActiveTab is not null && !string.IsNullOrEmpty(ActiveTab.CurrentPath);
        CtxTerminal.IsEnabled    = ActiveTab is not null;
        CtxRefresh.IsEnabled     = ActiveTab is not null;
        // Analyze submenu mirrors the toolbar Analyze button — gated on a
        // tab being open.
        CtxAnalyze.IsEnabled     = ActiveTab is not null;
    }

    /// <summary>Context-menu "Analyze → Disk map" — prefer an explicitly
    /// selected folder row, otherwise fall back to the pane's current
    /// directory.</summary>
    private void OnCtxAnalyzeDiskMapClick(object sender, RoutedEventArgs e)
    {
        string? target;
        // A selected folder row is analysed in preference to the current folder. The ".." row
        // falls back to the current folder.
        if (Entries.SelectedItem is DirEntryRow row && row.IsDirectory && row.Name != "..")
            target = row.Path;
        else
            target = ActiveTab?.CurrentPath;

        if (string.IsNullOrEmpty(target)) return;
        AnalyticsLauncher.OpenDiskMap(this, target,
            async path =>
            {
                if (string.IsNullOrEmpty(path) || ActiveTab is null) return;
                try { await ActiveTab.NavigateAsync(path); } catch { /* nav errors painted by status */ }
            });
    }

    /// <summary>Context-menu "Analyze → Storage" — same path as the
    /// toolbar button, just wired onto the menu item.</summary>
    private void OnCtxAnalyzeStorageClick(object sender, RoutedEventArgs e)
    {
        var volumes = new List<VolumeRow>();
        foreach (var v in _viewModel.Volumes)
            if (v is VolumeRow vr) volumes.Add(vr);
        AnalyticsLauncher.OpenStorageWindow(this, volumes);
    }

    private static bool ClipboardHasFiles()
    {
        // Reading the clipboard can throw while another process holds it open. In that case the
        // clipboard is treated as having no files.
        try { return System.Windows.Clipboard.ContainsFileDropList(); }
        catch { return false; }
    }

    private async void OnCtxOpen(object sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is DirEntryRow row) await ActivateRowAsync(row);
    }

    private void OnCtxView(object sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is not DirEntryRow row || row.IsDirectory) return;
        new FileViewerWindow(_viewModel.Transport, row.Path) { Owner = this }.Show();
    }

    private void OnCtxShowChanges(object? sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is DirEntryRow row) OpenDiffWindow(row);
    }

    private void OnCtxWhosUsing(object sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is not DirEntryRow row) return;
        if (row.Name == ".." || string.IsNullOrEmpty(row.Path)) return;
        new FileLocksDialog(row.Path) { Owner = this }.Show();
    }

    private void OnCtxPermissions(object sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is not DirEntryRow row) return;
        if (row.Name == ".." || string.IsNullOrEmpty(row.Path)) return;
        new FilePermissionsDialog(row.Path) { Owner = this }.Show();
    }

    private void OnCtxFileDetails(object sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is not DirEntryRow row) return;
        if (row.Name == ".." || string.IsNullOrEmpty(row.Path)) return;
        new FileMetadataDialog(row.Path) { Owner = this }.Show();
    }

    private void OnCtxComputeHashes(object sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is not DirEntryRow row) return;
        if (row.Name == ".." || row.IsDirectory) return;
        if (string.IsNullOrEmpty(row.Path)) return;
        new FileHashDialog(row.Path) { Owner = this }.Show();
    }

    private async void OnCtxNewLink(object sender, RoutedEventArgs e)
    {
        var dir = ActiveTab?.CurrentPath;
        if (string.IsNullOrEmpty(dir)) return;
        var dlg = new CreateLinkDialog(dir) { Owner = this };
        if (dlg.ShowDialog() == true && ActiveTab is not null)
        {
            try { await ActiveTab.RefreshAsync(); } catch { /* status */ }
        }
    }

    /// <summary>Open the diff viewer for a modified git-tracked file.
    /// No-op for the ".." row, directories, untracked or clean files,
    /// and files outside a repository.</summary>
    private void OpenDiffWindow(DirEntryRow row)
    {
        if (row is null) return;
        if (row.Name == "..") return;
        if (row.IsDirectory) return;
        if (string.IsNullOrEmpty(row.GitStatus)) return;
        if (row.GitStatus == "?") return; // untracked: nothing to diff against

        var repo = GitStatusService.FindRepoRoot(row.Path!);
        if (string.IsNullOrEmpty(repo)) return;

        new DiffWindow(repo!, row.Path!, row.GitStatus) { Owner = this }.Show();
    }

    private void OnCtxEdit(object sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is not DirEntryRow row) return;
        if (row.IsDirectory) return;
        FileOpsService.OpenInPreferredEditor(row.Path, _settings, _viewModel?.Transport, this);
    }

    // ---------------------------------------------------------------
    //  Cut / Copy / Paste — shared by the context menu and the
    //  keyboard shortcuts.
    // ---------------------------------------------------------------
    private void OnCtxCut(object sender, RoutedEventArgs e) => CutSelected();

    private void OnCtxCopy(object sender, RoutedEventArgs e) => CopySelected();

    private async void OnCtxPaste(object sender, RoutedEventArgs e) => await PasteHereAsync();

    private void CutSelected()
    {
        var paths = SelectedRealPaths();
        if (paths.Length == 0) return;
        ClipboardOps.Cut(paths);
    }

    private void CopySelected()
    {
        var paths = SelectedRealPaths();
        if (paths.Length == 0) return;
        ClipboardOps.Copy(paths);
    }

    private async Task PasteHereAsync()
    {
        if (ActiveTab is null) return;
        var (intent, paths) = ClipboardOps.Peek();
        // Paste does nothing when there are no files or no intent. Name clashes at the destination
        // are renamed, never overwritten.
        if (intent == PasteIntent.None || paths.Length == 0) return;
        var dest = ActiveTab.CurrentPath;
        if (string.IsNullOrEmpty(dest)) return;
        if (intent == PasteIntent.Move)
        {
            await ActiveTab.MoveAsync(paths, dest, ConflictPolicy.AutoRename);
            // Clear since the source paths no longer exist.
            ClipboardOps.ClearIfCut();
        }
        else
        {
            await ActiveTab.CopyAsync(paths, dest, ConflictPolicy.AutoRename);
        }
    }

    private string[] SelectedRealPaths()
    {
        var paths = new System.Collections.Generic.List<string>();
        foreach (var sel in Entries.SelectedItems)
        {
            if (sel is DirEntryRow row && row.Name != ".." && !string.IsNullOrEmpty(row.Path))
                paths.Add(row.Path!);
        }
        return paths.ToArray();
    }

    private void OnCtxRename(object sender, RoutedEventArgs e)
    {
        if (Entries.SelectedItem is DirEntryRow row && row.Name != "..")
            row.IsRenaming = true;
    }

    private void OnCtxBulkRename(object sender, RoutedEventArgs e)
        => OpenBulkRename();

    /// <summary>Snapshot of the command-bar context (current dir + selected
    /// file paths).</summary>
    private CommandContext BuildCommandContext() => new CommandContext
    {
        Directory = ActiveTab?.CurrentPath ?? string.Empty,
        Selection = Entries.SelectedItems
            .OfType<DirEntryRow>()
            .Where(r => r is not null && r.Name != ".." && !string.IsNullOrEmpty(r.Path))
            .Select(r => r.Path!)
            .ToList(),
    };

    /// <summary>Context-menu "Commands…" — pick a custom command and run
    /// it against the current selection.</summary>
    private void OnCtxCommands(object sender, RoutedEventArgs e)
    {
        CustomCommandUi.PickAndRun(this, BuildCommandContext, CommandBarControl);
    }

    /// <summary>Context-menu "Convert" — pre-fills a command from a
    /// conversion preset for the selected file; nothing runs until the
    /// user confirms it.</summary>
    private void OnCtxConvert(object? sender, RoutedEventArgs e)
    {
        RecipeMenu.PickAndPrefill(this,
            Entries.SelectedItem as DirEntryRow, BuildCommandContext, CommandBarControl);
    }

    /// <summary>Opens the custom command manager, then refreshes the
    /// command bar.</summary>
    private void OnCtxManageCommands(object? sender, RoutedEventArgs e)
    {
        CustomCommandUi.OpenManager(this);
        CommandBarControl.Refresh();
    }

    private void OnCtxShowHidden(object? sender, RoutedEventArgs e) => ToggleHiddenFiles();

    private void ToggleHiddenFiles()
    {
        // The new value is the opposite of the active tab's current value. It is then pushed to
        // every tab and persisted, so all tabs stay in step.
        bool show = !(ActiveTab?.ShowHiddenFiles ?? false);
        if (_pane?.Tabs is not null)
            foreach (var t in _pane.Tabs) t.ShowHiddenFiles = show;
        SettingsStore.Update(s => s.ShowHiddenFiles = show);
    }

    private void OpenBulkRename()
    {
        var rows = Entries.SelectedItems
            .OfType<DirEntryRow>()
            .Where(r => r is not null && r.Name != "..")
            .ToList();
        BulkRenameDialog.Run(this, rows, ActiveTab);
    }

    private async void OnCtxDelete(object sender, RoutedEventArgs e)
    {
        await DeleteSelectedFlowAsync(permanent: false);
    }

    private async void OnCtxDeletePerm(object sender, RoutedEventArgs e)
    {
        await DeleteSelectedFlowAsync(permanent: true);
    }

    private void OnCtxNewFolder(object sender, RoutedEventArgs e)
    {
        OnNewFolderClick(this, new RoutedEventArgs());
    }

    private void OnCtxShowInExplorer(object sender, RoutedEventArgs e)
    {
        string path;
        if (Entries.SelectedItem is DirEntryRow sel)
            path = sel.IsDirectory ? sel.Path! : "/select,\"" + sel.Path + "\"";
        else
            path = ActiveTab?.CurrentPath ?? string.Empty;
        if (string.IsNullOrEmpty(path)) return;
        try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("explorer.exe", path) { UseShellExecute = true }); }
        catch { /* best-effort */ }
    }

    private void OnCtxCopyNames(object sender, RoutedEventArgs e)
    {
        var names = Entries.SelectedItems
            .OfType<DirEntryRow>()
            .Where(r => r is not null && r.Name != "..")
            .Select(r => r.Name)
            .ToList();
        if (names.Count == 0) return;
        try { System.Windows.Clipboard.SetText(string.Join(Environment.NewLine, names)); }
        catch { /* clipboard contention */ }
    }

    private void OnCtxCopyPath(object sender, RoutedEventArgs e)
    {
        var sel = Entries.SelectedItem as DirEntryRow;
        var target = sel is not null ? sel.Path : ActiveTab?.CurrentPath;
        if (string.IsNullOrEmpty(target)) return;
        try { System.Windows.Clipboard.SetText(target); }
        catch { /* clipboard contention */ }
    }

    private void OnCtxTerminal(object sender, RoutedEventArgs e)
    {
        // For directory rows, terminal opens at that dir, otherwise current.
        var sel = Entries.SelectedItem as DirEntryRow;
        // A selected directory opens the terminal inside that directory. Anything else opens it in
        // the current folder.
        var dir = sel is not null && sel.IsDirectory ? sel.Path! : ActiveTab?.CurrentPath;
        OpenTerminalAt(dir);
    }

    private async void OnCtxRefresh(object sender, RoutedEventArgs e)
    {
        if (ActiveTab is not null) await ActiveTab.RefreshAsync();
    }

    // ---------------------------------------------------------------
    //  Details pane (right-hand info panel)
    // ---------------------------------------------------------------

    private void OnToggleDetailsPaneClick(object? sender, RoutedEventArgs e)
    {
        ApplyDetailsPaneVisibility(!_settings.ExplorerDetailsPaneVisible);
    }

    private void ApplyDetailsPaneVisibility(bool show)
    {
        _settings.ExplorerDetailsPaneVisible = show;
        try { SettingsStore.Update(s => s.ExplorerDetailsPaneVisible = show); }
        catch { /* best-effort */ }

        if (show)
        {
            // Restore last-saved width (default 280px) and reveal the splitter + pane.
            var w = _settings.ExplorerDetailsPaneWidth > 0 ? _settings.ExplorerDetailsPaneWidth : 280;
            DetailsSplitterColumn.Width = new GridLength(3, GridUnitType.Pixel);
            DetailsPaneColumn.Width = new GridLength(w, GridUnitType.Pixel);
            DetailsSplitter.Visibility = Visibility.Visible;
            DetailsPane.Visibility = Visibility.Visible;
            RefreshDetailsPane();
        }
        else
        {
            // Persist the current width before collapsing so the next reveal
            // picks up where the user left off, but reset the columns to 0 so
            // the ListView reclaims the full row width.
            if (DetailsPaneColumn.Width.IsAbsolute && DetailsPaneColumn.Width.Value > 0)
            {
                var w = DetailsPaneColumn.Width.Value;
                _settings.ExplorerDetailsPaneWidth = w;
                try { SettingsStore.Update(s => s.ExplorerDetailsPaneWidth = w); }
                catch { /* best-effort */ }
            }
            DetailsSplitterColumn.Width = new GridLength(0);
            DetailsPaneColumn.Width = new GridLength(0);
            DetailsSplitter.Visibility = Visibility.Collapsed;
            DetailsPane.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>Mirrors the selected ListView row into the details pane
    /// labels. File rows get a type label and a formatted byte-size.
    /// Directory rows swap the size label for an Items count. With no
    /// selection (or the ".." row) the pane describes the current folder,
    /// including its last-write time.</summary>
    private void RefreshDetailsPane()
    {
        // Nothing is done while the pane is hidden, so selection changes cost no directory counts
        // or previews.
        if (!_settings.ExplorerDetailsPaneVisible) return;

        var sel = Entries.SelectedItem as DirEntryRow;
        string? path;
        string name;
        string type;
        bool isDir;
        // The ".." row is treated like having no selection, and the pane then describes the
        // current folder.
        if (sel is not null && sel.Name != "..")
        {
            path  = sel.Path;
            name  = sel.Name;
            type  = sel.Type ?? string.Empty;
            isDir = sel.IsDirectory;
            DetailsSize.Text = isDir ? string.Empty : (sel.Size ?? string.Empty);
            DetailsModified.Text = sel.Modified ?? string.Empty;
        }
        else
        {
            path  = ActiveTab?.CurrentPath ?? string.Empty;
            name  = string.IsNullOrEmpty(path) ? "(nothing selected)" :
                      (System.IO.Path.GetFileName(path.TrimEnd('\\', '/')) ?? path);
            type  = "File folder";
            isDir = true;
            DetailsSize.Text = string.Empty;
            DetailsModified.Text = TryFormatModifiedUtc(path);
        }

        DetailsName.Text = name;
        DetailsType.Text = type;
        DetailsPath.Text = path;

        // Directory rows hide the Size label/value pair and reveal an
        // Items count label/value pair.
        if (isDir && !string.IsNullOrEmpty(path) && Directory.Exists(path))
        {
            var count = TryCountTopLevel(path);
            DetailsItemsLabel.Visibility = Visibility.Visible;
            DetailsItems.Visibility = Visibility.Visible;
            // A count of -1 means the folder could not be listed, and it is shown as "—". For
            // example, 1234 is shown as 1,234.
            DetailsItems.Text = count >= 0 ? $"{count:N0}" : "—";
            DetailsSizeLabel.Visibility = Visibility.Collapsed;
            DetailsSize.Visibility = Visibility.Collapsed;
        }
        else
        {
            DetailsItemsLabel.Visibility = Visibility.Collapsed;
            DetailsItems.Visibility = Visibility.Collapsed;
            DetailsSizeLabel.Visibility = Visibility.Visible;
            DetailsSize.Visibility = Visibility.Visible;
        }

        DetailsIcon.Source = string.IsNullOrEmpty(path) ? null : ShellIcon.Resolve(path!, true);
        // Folders pass null, which only resets and hides the preview area.
        ApplyPreview(isDir ? null : path);
    }

    /// <summary>Inspect the selected file and decide which preview surface
    /// (if any) to show in the details pane. Image files go through the
    /// Image control; .zip goes through the entry list with a footer;
    /// documents (pdf/html/svg/md/txt) go through WebView2. Everything
    /// else hides the host so the size/modified/path metadata block stays
    /// at the top of the pane.</summary>
    private async void ApplyPreview(string? filePath)
    {
        // Reset every preview slot first so switching from one preview kind
        // to another (image → nothing, md → zip, etc.) starts from a clean slate.
        PreviewImage.Source = null;
        PreviewImage.Visibility = Visibility.Collapsed;
        PreviewZipScroll.Visibility = Visibility.Collapsed;
        PreviewZipFooter.Visibility = Visibility.Collapsed;
        PreviewZipList.ItemsSource = null;
        PreviewWeb.Visibility = Visibility.Collapsed;
        PreviewWebError.Visibility = Visibility.Collapsed;
        // The WebView is only navigated away when it has been initialised, so clearing never
        // triggers the lazy setup.
        if (_webViewReady) TryClearWebPreview();
        DetailsPreviewHost.Visibility = Visibility.Collapsed;

        // A missing file leaves every preview slot reset and hidden.
        if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath)) return;
        var ext = System.IO.Path.GetExtension(filePath).ToLowerInvariant();

        if (IsPreviewableImage(ext))
        {
            TryShowImagePreview(filePath);
            return;
        }
        if (ext == ".zip")
        {
            TryShowZipPreview(filePath);
            return;
        }
        if (IsPreviewableDoc(ext))
        {
            await TryShowWebPreviewAsync(filePath);
        }
    }

    private static bool IsPreviewableImage(string ext) => ext switch
    {
        ".png" or ".jpg" or ".gif" or ".bmp" or ".tif" or ".ico" or ".jpeg" or ".tiff" or ".webp" => true,
        _ => false,
    };

    private void TryShowImagePreview(string path)
    {
        try
        {
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(path);
            // Decoding at a height of 480 px keeps memory bounded for large photos. OnLoad reads
            // the whole file during EndInit, so the file is not kept open, and Freeze makes the
            // bitmap read-only.
            bi.DecodePixelHeight = 480;
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.EndInit();
            if (bi.CanFreeze) bi.Freeze();
            PreviewImage.Source = bi;
            PreviewImage.Visibility = Visibility.Visible;
            DetailsPreviewHost.Visibility = Visibility.Visible;
        }
        catch
        {
            // Decode failure (truncated / corrupt / unsupported) just leaves
            // the preview region hidden — the metadata block stays
            // so the user keeps their size/modified/path context.
        }
    }

    private const int MaxZipEntriesShown = 100;

    private void TryShowZipPreview(string path)
    {
        try
        {
            using var zip = ZipFile.OpenRead(path);
            var rows = new List<object>();
            var total = zip.Entries.Count;
            int shown = 0;
            foreach (var entry in zip.Entries)
            {
                // At most 100 entries are listed, but the footer below is computed from the full
                // count.
                if (shown >= MaxZipEntriesShown) break;
                if (string.IsNullOrEmpty(entry.FullName)) continue;
                rows.Add(new
                {
                    Name = entry.FullName,
                    Size = entry.Length > 0 ? FormatBytesShort(entry.Length) : "—",
                });
                shown++;
            }
            PreviewZipList.ItemsSource = rows;
            PreviewZipScroll.Visibility = Visibility.Visible;
            // "…and N more" footer for archives whose entry count exceeds the
            // per-pane render cap.
            var more = total - shown;
            if (more > 0)
            {
                // The footer uses the plural form for counts above one. For example, 250 entries
                // give "…and 150 more entries", and 101 give "…and 1 more entry".
                PreviewZipFooter.Text = $"…and {more:N0} more entr{(more == 1 ? "y" : "ies")}";
                PreviewZipFooter.Visibility = Visibility.Visible;
            }
            DetailsPreviewHost.Visibility = Visibility.Visible;
        }
        catch
        {
            // Corrupt / locked archive — leave the preview hidden. The
            // metadata block above still tells the user it's a .zip.
        }
    }

    private static string FormatBytesShort(long bytes)
    {
        string[] sizes = { "B", "KB", "MB", "GB", "TB" };
        double v = bytes;
        int i = 0;
        // Each step divides by 1024 and stops at TB. For example, 1536 gives "1.5 KB" and 1048576
        // gives "1 MB".
        while (v >= 1024 && i < sizes.Length - 1) { v /= 1024.0; i++; }
        return $"{v:0.#} {sizes[i]}";
    }

    // ---------------------------------------------------------------
    //  Lazy WebView2 preview for pdf/html/svg/txt/md
    // ---------------------------------------------------------------

    private bool _webViewReady;
    private bool _webViewFailed;

    private static bool IsPreviewableDoc(string ext) => ext switch
    {
        ".pdf" or ".htm" or ".svg" or ".xml" or ".txt" or ".tsv" or ".log" or ".csv"
            or ".css" or ".html" or ".json" or ".yaml" or ".yml" or ".toml" or ".ini"
            or ".md" or ".js" or ".ts" or ".cs" or ".py" or ".rs" or ".go" or ".markdown"
            => true,
        _ => false,
    };

    /// <summary>Lazy-init WebView2 on the first preview of a document file.
    /// The control is initialised once for the lifetime of the window and
    /// then just navigated. After a failed init, further attempts only show
    /// the error message.</summary>
    private async Task TryShowWebPreviewAsync(string path)
    {
        // After one failed initialisation, every later document preview only shows the error and
        // never tries again.
        if (_webViewFailed)
        {
            ShowWebError("Preview unavailable — WebView2 runtime not found.");
            return;
        }

        try
        {
            if (!_webViewReady)
            {
                await PreviewWeb.EnsureCoreWebView2Async();
                // The ready flag is set before the settings are hardened, so a failure in
                // HardenWebSettings still counts as initialised.
                _webViewReady = true;
                HardenWebSettings();
            }

            // .md goes through Markdig to produce HTML — bare-file navigation
            // would render markdown as plaintext since WebView2 doesn't parse it.
            var ext = System.IO.Path.GetExtension(path).ToLowerInvariant();
            if (ext is ".md" or ".markdown")
            {
                var html = RenderMarkdownToHtml(path);
                PreviewWeb.NavigateToString(html);
            }
            else
            {
                PreviewWeb.Source = new Uri(path);
            }
            PreviewWeb.Visibility = Visibility.Visible;
            DetailsPreviewHost.Visibility = Visibility.Visible;
        }
        catch (Exception ex)
        {
            // Runtime missing or async init failed — surface the friendly
            // message and disable further attempts.
            _webViewFailed = true;
            ShowWebError("WebView2 init failed: " + ex.Message);
        }
    }

    private static string RenderMarkdownToHtml(string path)
    {
        string markdown;
        // A file that cannot be read is rendered as its error text, so the preview still opens.
        try { markdown = File.ReadAllText(path); }
        catch (Exception ex) { markdown = "Failed to read: " + ex.Message; }

        var pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().DisableHtml().Build();
        var body = Markdig.Markdown.ToHtml(markdown, pipeline);
        const string css =
            // Dark theme matching the app: flat background, light text, muted accents.
            @"
                body { background:#1e1e1e; color:#e0e0e0; font-family:Segoe UI, system-ui, sans-serif;
                       padding:12px; margin:0; font-size:14px; line-height:1.5; }
                h1, h2, h3, h4 { color:#ffffff; border-bottom:1px solid #3a3a3a; padding-bottom:4px; }
                h1 { font-size:20px; } h2 { font-size:17px; } h3 { font-size:15px; }
                a { color:#7a9adb; }
                code { background:#2a2a2a; padding:1px 4px; border-radius:3px;
                       font-family:Cascadia Mono, Consolas, monospace; font-size:12.5px; }
                pre { background:#181818; border:1px solid #3a3a3a; padding:8px; border-radius:4px;
                      overflow-x:auto; }
                pre code { background:transparent; padding:0; }
                blockquote { border-left:3px solid #3a3a3a; padding-left:10px;
                             color:#9aa0a6; margin-left:0; }
                table { border-collapse:collapse; }
                th, td { border:1px solid #3a3a3a; padding:4px 8px; }
                hr { border:none; border-top:1px solid #3a3a3a; }
            ";
        return $"<!doctype html><html><head><meta charset='utf-8'><style>{css}</style></head>" +
               $"<body>{body}</body></html>";
    }

    private void HardenWebSettings()
    {
        var s = PreviewWeb.CoreWebView2?.Settings;
        if (s is null) return;
        s.AreDefaultContextMenusEnabled = false;
        s.AreDevToolsEnabled = false;
        s.IsStatusBarEnabled = false;
        // Swallow requests for new windows so previewed pages can't open pop-ups.
        PreviewWeb.CoreWebView2.NewWindowRequested += (_, args) => { args.Handled = true; };
    }

    private void TryClearWebPreview()
    {
        try { PreviewWeb.Source = new Uri("about:blank"); }
        catch { /* best-effort */ }
    }

    private void ShowWebError(string message)
    {
        PreviewWebError.Text = message;
        PreviewWebError.Visibility = Visibility.Visible;
        DetailsPreviewHost.Visibility = Visibility.Visible;
    }

    /// <summary>Count of top-level file-system entries (files + folders).
    /// -1 on access-denied or IO errors, shown as "—" in the pane.</summary>
    private static int TryCountTopLevel(string path)
    {
        // Entries are counted one level deep only, with no recursion. Hidden files are counted as
        // well.
        try { return Directory.EnumerateFileSystemEntries(path).Count(); }
        catch
        {
            /* access denied / IO race — info panel shows "—" */
            return -1;
        }
    }

    /// <summary>Format a folder's LastWriteTime for the Modified field.
    /// Empty on access-denied.</summary>
    private static string TryFormatModifiedUtc(string? path)
    {
        try
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return string.Empty;
            var di = new DirectoryInfo(path);
            // Local time in yyyy-MM-dd HH:mm format, for example 2024-03-05 14:07, despite the Utc
            // in the method name.
            return di.LastWriteTime.ToString("yyyy-MM-dd HH:mm");
        }
        catch
        {
            /* access denied / IO race — info panel stays empty */
            return string.Empty;
        }
    }

    // ---------------------------------------------------------------
    //  Hover image preview
    // ---------------------------------------------------------------

    private const int HoverPreviewDelayMs = 500;
    private System.Windows.Threading.DispatcherTimer? _hoverTimer;
    private DirEntryRow? _hoverPendingRow;

    /// <summary>MouseMove on the Entries ListView arms a delayed popup
    /// preview of the image row under the cursor. Moving within the same
    /// row keeps the pending timer; leaving image rows hides the popup.</summary>
    private void OnEntriesHoverMove(object sender, MouseEventArgs e)
    {
        var src = e.OriginalSource as DependencyObject;
        // Walk up to the ListViewItem so the whole row counts, not just
        // the text inside it.
        while (src is not null && src is not ListViewItem)
            src = VisualTreeHelper.GetParent(src);
        var lvi = src as ListViewItem;
        var row = lvi?.DataContext as DirEntryRow;

        // Directories, the ".." row and empty space under the list all close the popup and forget
        // the pending row.
        if (row is null || row.IsDirectory || row.Name == "..")
        {
            CancelHoverTimer();
            if (HoverPopup.IsOpen) HoverPopup.IsOpen = false;
            _hoverPendingRow = null;
            return;
        }
        var ext = System.IO.Path.GetExtension(row.Path ?? string.Empty).ToLowerInvariant();
        if (!IsHoverPreviewable(ext))
        {
            CancelHoverTimer();
            if (HoverPopup.IsOpen) HoverPopup.IsOpen = false;
            _hoverPendingRow = null;
            return;
        }
        // Moving inside the same row must not restart the timer. Otherwise continuous movement
        // would postpone the preview forever.
        if (ReferenceEquals(row, _hoverPendingRow) && _hoverTimer is not null) return;

        _hoverPendingRow = row;
        // Any earlier timer is stopped before a new one is made, so at most one pending preview
        // exists at a time.
        CancelHoverTimer();
        _hoverTimer = new System.Windows.Threading.DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(HoverPreviewDelayMs),
        };
        _hoverTimer.Tick += (_, _) =>
        {
            CancelHoverTimer();
            if (!ReferenceEquals(_hoverPendingRow, row)) return;   // stale, cursor left
            ShowHoverPreview(row.Path!);
        };
        _hoverTimer.Start();
    }

    /// <summary>Cancels the deferred preview + hides the hover Popup. Called on
    /// MouseLeave / ScrollChanged.</summary>
    private void OnEntriesHoverLeave(object? sender, EventArgs e)
    {
        CancelHoverTimer();
        _hoverPendingRow = null;
        if (HoverPopup.IsOpen) HoverPopup.IsOpen = false;
    }

    private void CancelHoverTimer()
    {
        try { _hoverTimer?.Stop(); }
        catch { /* keep going on teardown */ }
        _hoverTimer = null;
    }

    /// <summary>Decode the file and show it in the hover popup —
    /// best-effort. Decode errors leave the popup closed.</summary>
    private void ShowHoverPreview(string path)
    {
        try
        {
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(path);
            bi.DecodePixelHeight = 400;
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.EndInit();
            if (bi.CanFreeze) bi.Freeze();
            HoverImage.Source = bi;
            HoverPopup.IsOpen = true;
        }
        catch
        {
            // Same as TryShowImagePreview — corrupt or locked files are normal.
        }
    }

    /// <summary>
    /// The hover list covers a subset of IsPreviewableImage: .webp is left out here. WebP files get
    /// a details-pane preview but no hover popup.
    /// </summary>
    private static bool IsHoverPreviewable(string ext) => ext switch
    {
        ".png" or ".jpg" or ".jpeg" or ".gif" or ".bmp" or ".tif" or ".tiff" or ".ico" => true,
        _ => false,
    };

    // --- Filter bar handlers ---

    private void ShowFilterBar()
    {
        FilterBar.Visibility = Visibility.Visible;
        FilterBox.Text = ActiveTab?.FilterText ?? string.Empty;
        KindChips.Bind(ActiveTab);
        FilterCountText.Text = ActiveTab?.FilterSummary ?? string.Empty;
        FilterBox.Focus();
        FilterBox.SelectAll();
    }

    private void HideFilterBar()
    {
        FilterBar.Visibility = Visibility.Collapsed;
        FilterBox.Text = string.Empty;
        ActiveTab?.ClearFilter();
        KindChips.Bind(ActiveTab);
        FilterCountText.Text = string.Empty;
        Entries.Focus();
    }

    private void OnKindFilterChanged(object? sender, EventArgs e)
    {
        if (ActiveTab is not null)
            FilterCountText.Text = ActiveTab.FilterSummary;
    }

    private void OnFilterCloseClick(object sender, RoutedEventArgs e) => HideFilterBar();

    private void OnFilterTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        if (ActiveTab is null) return;
        // Setter filters internally; see DirectoryPaneViewModel.FilterText.
        ActiveTab.FilterText = FilterBox.Text ?? string.Empty;
        FilterCountText.Text = ActiveTab.FilterSummary;
    }

    private void OnFilterBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            e.Handled = true;
            HideFilterBar();
            return;
        }
        if (e.Key == Key.Down)
        {
            e.Handled = true;
            Entries.Focus();
            if (Entries.Items.Count > 0) Entries.SelectedIndex = 0;
            return;
        }
        if (e.Key == Key.Enter)
        {
            // Enter activates the first remaining match.
            e.Handled = true;
            // Enter activates the first row in the filtered list, not the selected one, and it is
            // not awaited.
            if (Entries.Items.Count > 0 && Entries.Items[0] is DirEntryRow row)
            {
                Entries.SelectedItem = row;
                _ = ActivateRowAsync(row);
            }
        }
    }

    // -----------------------------------------------------------------
    //  Drag-drop
    //  Dragging starts from the Entries list; drops land either on the
    //  list (current folder) or on a folder node in the nav tree.
    // -----------------------------------------------------------------

    private Point? _entriesDragStart;

    private void OnEntriesDragStartCapture(object sender, MouseButtonEventArgs e)
    {
        // The press position is recorded on every left-button press. MaybeStartDrag measures the
        // drag distance from this point.
        _entriesDragStart = e.GetPosition(Entries);
    }

    private void OnEntriesDragMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
        DragDropHelper.MaybeStartDrag(Entries, ref _entriesDragStart, e);
    }

    private void OnEntriesDragOver(object sender, DragEventArgs e)
    {
        DragDropHelper.SetDropEffect(e);
    }

    private async void OnEntriesDrop(object sender, DragEventArgs e)
    {
        if (ActiveTab is null) return;
        await DragDropHelper.HandleDropAsync(ActiveTab, ActiveTab.CurrentPath, e);
    }

    private void OnNavTreeDragOver(object sender, DragEventArgs e)
    {
        // Refuse drops onto nodes without an existing folder (group
        // headers, action nodes).
        var node = FindHoveredNavNode(e.OriginalSource as DependencyObject);
        // The drop is refused on group headers, action nodes and folders that no longer exist.
        if (node is null || string.IsNullOrEmpty(node.Path) || !Directory.Exists(node.Path))
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            return;
        }
        DragDropHelper.SetDropEffect(e);
    }

    private async void OnNavTreeDrop(object sender, DragEventArgs e)
    {
        var node = FindHoveredNavNode(e.OriginalSource as DependencyObject);
        if (node is null || string.IsNullOrEmpty(node.Path)) return;
        if (ActiveTab is null) return;
        await DragDropHelper.HandleDropAsync(ActiveTab, node.Path, e);
    }

    private static NavTreeNode? FindHoveredNavNode(DependencyObject? src)
    {
        while (src is not null && src is not TreeViewItem)
            src = VisualTreeHelper.GetParent(src);
        // The node comes from the TreeViewItem's DataContext, so a drop anywhere on the row
        // counts, not just on its text.
        return (src as FrameworkElement)?.DataContext as NavTreeNode;
    }

    private async System.Threading.Tasks.Task CopyMoveFlowAsync(bool move)
    {
        if (ActiveTab is null) return;
        var selected = new List<DirEntryRow>();
        foreach (var item in Entries.SelectedItems)
        {
            if (item is DirEntryRow sel && sel.Name != "..") selected.Add(sel);
        }
        if (selected.Count == 0) return;

        // The copy/move dialog is prefilled with the user profile, not the current folder.
        var defaultDest = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        var dlg = new CopyMoveDialog(move, selected.Count, defaultDest) { Owner = this };
        if (dlg.ShowDialog() != true) return;
        var dest = dlg.Destination?.Trim();
        if (string.IsNullOrEmpty(dest)) return;

        var paths = selected.Select(r => r.Path!).ToArray();
        if (move) await ActiveTab.MoveAsync(paths, dest, dlg.Policy);
        else      await ActiveTab.CopyAsync(paths, dest, dlg.Policy);
    }

    private async System.Threading.Tasks.Task GoParentAsync()
    {
        if (ActiveTab is null) return;
        // At a root such as C:\, GetDirectoryName returns null and Up does nothing.
        var parent = System.IO.Path.GetDirectoryName(ActiveTab.CurrentPath);
        if (string.IsNullOrEmpty(parent)) return;
        try { await ActiveTab.NavigateAsync(parent); }
        catch { /* surfaces via status path */ }
    }


    // ---------------------------------------------------------------
    //  Global shortcuts. Handlers reuse the existing toolbar paths
    //  (NavigateAsync / RefreshAsync / DeleteSelectedFlow).
    // ---------------------------------------------------------------
    protected override async void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
    {
        // The base class is called first. If it or an earlier handler marks the key handled, no
        // shortcut below fires.
        base.OnPreviewKeyDown(e);
        if (e.Handled) return;
        // Keys typed into a text box (rename, filter, address) belong to the box.
        if (Keyboard.FocusedElement is TextBox) return;
        // A focused combo box keeps its own keyboard handling.
        if (Keyboard.FocusedElement is ComboBox or ComboBoxItem) return;

        // Tab shortcuts.
        if (e.Key == Key.T && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            await OpenNewTabAsync();
            return;
        }
        if (e.Key == Key.W && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            _pane?.CloseActiveTab();
            return;
        }
        if (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            int direction = ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ? -1 : 1;
            _pane?.CycleTab(direction);
            return;
        }
        if (e.Key == Key.L && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            ShowAddressEditor();
            return;
        }
        // Shift must be up, which leaves Ctrl+Shift+R to the bulk-rename branch further down.
        if (e.Key == Key.R && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
            && (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
        {
            e.Handled = true;
            if (ActiveTab is not null) await ActiveTab.RefreshAsync();
            return;
        }
        if (e.Key == Key.F5 && Keyboard.Modifiers == ModifierKeys.None)
        {
            e.Handled = true;
            if (ActiveTab is not null) await ActiveTab.RefreshAsync();
            return;
        }
        if (e.Key == Key.P && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            ApplyDetailsPaneVisibility(!_settings.ExplorerDetailsPaneVisible);
            return;
        }
        if (e.Key == Key.D && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            // Ctrl+D toggles the current folder in Quick Access.
            e.Handled = true;
            var active = ActiveTab?.CurrentPath;
            if (!string.IsNullOrEmpty(active))
            {
                if (FavoritesService.Contains(active)) FavoritesService.Remove(active);
                else FavoritesService.Add(active, null, null);
                // The settings handler refreshes the Quick Access node.
            }
            return;
        }
        // Shift must be up here too, so Ctrl+Shift+F is left free for other handling, including
        // the custom command hotkeys.
        if (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
            && (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
        {
            e.Handled = true;
            ShowFilterBar();
            return;
        }
        if (e.Key == Key.D1 && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            ApplyViewMode(ExplorerViewMode.Details);
            return;
        }
        if (e.Key == Key.D2 && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            ApplyViewMode(ExplorerViewMode.Thumbnails);
            return;
        }
        // While Alt is held, WPF reports the arrow in SystemKey and sets Key to System. That is
        // why SystemKey is tested here and not Key.
        if (e.SystemKey == Key.Left && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
        {
            e.Handled = true;
            if (ActiveTab?.CanGoBack == true) await ActiveTab.GoBackAsync();
            return;
        }
        if (e.SystemKey == Key.Right && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
        {
            e.Handled = true;
            if (ActiveTab?.CanGoForward == true) await ActiveTab.GoForwardAsync();
            return;
        }
        if (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            CutSelected();
            return;
        }
        if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            CopySelected();
            return;
        }
        if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            await PasteHereAsync();
            return;
        }
        // Backspace only gets here when no TextBox has focus, because of the checks above. Typing
        // in the rename, filter or address box never navigates up.
        if (e.Key == Key.Back)
        {
            e.Handled = true;
            await GoParentAsync();
            return;
        }
        // Customizable command bar hotkeys.
        if (Foundation.Shell.Ui.CustomCommandUi.TryRunHotkey(
                e.Key, Keyboard.Modifiers, BuildCommandContext, this))
        {
            e.Handled = true;
            return;
        }

        // F2 starts inline rename of the selected non-parent row.
        if (e.Key == Key.F2)
        {
            if (Entries.SelectedItem is DirEntryRow r2 && r2.Name != "..")
            {
                e.Handled = true;
                r2.IsRenaming = true;
                return;
            }
        }
        if (e.Key == Key.R && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift))
        {
            // Shift is required here, while the Ctrl+R branch above excludes Shift. So plain
            // Ctrl+R refreshes and Ctrl+Shift+R opens bulk rename.
            e.Handled = true;
            OpenBulkRename();
            return;
        }
        // Ctrl must be the only modifier. Ctrl+Shift+H and similar combinations fall through to
        // later handling.
        if (e.Key == Key.H && Keyboard.Modifiers == ModifierKeys.Control)
        {
            e.Handled = true;
            ToggleHiddenFiles();
            return;
        }
        // With no file selected, F3 is left unhandled and keeps going to the later checks.
        if (e.Key == Key.F3)
        {
            // Open the selected file in FileViewerWindow. Directory rows are no-ops.
            if (Entries.SelectedItem is DirEntryRow r3 && !r3.IsDirectory)
            {
                e.Handled = true;
                new FileViewerWindow(_viewModel.Transport, r3.Path!) { Owner = this }.Show();
                return;
            }
        }
        if (e.Key == Key.F7)
        {
            // New folder via InputDialog — same path as the toolbar button.
            e.Handled = true;
            OnNewFolderClick(this, new RoutedEventArgs());
            return;
        }
        // Only a modified F5 reaches this branch, because an unmodified F5 has already refreshed
        // and returned above. Any F5 with a modifier opens the copy dialog.
        if (e.Key == Key.F5)
        {
            e.Handled = true;
            await CopyMoveFlowAsync(move: false);
            return;
        }
        if (e.Key == Key.F6)
        {
            e.Handled = true;
            await CopyMoveFlowAsync(move: true);
            return;
        }
        // F8 and Delete share this path. Holding Shift makes the delete permanent, and without
        // Shift the files go to the Recycle Bin.
        if (e.Key == Key.F8 || e.Key == Key.Delete)
        {
            e.Handled = true;
            var permanent = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            await DeleteSelectedFlowAsync(permanent);
            return;
        }
        if (e.Key == Key.F9)
        {
            e.Handled = true;
            OpenTerminalAt(ActiveTab?.CurrentPath);
            return;
        }
        // F10 is a system key in WPF and arrives as Key.System with SystemKey F10. Both forms are
        // accepted.
        if (e.Key == Key.F10 || (e.Key == Key.System && e.SystemKey == Key.F10))
        {
            // Open DiffWindow on the selected git-tracked file. No-op for
            // directories or files outside a repo.
            e.Handled = true;
            if (Entries.SelectedItem is DirEntryRow r3) OpenDiffWindow(r3);
            return;
        }
    }

    /// <summary>Shared delete flow used by the Delete toolbar button, the
    /// context menu, and the F8 / Del shortcuts (Shift for permanent).
    /// FileOpsService confirms and collects the paths; the files then go to
    /// the Recycle Bin unless the delete is permanent.</summary>
    private async System.Threading.Tasks.Task DeleteSelectedFlowAsync(bool permanent)
    {
        if (ActiveTab is null) return;
        if (!FileOpsService.ConfirmAndPrepareDelete(
                Entries.SelectedItems.OfType<DirEntryRow>().ToList(),
                permanent, _settings, this, out var paths)) return;
        // Deletes are always recursive. The Recycle Bin is used unless the delete is permanent.
        await ActiveTab.DeleteAsync(paths, recursive: true, moveToRecycleBin: !permanent);
    }

    // ---------------------------------------------------------------
    //  Terminal launcher
    // ---------------------------------------------------------------
    private static void OpenTerminalAt(string? path)
    {
        // With no folder there is nothing to open a terminal in, so a null or empty path does
        // nothing.
        if (string.IsNullOrEmpty(path)) return;
        // A trailing backslash would escape the closing quote of the
        // argument, so double it. Falls back to PowerShell when Windows
        // Terminal isn't available.
        var dir = path.EndsWith("\\") ? path + "\\" : path;
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName        = "wt.exe",
                Arguments       = "-d \"" + dir + "\"",
                UseShellExecute = true,
            });
        }
        catch
        {
            // If wt.exe cannot be started, PowerShell is opened in the same folder. It gets the
            // path as its working directory rather than as an argument, so the backslash doubling
            // above is not used here.
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName        = "powershell.exe",
                    WorkingDirectory = path,
                    UseShellExecute = true,
                });
            }
            catch
            {
                /* best-effort */
            }
        }
    }
}
