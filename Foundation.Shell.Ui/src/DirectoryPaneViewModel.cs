using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

using Foundation.Shell.Contracts.V1.Directories;
using Foundation.Shell.Contracts.V1.Operations;
using Foundation.Shell.Transport;

namespace Foundation.Shell.Ui;

/// <summary>
/// Drives a single directory pane: navigates, subscribes to live updates, exposes collection + status.
/// </summary>
public sealed class DirectoryPaneViewModel : INotifyPropertyChanged, IAsyncDisposable
{
    /// <summary>
    /// True when the pane's current directory is inside a Foundation Cloud sync root.
    /// Drives the Sync Now toolbar button enablement (Sync is a no-op for non-cloud
    /// paths and surfacing the affordance on every folder is noise).
    /// </summary>
    public bool IsOnCloudMount
    {
        get => _isOnCloudMount;
        private set
        {
            if (_isOnCloudMount != value)
            {
                _isOnCloudMount = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>True when the current directory lives inside any git working tree.
    /// Drives the toolbar's commit button + the Git menu's enabled state. Updated
    /// by the git decorate pass once the repo-root walk-up resolves.</summary>
    public bool IsInRepo
    {
        get => _isInRepo;
        private set
        {
            if (_isInRepo == value) return;
            _isInRepo = value;
            OnPropertyChanged();
        }
    }

    /// <summary>True when the current directory contains at least one entry whose
    /// <see cref="DirEntryRow.IsSymlink"/> is true. Drives the View → Hide Symlinks
    /// radio's enabled state. Recomputed from Entries on every collection change;
    /// false until <see cref="DecorateSymlinksAsync"/> has had a chance to stat
    /// the rows on a fresh navigation.</summary>
    public bool HasSymlinks
    {
        get => _hasSymlinks;
        private set
        {
            if (_hasSymlinks == value) return;
            _hasSymlinks = value;
            OnPropertyChanged();
        }
    }

    private void RecomputeHasSymlinks()
    {
        var any = false;
        foreach (var row in Entries)
        {
            if (row is not null && row.IsSymlink) { any = true; break; }
        }
        HasSymlinks = any;
    }

    public string CurrentPath
    {
        get => _currentPath;
        private set
        {
            if (_currentPath == value) return;
            _currentPath = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(TabTitle));
            RebuildBreadcrumb(value);
            // Kick off the async drive-free lookup. RefreshFreeSpaceAsync no-ops on
            // null/empty path.
            _ = RefreshFreeSpaceAsync(value);
            // Recompute "is the current folder on a Foundation Cloud sync root"
            // so the Sync Now button can re-enable without waiting for VolumesAsync.
            IsOnCloudMount = IsCurrentPathOnCloudVolume();
        }
    }

    /// <summary>Tab header — last segment of the current path, or the path's root if it's a drive
    /// letter / device root. Returns <c>(empty)</c> when no path is loaded yet.</summary>
    public string TabTitle
    {
        get
        {
            var p = _currentPath;
            if (string.IsNullOrEmpty(p)) return "(empty)";
            var trimmed = p.TrimEnd('\\', '/');
            // A path made only of separators, such as "\", trims to empty, so the original string
            // is shown.
            if (string.IsNullOrEmpty(trimmed)) return p; // was a root path like "C:\"
            var name = Path.GetFileName(trimmed);
            // For a drive root such as "C:\", trimming gives "C:". GetFileName of that is empty,
            // so the trimmed root becomes the title.
            return string.IsNullOrEmpty(name) ? trimmed : name;
        }
    }

    /// <summary>Force a free-space refresh from an outside caller (e.g. after a copy /
    /// save / delete completes, where the folder on screen may have grown free space).</summary>
    public Task RefreshFreeSpaceNowAsync() => RefreshFreeSpaceAsync(_currentPath);

    public ExplorerViewMode ViewMode
    {
        get => _viewMode;
        set
        {
            if (_viewMode == value) return;
            _viewMode = value;
            OnPropertyChanged();
        }
    }

    public bool CanGoBack => _backStack.Count > 0;
    public bool CanGoForward => _forwardStack.Count > 0;

    public async Task GoBackAsync()
    {
        if (_backStack.Count == 0) return;
        var prev = _backStack.Pop();
        // The path being left goes onto the opposite stack before navigating. The suppress flag
        // then stops OpenAsync from also pushing it onto the back stack.
        if (!string.IsNullOrEmpty(_currentPath)) _forwardStack.Push(_currentPath);
        _suppressHistoryPush = true;
        try { await OpenAsync(prev); }
        finally
        {
            // The flag is reset in finally so a failed navigation cannot leave history pushes
            // disabled for later navigations.
            _suppressHistoryPush = false;
            OnPropertyChanged(nameof(CanGoBack));
            OnPropertyChanged(nameof(CanGoForward));
        }
    }

    public async Task GoForwardAsync()
    {
        if (_forwardStack.Count == 0) return;
        var next = _forwardStack.Pop();
        if (!string.IsNullOrEmpty(_currentPath)) _backStack.Push(_currentPath);
        _suppressHistoryPush = true;
        try { await OpenAsync(next); }
        finally
        {
            _suppressHistoryPush = false;
            OnPropertyChanged(nameof(CanGoBack));
            OnPropertyChanged(nameof(CanGoForward));
        }
    }

    /// <summary>
    /// Async free-space probe: kicks off DriveInfo on a worker thread, updates
    /// FreeSpaceText (and status) when the FS roundtrip completes. No-ops on empty
    /// paths. Drive disconnect / no-ready / exception → silent "" (no
    /// status entry) so the bar doesn't flicker through error text on transient
    /// network blips.
    /// </summary>
    private async Task RefreshFreeSpaceAsync(string? path)
    {
        if (string.IsNullOrEmpty(path))
        {
            if (_freeSpaceText != string.Empty)
            {
                _freeSpaceText = string.Empty;
                UpdateStatus();
            }
            return;
        }

        var snapshot = path;
        try
        {
            // Read DriveInfo on a thread-pool worker (it can block on network drives
            // for hundreds of ms), but cap the wait: if the fs roundtrip outruns the
            // 250 ms ceiling we bail rather than awaiting it — the bar stays blank
            // (or last-known) and the next navigation fills it in.
            var probeTask = Task.Run(() =>
            {
                try
                {
                    var drive = new DriveInfo(snapshot);
                    if (!drive.IsReady) return string.Empty;
                    var free = drive.AvailableFreeSpace;
                    var total = drive.TotalSize;
                    // A drive that reports a total size of zero or less is treated as unknown, not
                    // shown as "0 B free of 0 B".
                    if (total <= 0) return string.Empty;
                    return FormatBytesShort(free) + " free of " + FormatBytesShort(total);
                }
                catch { return string.Empty; }
            });
            // If the 250 ms deadline wins, the probe keeps running unobserved. Its result is
            // discarded, so a slow network drive leaves the last text in place.
            var deadline = Task.Delay(250);
            var winner = await Task.WhenAny(probeTask, deadline);
            if (winner != probeTask)
            {
                // Deadline won first — drop this refresh. The worker still runs but
                // we never await its (potentially hung) probeTask.
                return;
            }
            // The probe result is discarded if CurrentPath changed while it ran, so a slow probe
            // for a folder the user has left cannot overwrite the new folder's text.
            if (snapshot != _currentPath) return; // path moved without us; let next refresh win
            var s = await probeTask;
            // UpdateStatus runs only when the text actually changed, which avoids rebuilding
            // Status on every navigation within the same drive.
            if (_freeSpaceText == s) return;
            _freeSpaceText = s;
            UpdateStatus();
        }
        catch
        {
            // Defensive: any unexpected exception silently leaves the existing text /
            // empty baseline. The pane is still fully functional without the free-space snippet.
        }
    }

    private static string FormatBytesShort(long bytes)
    {
        string[] sizes = { "B", "KB", "MB", "GB", "TB", "PB" };
        double len = bytes;
        int order = 0;
        // The unit is divided by 1024 until below 1024, capped at PB. For example, 1,572,864 bytes
        // becomes 1.5 MB, and "0.#" prints 2048 as "2 KB".
        while (len >= 1024 && order < sizes.Length - 1) { order++; len /= 1024; }
        return $"{len:0.#} {sizes[order]}";
    }

    private void RebuildBreadcrumb(string? path)
    {
        BreadcrumbSegments.Clear();
        if (string.IsNullOrEmpty(path)) return;
        // GetPathRoot gives "C:\" for "C:\a\b" and "\\server\share" for UNC paths. A relative path
        // has an empty root and starts its chips with the first segment.
        var root = Path.GetPathRoot(path) ?? string.Empty;
        bool first = true;
        if (!string.IsNullOrEmpty(root))
        {
            // Root display: trim trailing separator so the chip reads "C:" / "/" not "C:\".
            BreadcrumbSegments.Add(new BreadcrumbSegment
            {
                Display = root.TrimEnd('\\', '/'),
                Path = root,
                IsFirst = first,
            });
            first = false;
        }
        // The remainder after the root is trimmed of separators and split with empty entries
        // removed, so doubled slashes produce no blank chips.
        var rest = path.Length > root.Length ? path[root.Length..].Trim('\\', '/') : string.Empty;
        if (rest.Length == 0) return;
        var parts = rest.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        var accum = root;
        foreach (var part in parts)
        {
            // Each chip's Path accumulates from the root. "C:\a\b" yields chips for "C:\", "C:\a"
            // and "C:\a\b".
            accum = Path.Combine(accum, part);
            BreadcrumbSegments.Add(new BreadcrumbSegment
            {
                Display = part,
                Path = accum,
                IsFirst = first,
            });
            first = false;
        }
    }

    /// <summary>One breadcrumb chip — the visible label plus the absolute path to navigate to.
    /// <see cref="IsFirst"/> controls whether a leading "›" separator is shown.</summary>
    public sealed class BreadcrumbSegment
    {
        public required string Display { get; init; }
        public required string Path { get; init; }
        public bool IsFirst { get; init; }
    }

    public string Status
    {
        get => _status;
        private set { if (_status == value) return; _status = value; OnPropertyChanged(); }
    }

    /// <summary>Total bytes across the currently-selected rows. Drives the pane's selection
    /// summary line.</summary>
    public long SelectedBytes
    {
        get => _selectedBytes;
        // The only notification here is for SelectionSummary. SelectedBytes raises no change for
        // itself, and Status is unaffected by bytes.
        set { if (_selectedBytes == value) return; _selectedBytes = value; OnPropertyChanged(nameof(SelectionSummary)); }
    }

    /// <summary>Human-readable line 2 of the pane footer — empty when nothing is selected,
    /// otherwise "{n} item(s) · {bytes}" (bytes omitted when zero).</summary>
    public string SelectionSummary
    {
        get
        {
            // The summary is keyed on SelectedCount, so bytes alone never produce a line.
            if (_selectedCount <= 0) return string.Empty;
            var itemsText = _selectedCount == 1 ? "1 item" : $"{_selectedCount} items";
            if (_selectedBytes <= 0) return itemsText;
            return itemsText + " · " + FormatSelectionBytes(_selectedBytes);
        }
    }

    private static string FormatSelectionBytes(long bytes)
    {
        string[] sizes = { "B", "KB", "MB", "GB", "TB" };
        double len = bytes;
        int order = 0;
        // The same scaling as FormatBytesShort but capped at TB, so 2 PB shows as "2048 TB".
        while (len >= 1024 && order < sizes.Length - 1) { order++; len /= 1024; }
        return $"{len:0.#} {sizes[order]}";
    }

    public int SelectedCount
    {
        get => _selectedCount;
        set
        {
            if (_selectedCount == value) return;
            _selectedCount = value;
            OnPropertyChanged(nameof(SelectionSummary));
            // Status includes the "N selected" segment, so it is rebuilt on every count change.
            UpdateStatus();
        }
    }

    /// <summary>Whether some operation subscription is in-flight against this pane's
    /// transport right now. Callers (e.g. Esc handler) use this to decide whether to call
    /// <see cref="CancelActiveAsync"/> instead of something else.</summary>
    public bool HasActiveOperation => _activeOperationSub is not null;
    public ObservableCollection<DirEntryRow> Entries { get; } = new();
    public ObservableCollection<BreadcrumbSegment> BreadcrumbSegments { get; } = new();
    public ObservableCollection<VolumeRow> Volumes { get; }

    /// <summary>The sidebar volume that contains the current path. Setting it from the UI
    /// navigates to the volume's root; path-driven updates don't navigate.</summary>
    public VolumeRow? SelectedVolume
    {
        get => _selectedVolume;
        set
        {
            // Reference equality is used because VolumeRow instances come from the shared Volumes
            // collection.
            if (ReferenceEquals(_selectedVolume, value)) return;
            _selectedVolume = value;
            OnPropertyChanged();
            // Only a user-driven selection navigates. UpdateSelectedVolumeFromPath sets the
            // suppress flag so syncing to the current path does not start a navigation of its own.
            if (!_suppressNavigateOnVolumeChange && value is not null && !string.IsNullOrEmpty(value.Path))
                _ = NavigateAsync(value.Path);
        }
    }

    /// <summary>True when the bound folder contains no *real* entries — the synthetic
    /// ".." parent row doesn't count. Drives the "Folder is empty" overlay in the
    /// grid/list view. Recomputed on every Entries.CollectionChanged event.</summary>
    public bool IsFolderEmpty
    {
        get
        {
            // Only a ".." row at index 0 counts as the synthetic parent. That is where OpenAsync
            // places it.
            if (Entries.Count == 0) return true;
            // ".." alone doesn't constitute "real content".
            if (Entries.Count == 1 && Entries[0]?.Name == "..") return true;
            return false;
        }
    }

    public Task NavigateAsync(string path) => OpenAsync(path);

    /// <summary>Re-fetch the current directory's snapshot. No-op when no path is loaded.</summary>
    public Task RefreshAsync() => string.IsNullOrEmpty(CurrentPath) ? Task.CompletedTask : OpenAsync(CurrentPath);


    /// <summary>Currently sorted column ("Name" / "Type" / "Cloud" / "Size" / "Modified"). Toggled by
    /// header click via <see cref="ToggleSort(string)"/> and reflected in the column-header
    /// sort glyph.</summary>
    public string SortColumn
    {
        get => _sortColumn;
        private set
        {
            if (_sortColumn == value) return;
            _sortColumn = value;
            OnPropertyChanged();
        }
    }

    /// <summary>Sort direction for the bound ListCollectionView.</summary>
    public ListSortDirection SortDirection
    {
        get => _sortDirection;
        private set
        {
            if (_sortDirection == value) return;
            _sortDirection = value;
            OnPropertyChanged();
        }
    }

    /// <summary>Visual-group axis — see <see cref="DirGrouping"/>.
    /// Setter rebinds the ListCollectionView's GroupDescriptions and re-applies the
    /// composite comparer so group ordering matches sort order.</summary>
    public DirGrouping Grouping
    {
        get => _grouping;
        set
        {
            if (_grouping == value) return;
            _grouping = value;
            OnPropertyChanged();
            // Re-bin rows + re-sort to match the new group ordering.
            ApplyGrouping();
            ApplySort();
        }
    }

    /// <summary>Rebind the ListCollectionView's GroupDescriptions to the current
    /// <see cref="Grouping"/>: a PropertyGroupDescription("KindBucket") for
    /// <see cref="DirGrouping.Kind"/>, no groups otherwise.
    /// No-op outside WPF runtime.</summary>
    public void ApplyGrouping()
    {
        if (Application.Current is null) return;
        var view = CollectionViewSource.GetDefaultView(Entries);
        if (view is null) return;
        // Groups are cleared before being re-added, so switching grouping repeatedly never stacks
        // descriptions.
        view.GroupDescriptions.Clear();
        if (_grouping == DirGrouping.Kind)
            view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(DirEntryRow.KindBucket)));
    }

    /// <summary>Click handler — toggles direction when the same column is clicked twice, otherwise switches to the
    /// new column with ascending direction. Triggers <see cref="ApplySort"/>.</summary>
    public void ToggleSort(string column)
    {
        if (string.IsNullOrEmpty(column)) return;
        // The column match ignores case, so "name" toggles the direction of "Name" instead of
        // switching columns.
        if (string.Equals(_sortColumn, column, StringComparison.OrdinalIgnoreCase))
        {
            SortDirection = _sortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
        }
        else
        {
            SortColumn = column;
            SortDirection = ListSortDirection.Ascending;
        }
        ApplySort();
    }

    /// <summary>Direct setter used when restoring persisted settings — no
    /// "click header" semantics (always replaces both the column *and* the direction
    /// atomically so external callers can't half-apply the sort).</summary>
    public void SetSort(string column, ListSortDirection direction)
    {
        // An empty column falls back to "Name". The comparer also treats any unknown column as a
        // name sort.
        SortColumn = string.IsNullOrEmpty(column) ? "Name" : column;
        SortDirection = direction;
        ApplySort();
    }

    /// <summary>Applies the current SortColumn + SortDirection to the bound
    /// ListCollectionView, then re-applies the entry filter. ".." (parent nav row)
    /// is always pinned to the top so the "go up" affordance stays predictable as
    /// you flip columns or direction.</summary>
    public void ApplySort()
    {
        if (Application.Current is null) return;
        if (CollectionViewSource.GetDefaultView(Entries) is not ListCollectionView view) return;
        // A new comparer is built for each change because it captures the column, direction and
        // grouping at construction.
        view.CustomSort = new DirEntrySortComparer(_sortColumn, _sortDirection, _grouping);
        ApplyEntryFilter();
    }

    /// <summary>Toggled by toolbar View menu. Setter re-applies the filter.
    /// Parent-row entries are never hidden by this flag.</summary>
    public bool ShowHiddenFiles
    {
        get => _showHidden;
        set
        {
            if (_showHidden == value) return;
            _showHidden = value;
            OnPropertyChanged();
            ApplyEntryFilter();
            OnPropertyChanged(nameof(FilterSummary));
        }
    }

    private static bool LoadShowHiddenDefault()
    {
        // A missing or unreadable settings store falls back to hiding hidden files.
        try { return SettingsStore.Load().ShowHiddenFiles; } catch { return false; }
    }

    /// <summary>Toggled by View → Hide Parent-directory Entry. Hides the synthetic
    /// ".." row at the top of the grid/list.</summary>
    public bool HideParentRow
    {
        get => _hideParentRow;
        set
        {
            if (_hideParentRow == value) return;
            _hideParentRow = value;
            ApplyEntryFilter();
        }
    }

    /// <summary>Free-text filter from the filter bar's Find box. Empty = no name
    /// constraint. A bare substring matches anywhere in the filename (case-insensitive);
    /// explicit '*' / '?' wildcards turn on anchored pattern matching, e.g. "*.cs" or
    /// "doc?.md". Changes go through ApplyEntryFilter so the live grid view re-filters
    /// as the user types.</summary>
    public string FilterText
    {
        get => _filterText;
        set
        {
            var v = value ?? string.Empty;
            if (_filterText == v) return;
            _filterText = v;
            OnPropertyChanged();
            ApplyEntryFilter();
            OnPropertyChanged(nameof(FilterSummary));
        }
    }

    /// <summary>True when <paramref name="bucket"/> is currently part of the
    /// active kind-set filter. Backs the per-tag MenuItem.IsChecked bindings
    /// in the filter bar's Type dropdown.</summary>
    public bool IsKindSelected(string? bucket) => _kinds.Contains(bucket ?? string.Empty);

    /// <summary>Toggle a kind bucket ("Image", "Video", "Code", …) into / out
    /// of the active kind-set filter. Empty set = no restriction. Re-applies
    /// the entry filter on every change.</summary>
    public void SetKind(string? bucket, bool on)
    {
        if (string.IsNullOrEmpty(bucket)) return;
        // HashSet Add and Remove return false when nothing changed, so a redundant toggle skips
        // the refilter.
        if (!(on ? _kinds.Add(bucket) : _kinds.Remove(bucket))) return;
        ApplyEntryFilter();
        OnPropertyChanged(nameof(FilterSummary));
    }

    /// <summary>True iff either the name filter text or the kind-set filter is
    /// non-trivial. Drives the "Clear filters" button's enable state.</summary>
    public bool HasActiveFilter => _filterText.Length > 0 || _kinds.Count > 0;

    /// <summary>Reset both the filter text AND the kind set. Wired to the
    /// "Clear filters" button. No-ops when both are already empty.</summary>
    public void ClearFilter()
    {
        // The backing field is written directly to avoid a redundant refilter from the setter. The
        // FilterText change is raised by hand so the Find box clears.
        if (_filterText.Length == 0 && _kinds.Count == 0) return;
        _filterText = string.Empty;
        _kinds.Clear();
        OnPropertyChanged(nameof(FilterText));
        ApplyEntryFilter();
        OnPropertyChanged(nameof(FilterSummary));
    }

    /// <summary>Human-readable "N of M" string for the filter footer. Empty when no filter is
    /// active; "K of M" otherwise. M excludes the synthetic ".." row.</summary>
    public string FilterSummary
    {
        get
        {
            // The summary stays empty when no filter is active, even though hidden files or the
            // ".." row may still be filtered out.
            if ((_filterText.Length == 0 && _kinds.Count == 0) || Application.Current is null) return string.Empty;
            var view = CollectionViewSource.GetDefaultView(Entries);
            int total = 0, visible = 0;
            foreach (var row in Entries)
            {
                if (row is null || row.Name == "..") continue;
                total++;
                // The view's own predicate is reused so the count always matches what the grid
                // shows. A null filter counts every row as visible.
                if (view is null || view.Filter is null || view.Filter(row)) visible++;
            }
            return $"{visible} of {total}";
        }
    }

    /// <summary>Applies the current filter (Show Hidden Files, Hide Parent Row, kind set and
    /// name filter) by swapping in a closure-backed Predicate&lt;object&gt; on the collection view.
    /// No-op outside the WPF runtime (headless tests).</summary>
    public void ApplyEntryFilter()
    {
        if (Application.Current is null) return;
        var view = CollectionViewSource.GetDefaultView(Entries);
        if (view is null) return;
        var showHidden = _showHidden;
        bool hideParent = _hideParentRow;
        var kindActive = _kinds.Count > 0;
        var nameMatch = BuildNameMatcher(_filterText);
        // "All filters off" — drop the predicate entirely so the view passes every row through.
        if (showHidden && !hideParent && !kindActive && nameMatch is null)
        {
            view.Filter = null;
            return;
        }
        view.Filter = o =>
        {
            // The ".." row is decided only by HideParentRow. Hidden, kind and name filters never
            // remove it.
            if (o is not DirEntryRow row) return true;
            if (row.Name == "..") return !hideParent;
            if (!showHidden && row.IsHidden) return false;
            if (kindActive)
            {
                var bucket = row.KindBucket ?? string.Empty;
                // The predicate reads the live _kinds set, so it sees current membership. SetKind
                // still reapplies the filter so the view re-evaluates its rows.
                if (!_kinds.Contains(bucket)) return false;
            }
            return nameMatch is null || nameMatch(row.Name ?? string.Empty);
        };
    }

    /// <summary>Build a per-call matcher for the name filter. Bare text → case-insensitive
    /// substring. Text containing '*' or '?' → anchored regex shaped like Windows globbing:
    /// '*' = .* any run of chars, '?' = . any single char, literal regex specials escaped.
    /// Returns null when the filter is empty so the caller can short-circuit.</summary>
    private static Func<string, bool>? BuildNameMatcher(string filter)
    {
        if (string.IsNullOrEmpty(filter)) return null;
        if (filter.IndexOf('*') >= 0 || filter.IndexOf('?') >= 0)
        {
            // Escape runs before the wildcard substitution. "*.cs" becomes "^.*\.cs$", so the dot
            // stays literal and the pattern is anchored to the whole name.
            string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(filter)
                                          .Replace("\\*", ".*")
                                          .Replace("\\?", ".") + "$";
            var rx = new System.Text.RegularExpressions.Regex(
                pattern,
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
              | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            return rx.IsMatch;
        }
        // Bare text is a case-insensitive substring match. "Doc" matches "mydocs.txt".
        var needle = filter.ToLowerInvariant();
        return name => name.ToLowerInvariant().Contains(needle);
    }

    private string _currentPath = null!;
    private ExplorerViewMode _viewMode;
    private bool _suppressHistoryPush;
    private long _selectedBytes;
    private int _selectedCount;
    private ListSortDirection _sortDirection;
    private DirGrouping _grouping;
    private bool _hideParentRow;
    private DispatcherTimer? _typeAheadTimer;
    private static readonly TimeSpan TypeAheadResetDelay = TimeSpan.FromSeconds(1.5);
    private string _freeSpaceText = string.Empty;
    private readonly Stack<string> _backStack = new();
    private readonly Stack<string> _forwardStack = new();
    private string _status = "Loading…";
    private string _sortColumn = "Name";
    private bool _showHidden = LoadShowHiddenDefault();
    /// <summary>Free-text filter applied on top of the canonical sort by <see cref="ApplyEntryFilter"/>.
    /// Empty = no filter.</summary>
    private string _filterText = string.Empty;
    /// <summary>Kind-bucket selection. Empty = no kind restriction.
    /// Parent-row entries always pass regardless.</summary>
    private readonly HashSet<string> _kinds = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>Type-to-select buffer — appended to as the user types each
    /// char within the focus pane, used to prefix-match a row name and jump
    /// selection. Auto-clears after <see cref="TypeAheadResetDelay"/> with no
    /// further input so a fresh "find" starts from a clean slate.</summary>
    private string _typeAheadBuffer = string.Empty;

    public DirectoryPaneViewModel(IClientTransport transport, string initialPath, ObservableCollection<VolumeRow> volumes)
    {
        // The transport and volume list are required. Path state depends on Volumes being set
        // before CurrentPath is assigned below.
        _transport = transport ?? throw new ArgumentNullException(nameof(transport));
        Volumes = volumes ?? throw new ArgumentNullException(nameof(volumes));
        // The handler is attached before the first path is set, so every later change to Entries
        // updates IsFolderEmpty and HasSymlinks.
        Entries.CollectionChanged += (_, _) =>
        {
            OnPropertyChanged(nameof(IsFolderEmpty));
            RecomputeHasSymlinks();
        };
        // Setting the path here only runs the setter's side effects. Nothing is listed until a
        // caller invokes OpenAsync or NavigateAsync.
        CurrentPath = initialPath;
        UpdateSelectedVolumeFromPath(initialPath);
        StartCloudAutoRefresh();
        // The delegate is stored so that DisposeAsync removes the same instance from the static
        // event.
        _gitChangedHandler = OnGitRepoChanged;
        GitStatusService.RepoChanged += _gitChangedHandler;
    }

    /// <summary>GitStatusService.RepoChanged fired. Only re-decorate when this
    /// pane's current repo root matches the changed repo. Marshalled to the
    /// dispatcher because the event may be raised from a background thread.</summary>
    private void OnGitRepoChanged(string repoRoot)
    {
        var current = _currentRepoRoot;
        // Events are ignored when this pane is not in a repo or the event carries no root.
        if (string.IsNullOrEmpty(current) || string.IsNullOrEmpty(repoRoot)) return;
        // Roots are compared case-insensitively with trailing separators ignored, so "C:\repo\"
        // matches "c:\repo".
        if (!string.Equals(current.TrimEnd('\\', '/'), repoRoot.TrimEnd('\\', '/'),
                            StringComparison.OrdinalIgnoreCase)) return;
        try
        {
            // The pass is posted to the dispatcher, and it reads _currentPath when it runs, so it
            // decorates whatever folder is shown then.
            Application.Current?.Dispatcher.InvokeAsync(() => DecorateGitAsync(_currentPath));
        }
        catch { /* shutting down */ }
    }

    /// <summary>The repo root currently bound to this pane's folder. Used by the
    /// repo-changed event handler to skip events that belong to a different
    /// repository.</summary>
    private string? _currentRepoRoot;

    /// <summary>The Action we registered with the GitStatusService singleton.
    /// Stored so DisposeAsync can unregister cleanly — otherwise closing a pane
    /// would leave the singleton holding a delegate that references the dead
    /// pane's view-model, keeping it alive forever.</summary>
    private Action<string>? _gitChangedHandler;

    /// <summary>Look up the git status for THIS directory's entries and stamp
    /// each row. The status query runs off the dispatcher; rows are stamped by
    /// path lookup afterwards, and the pass is dropped if the user navigated away.</summary>
    private async Task DecorateGitAsync(string forPath)
    {
        if (string.IsNullOrEmpty(forPath)) return;
        var repoRoot = GitStatusService.FindRepoRoot(forPath);
        // The repo root is recorded before the status query, so single-row decoration and the
        // repo-changed filter use it straight away.
        _currentRepoRoot = repoRoot;
        IsInRepo = !string.IsNullOrEmpty(repoRoot);
        if (string.IsNullOrEmpty(repoRoot))
        {
            // Not a repo — clear any previous stamp.
            ClearGitDecoration();
            return;
        }
        var paths = new List<string>(Entries.Count);
        foreach (var row in Entries)
        {
            if (row is null) continue;
            if (row.Name == "..") continue;
            if (string.IsNullOrEmpty(row.Path)) continue;
            paths.Add(row.Path);
        }
        // A folder with no real entries leaves git stamps unchanged and skips the status query.
        if (paths.Count == 0) return;
        IReadOnlyDictionary<string, (string Code, string? Tooltip)> statuses;
        try
        {
            // The status query runs off the UI thread. Rows are stamped only after control returns
            // to the dispatcher.
            statuses = await Task.Run(() => GitStatusService.GetStatusesForDirectory(repoRoot!, forPath!, paths));
        }
        catch
        {
            return;
        }
        // Re-check: the user may have navigated while we were waiting.
        if (!PathEquals(forPath, _currentPath)) return;
        foreach (var row in Entries)
        {
            if (row is null) continue;
            if (row.Name == "..") continue;
            if (string.IsNullOrEmpty(row.Path))
            {
                row.GitStatus = string.Empty;
                row.GitStatusTooltip = null;
                continue;
            }
            if (statuses.TryGetValue(row.Path, out var hit))
            {
                row.GitStatus = hit.Code;
                row.GitStatusTooltip = hit.Tooltip;
            }
            else
            {
                row.GitStatus = string.Empty;
                row.GitStatusTooltip = null;
            }
        }
    }

    /// <summary>Single-row decoration path used when a watcher event adds,
    /// renames, or replaces a single entry without re-snapshotting the dir.
    /// No-op when no repo is known.</summary>
    private void DecorateOneRow(DirEntryRow? row)
    {
        if (row is null) return;
        var repoRoot = _currentRepoRoot;
        if (string.IsNullOrEmpty(repoRoot)) return;
        if (string.IsNullOrEmpty(row.Path)) return;
        try
        {
            // This call runs synchronously on the dispatcher for every single-row watcher event.
            var (code, tooltip) = GitStatusService.GetStatusForPath(repoRoot, row.Path);
            row.GitStatus = code;
            row.GitStatusTooltip = tooltip;
        }
        catch
        {
            // best-effort; don't take down the row update it rode in on
        }
    }

    /// <summary>Clear stale decoration from the previous repo whenever we navigate
    /// out of a repo.</summary>
    private void ClearGitDecoration()
    {
        foreach (var row in Entries)
        {
            if (row is null) continue;
            if (row.Name == "..") continue;
            row.GitStatus = string.Empty;
            row.GitStatusTooltip = null;
        }
    }

    /// <summary>Batch symlink-target resolution + row stamping in one off-thread
    /// pass — same shape as <see cref="DecorateGitAsync"/>. Only entries the live
    /// pane is showing get stat'd.</summary>
    private async Task DecorateSymlinksAsync(string forPath)
    {
        if (string.IsNullOrEmpty(forPath)) return;
        var targets = new List<(DirEntryRow Row, string Path, bool IsDir)>(Entries.Count);
        foreach (var row in Entries)
        {
            if (row is null) continue;
            if (row.Name == "..") continue;
            if (string.IsNullOrEmpty(row.Path)) continue;
            // Capture (path, isDir) on the UI thread so the off-thread stat
            // never reaches into the row's volatile state.
            targets.Add((row, row.Path, row.IsDirectory));
        }
        if (targets.Count == 0) return;
        List<(DirEntryRow Row, bool IsLink, string? Target)> stamped;
        try
        {
            stamped = await Task.Run(() =>
            {
                var list = new List<(DirEntryRow Row, bool IsLink, string? Target)>(targets.Count);
                foreach (var (row, path, isDir) in targets)
                {
                    var (isLink, target) = DirEntryRow.ResolveLinkInfo(path, isDir);
                    list.Add((row, isLink, target));
                }
                return list;
            });
        }
        catch
        {
            return;
        }
        // Re-check: the user may have navigated while we were waiting.
        if (!PathEquals(forPath, _currentPath)) return;
        bool any = false;
        foreach (var (row, isLink, target) in stamped)
        {
            // IsSymlink is written for every row, not only links, so a row that stopped being a
            // link is cleared.
            row.IsSymlink = isLink;
            row.LinkTarget = target;
            if (isLink)
            {
                // Link rows are moved into the "Symlink" kind bucket. That bucket has no KindRank
                // entry, so under kind grouping these rows sort last, with "Other".
                row.KindBucket = "Symlink";
                any = true;
            }
        }
        // HasSymlinks is recomputed only when a link was found. A pass that finds none leaves the
        // flag as it is.
        if (any) RecomputeHasSymlinks();
    }

    /// <summary>Single-row symlink-resolution path used by the watcher-event
    /// hand-off — a new or renamed entry could itself be a link.</summary>
    private void DecorateSymlinkOnRow(DirEntryRow? row)
    {
        if (row is null) return;
        if (row.Name == ".." || string.IsNullOrEmpty(row.Path)) return;
        try
        {
            var (isLink, target) = DirEntryRow.ResolveLinkInfo(row.Path, row.IsDirectory);
            row.IsSymlink = isLink;
            row.LinkTarget = target;
            if (isLink)
            {
                row.KindBucket = "Symlink";
                RecomputeHasSymlinks();
            }
        }
        catch
        {
            // best-effort; don't take down the row update it rode in on
        }
    }

    private static readonly TimeSpan CloudAutoRefreshInterval = TimeSpan.FromSeconds(30);
    private DispatcherTimer? _cloudAutoRefreshTimer;

    private bool _isOnCloudMount;
    private bool _isInRepo;
    private bool _hasSymlinks;

    /// <summary>True when the current pane's folder lives under a Foundation Cloud
    /// sync root (longest matching volume prefix). Used by Sync Now enable/disable
    /// and the cloud auto-refresh tick.</summary>
    private bool IsCurrentPathOnCloudVolume()
    {
        var path = _currentPath;
        if (string.IsNullOrEmpty(path)) return false;
        // This is the same longest-prefix match as UpdateSelectedVolumeFromPath. Only the winning
        // volume's Kind decides, so a cloud volume nested inside a plain one is still detected.
        int bestLen = -1;
        VolumeRow? best = null;
        foreach (var v in Volumes)
        {
            if (string.IsNullOrEmpty(v.Path)) continue;
            if (!path.StartsWith(v.Path, StringComparison.OrdinalIgnoreCase)) continue;
            if (path.Length > v.Path.Length && !v.Path.EndsWith('\\') && !v.Path.EndsWith('/')
                && path[v.Path.Length] != '\\' && path[v.Path.Length] != '/') continue;
            if (v.Path.Length > bestLen) { bestLen = v.Path.Length; best = v; }
        }
        return string.Equals(best?.Kind, "FoundationCloud", StringComparison.Ordinal);
    }

    private void StartCloudAutoRefresh()
    {
        // Outside a running WPF application no timer is created, so headless use never ticks.
        if (Application.Current is null) return;
        _cloudAutoRefreshTimer = new DispatcherTimer { Interval = CloudAutoRefreshInterval };
        _cloudAutoRefreshTimer.Tick += OnCloudAutoRefreshTick;
        _cloudAutoRefreshTimer.Start();
    }

    /// <summary>
    /// async void is required for a timer Tick handler, so every failure must be caught inside the
    /// handler.
    /// </summary>
    private async void OnCloudAutoRefreshTick(object? sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(_currentPath)) return;
        // Skip while any user-initiated operation is in flight.
        if (Interlocked.CompareExchange(ref _opInFlight, 0, 0) != 0) return;
        // Only refresh for cloud mounts.
        if (!IsCurrentPathOnCloudVolume()) return;
        // RefreshAsync reopens the folder through OpenAsync, so each tick tears down and
        // resubscribes the listing. OpenAsync reports its own errors in Status.
        try { await RefreshAsync(); }
        catch { /* surfaced in Status by RefreshAsync; not load-bearing here */ }
    }

    private void UpdateSelectedVolumeFromPath(string? path)
    {
        if (Volumes is null || string.IsNullOrEmpty(path)) return;
        // Pick the volume with the longest path that is a prefix of `path`. Longest-prefix
        // wins so a volume nested under another doesn't falsely match the outer one.
        VolumeRow? best = null;
        int bestLen = -1;
        foreach (var v in Volumes)
        {
            if (string.IsNullOrEmpty(v.Path)) continue;
            if (!path.StartsWith(v.Path, StringComparison.OrdinalIgnoreCase)) continue;
            if (path.Length > v.Path.Length && !v.Path.EndsWith('\\') && !v.Path.EndsWith('/')
                && path[v.Path.Length] != '\\' && path[v.Path.Length] != '/') continue;
            if (v.Path.Length > bestLen) { best = v; bestLen = v.Path.Length; }
        }
        // The backing field is written directly and the change raised by hand. The flag is also
        // held so any binding write-back through the setter cannot navigate.
        if (!ReferenceEquals(_selectedVolume, best))
        {
            _suppressNavigateOnVolumeChange = true;
            try { _selectedVolume = best; OnPropertyChanged(nameof(SelectedVolume)); }
            finally { _suppressNavigateOnVolumeChange = false; }
        }
    }

    private VolumeRow? _selectedVolume;
    private bool _suppressNavigateOnVolumeChange;

    /// <summary>Create a new directory under <see cref="CurrentPath"/>. The live FS watcher
    /// delivers the new row through the normal subscription channel. Returns the path of the
    /// new directory on success (null on failure); Status carries the user-visible reason
    /// either way.</summary>
    public async Task<string?> CreateDirectoryAsync(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            Status = "Create folder: name required.";
            return null;
        }
        // The name is combined with the current folder as given. The host decides whether it is
        // valid.
        var combined = Path.Combine(CurrentPath, name);
        try
        {
            // No row is added here. The new folder reaches Entries through the listing
            // subscription's entryAdded event.
            var response = await _transport.RequestAsync<CreateDirectoryRequest, CreateDirectoryResponse>(
                "directories.create", new CreateDirectoryRequest(combined));
            Status = "Created " + response.Entry.Name;
            return response.Entry.Path;
        }
        catch (TransportException tex)
        {
            Status = $"Create folder failed: {tex.Code} — {tex.Message}";
            return null;
        }
        catch (Exception ex)
        {
            Status = "Create folder failed: " + ex.Message;
            return null;
        }
    }

    /// <summary>Copy <paramref name="sources"/> into <paramref name="destination"/>.
    /// Reuses the shared <see cref="RunTransferAsync"/> flow — same progress / cancel /
    /// failure reporting as Move.</summary>
    public Task<OperationCompletedEvent?> CopyAsync(string[] sources, string destination, ConflictPolicy onConflict)
        => RunTransferAsync(sources, destination, onConflict,
            opMethod: "operations.startCopy", verb: "Copying", successVerb: "Copied", failVerb: "Copy");

    /// <summary>Move <paramref name="sources"/> into <paramref name="destination"/>.
    /// Same <see cref="RunTransferAsync"/> flow as Copy; the only differences are the
    /// op name and verbs.</summary>
    public Task<OperationCompletedEvent?> MoveAsync(string[] sources, string destination, ConflictPolicy onConflict)
        => RunTransferAsync(sources, destination, onConflict,
            opMethod: "operations.startMove", verb: "Moving", successVerb: "Moved", failVerb: "Move");

    /// <summary>Rename <paramref name="path"/> to <paramref name="newName"/>
    /// (just the leaf name, not a full path) by issuing
    /// <c>operations.startRename</c> and subscribing like Copy / Move / Delete
    /// do. Returns the terminal event, or null on failure. Status is
    /// always set with the user-visible reason.</summary>
    public async Task<OperationCompletedEvent?> RenameAsync(string path, string newName)
    {
        // Only one operation may run per pane. The flag is claimed atomically with 0 → 1 and
        // released in the outer finally on every path.
        if (Interlocked.CompareExchange(ref _opInFlight, 1, 0) != 0)
        {
            Status = "Another operation is already in progress — wait or press Esc to cancel.";
            return null;
        }
        try
        {
            var sub = await _transport.SubscribeAsync<StartRenameRequest, StartRenameResponse>(
                "operations.startRename",
                new StartRenameRequest(path, newName));
            // Exposing the subscription lets CancelActiveAsync dispose it. That ends the event
            // stream, and Drain returns with no completion event.
            _activeOperationSub = sub.Subscription;
            OperationCompletedEvent? done;
            int lastDone;
            try
            {
                Status = $"Renaming {Path.GetFileName(path)}…";
                (done, lastDone) = await DrainOperationAsync(sub.Subscription,
                    verb: "Renaming", totalHint: 1);
            }
            finally
            {
                _activeOperationSub = null;
                // The subscription may already have been disposed by CancelActiveAsync, so errors
                // from a second dispose are ignored.
                try { await sub.Subscription.DisposeAsync(); } catch { }
            }
            // A successful rename is reported with the new name instead of FormatOutcome's item
            // count.
            if (done is not null && done.Outcome == OperationOutcome.Success)
                Status = $"Renamed to {newName}";
            else
                Status = FormatOutcome(done, failVerb: "Rename",
                    successVerb: $"Renamed to {newName}", lastItemsDone: lastDone, total: 1);
            return done;
        }
        catch (TransportException tex)
        {
            Status = $"Rename failed: {tex.Code} — {tex.Message}";
            return null;
        }
        catch (Exception ex)
        {
            Status = "Rename failed: " + ex.Message;
            return null;
        }
        finally
        {
            Interlocked.Exchange(ref _opInFlight, 0);
        }
    }

    /// <summary>Shared helper for Copy + Move (both have the same
    /// <c>(sources, destination, onConflict)</c> shape). Issues the named
    /// operations method, subscribes, renders progress / completion via the
    /// shared <see cref="DrainOperationAsync"/> path, then refreshes the
    /// free-space display. Returns the terminal <see cref="OperationCompletedEvent"/>,
    /// or null on cancel / failure — with Status set to the user-visible reason.</summary>
    private async Task<OperationCompletedEvent?> RunTransferAsync(
        string[] sources, string destination, ConflictPolicy onConflict,
        string opMethod, string verb, string successVerb, string failVerb)
    {
        // Empty input is rejected before claiming the in-flight flag, so it never blocks a real
        // operation.
        if (sources is null || sources.Length == 0) { Status = $"{failVerb}: nothing selected."; return null; }
        if (Interlocked.CompareExchange(ref _opInFlight, 1, 0) != 0)
        {
            Status = "Another operation is already in progress — wait or press Esc to cancel.";
            return null;
        }
        // Copy and move continue past per-item errors, so the terminal event can report
        // PartialSuccess with its failed and skipped counts.
        var options = new FileTransferOptions(onConflict, PreserveAttributes: true, PreserveTimestamps: true, FollowSymlinks: false);
        try
        {
            // The same request and response contract is used for both copy and move. Only the
            // method name differs.
            var sub = await _transport.SubscribeAsync<StartCopyRequest, StartCopyResponse>(
                opMethod,
                new StartCopyRequest(sources, destination, options));
            _activeOperationSub = sub.Subscription;
            OperationCompletedEvent? done;
            int lastDone;
            try
            {
                (done, lastDone) = await DrainOperationAsync(sub.Subscription, verb, sources.Length);
            }
            finally
            {
                _activeOperationSub = null;
                try { await sub.Subscription.DisposeAsync(); } catch { }
            }
            Status = FormatOutcome(done, failVerb, successVerb, lastDone, sources.Length);
            // Free space is re-probed after the transfer whatever the outcome, because even a
            // failed or partial transfer may have changed disk usage.
            _ = RefreshFreeSpaceNowAsync();
            return done;
        }
        catch (TransportException tex)
        {
            Status = $"{failVerb} failed: {tex.Code} — {tex.Message}";
            return null;
        }
        catch (Exception ex)
        {
            Status = failVerb + " failed: " + ex.Message;
            return null;
        }
        finally
        {
            Interlocked.Exchange(ref _opInFlight, 0);
        }
    }

    /// <summary>Delete the given absolute paths. Sends ONE operation subscription
    /// covering all targets and renders item-accurate progress the whole time.</summary>
    public async Task<OperationCompletedEvent?> DeleteAsync(
        string[] targets, bool recursive, bool moveToRecycleBin = true)
    {
        if (targets is null || targets.Length == 0) { Status = "Delete: nothing selected."; return null; }
        if (Interlocked.CompareExchange(ref _opInFlight, 1, 0) != 0)
        {
            Status = "Another operation is already in progress — wait or press Esc to cancel.";
            return null;
        }
        try
        {
            var sub = await _transport.SubscribeAsync<StartDeleteRequest, StartDeleteResponse>(
                "operations.startDelete",
                new StartDeleteRequest(targets, new DeleteOptions(recursive, moveToRecycleBin)));
            _activeOperationSub = sub.Subscription;
            OperationCompletedEvent? done;
            int lastDone;
            try
            {
                (done, lastDone) = await DrainOperationAsync(sub.Subscription, "Deleting", targets.Length);
            }
            finally
            {
                _activeOperationSub = null;
                try { await sub.Subscription.DisposeAsync(); } catch { }
            }
            Status = FormatOutcome(done, "Delete", "Deleted", lastDone, targets.Length);
            _ = RefreshFreeSpaceNowAsync();
            return done;
        }
        catch (TransportException tex)
        {
            Status = $"Delete failed: {tex.Code} — {tex.Message}";
            return null;
        }
        catch (Exception ex)
        {
            Status = "Delete failed: " + ex.Message;
            return null;
        }
        finally
        {
            Interlocked.Exchange(ref _opInFlight, 0);
        }
    }

    /// <summary>Call this from an Esc-key handler to cancel the currently active operation (Copy /
    /// Move / Rename / Delete). No-op if nothing is in flight.</summary>
    public async Task CancelActiveAsync()
    {
        // A local copy is taken so the null check and dispose act on the same subscription, even
        // if the operation finishes and clears the field meanwhile.
        var sub = _activeOperationSub;
        if (sub is null) return;
        Status = "Cancelling…";
        try { await sub.DisposeAsync(); } catch { }
    }

    private async Task<(OperationCompletedEvent? Done, int LastItemsDone)> DrainOperationAsync(
        IClientSubscription sub, string verb, int totalHint)
    {
        OperationCompletedEvent? done = null;
        int lastDone = 0;
        // Status shows "0 of N" straight away, before the first progress event arrives.
        Status = $"{verb} 0 of {totalHint}…";
        await foreach (var ev in sub.Events)
        {
            if (ev.EventType == "operations.progress")
            {
                var p = ev.DeserializePayload<OperationProgressEvent>();
                // The last reported ItemsDone is returned so a cancellation can state how far the
                // operation got.
                lastDone = p.ItemsDone;
                Status = $"{verb} {p.ItemsDone} of {p.ItemsTotal}…";
            }
            else if (ev.EventType == "operations.completed")
            {
                done = ev.DeserializePayload<OperationCompletedEvent>();
                // The loop stops at the completion event, and the caller disposes the
                // subscription. When the stream ends without one, done stays null, which
                // FormatOutcome reports as a cancellation.
                break;
            }
        }
        return (done, lastDone);
    }

    /// <summary>Human-readable status for a finished (or user-cancelled) operation.
    /// User-cancellations leave the operation's terminal event null and lastItemsDone
    /// stuck at the last reported item count — that's surfaced as "cancelled" with the
    /// item count.</summary>
    private static string FormatOutcome(OperationCompletedEvent? done,
        string failVerb, string successVerb, int lastItemsDone, int total)
    {
        // A null terminal event is read as a user cancellation. Zero items done gives the short
        // message; for example, 3 done of 10 reads "cancelled — 3 of 10 item(s) processed."
        if (done is null)
        {
            // Distinguish "cancelled before any item" (lastDone == 0) from "some items done".
            if (lastItemsDone <= 0) return $"{failVerb} cancelled by user.";
            return $"{failVerb} cancelled — {lastItemsDone} of {total} item(s) processed.";
        }
        return done.Outcome switch
        {
            OperationOutcome.Success           => $"{successVerb} {done.ItemsSucceeded} item(s).",
            OperationOutcome.PartialSuccess    => $"{successVerb} {done.ItemsSucceeded}, failed {done.ItemsFailed}, skipped {done.ItemsSkipped}.",
            OperationOutcome.Failed            => failVerb + " failed: " +
                (done.Failures.FirstOrDefault()?.Message ?? "unknown error"),
            OperationOutcome.Cancelled         => $"{failVerb} cancelled after {done.ItemsSucceeded} item(s).",
            _                                  => failVerb + " finished.",
        };
    }

    public async Task OpenAsync(string path)
    {
        var gen = ++_openGeneration;
        // Tear down any prior subscription before issuing the next one.
        await CloseActiveAsync();
        if (gen != _openGeneration) return;
        ResetTypeAhead();
        // Push the current path onto the back stack unless this navigation IS the back/forward
        // pop (which sets _suppressHistoryPush around its own OpenAsync call). Same-path
        // re-open (refresh) doesn't push either.
        if (!_suppressHistoryPush
            && !string.IsNullOrEmpty(_currentPath)
            && !string.Equals(_currentPath, path, StringComparison.OrdinalIgnoreCase))
        {
            _backStack.Push(_currentPath);
            // A new navigation branch discards the forward history, as in a browser.
            _forwardStack.Clear();
            OnPropertyChanged(nameof(CanGoBack));
            OnPropertyChanged(nameof(CanGoForward));
        }
        // CurrentPath's setter rebuilds the breadcrumb, starts the free-space probe and recomputes
        // IsOnCloudMount, so it must run before the listing is repopulated.
        CurrentPath = path;
        UpdateSelectedVolumeFromPath(path);
        // Clearing Entries raises CollectionChanged, which refreshes IsFolderEmpty and resets
        // HasSymlinks to false until the symlink pass runs.
        Entries.Clear();

        // Synthetic ".." row for the parent directory.
        var parent = Path.GetDirectoryName(path);
        // Path.GetDirectoryName returns null or empty for a root path, so roots get no ".." row.
        if (!string.IsNullOrEmpty(parent)) Entries.Add(DirEntryRow.ParentEntry(parent));

        // Paint from the warm cache first when possible; the subscription reconciles afterwards.
        bool paintedFromCache = false;
        // Cached rows paint at once, and the subscription's pages are merged on top of them.
        // Reconciliation then prunes any cached row the host no longer reports.
        if (WarmDirectoryCache.Instance.TryGetSnapshot(path, out var cached))
        {
            foreach (var f in cached)
                Entries.Add(DirEntryRow.From(f));
            // Re-apply active sort (which also re-applies the filter) — cache entries
            // come back in raw FS order.
            ApplySort();
            UpdateStatus();
            HydrateTagsForCurrentEntries();
            paintedFromCache = true;
            // Decoration passes are fire-and-forget. Each one checks that the pane is still on the
            // same path before stamping rows.
            _ = DecorateGitAsync(path);
            _ = DecorateSymlinksAsync(path);
        }
        else
        {
            Status = "Loading…";
        }

        // Reconciliation starts even when nothing came from the cache. With an empty seen-set, the
        // first page simply adds every row, and the final page prunes nothing that it did not
        // report.
        StartInitialSnapshotReconcile();

        try
        {
            var sub = await _transport.SubscribeAsync<OpenDirectoryRequest, OpenDirectoryResponse>(
                "directories.open", new OpenDirectoryRequest(path));
            if (gen != _openGeneration)
            {
                try { await sub.Subscription.DisposeAsync(); } catch { }
                return;
            }
            // _activeSub is assigned before the reader starts so CloseActiveAsync can always find
            // and dispose it.
            _activeSub = sub.Subscription;
            ApplySnapshotPage(sub.Response.InitialPage);
            ApplySort();
            _readerCts = new CancellationTokenSource();
            // The reader runs on a pool thread and marshals every event to the dispatcher. Entries
            // is only ever mutated on the UI thread.
            _readerTask = Task.Run(() => ReadEventsAsync(sub.Subscription, _readerCts.Token));
            UpdateStatus();

            // When the cache painted, the decorations were already started above, so they are not
            // queued a second time here.
            if (!paintedFromCache)
            {
                _ = DecorateGitAsync(path);
                _ = DecorateSymlinksAsync(path);
            }
            // Warming is fire-and-forget, so the next visit to this path can paint from the cache.
            _ = WarmDirectoryCache.Instance.EnsureWarmedAsync(path);
        }
        catch (TransportException tex)
        {
            // On failure the seen-set is dropped, so no later page can prune rows against an
            // incomplete set. Cache-painted rows stay on screen.
            AbortInitialSnapshotReconcile();
            Status = $"Error: {tex.Code} — {tex.Message}";
        }
        catch (Exception ex)
        {
            AbortInitialSnapshotReconcile();
            Status = "Error: " + ex.Message;
        }
    }

    // ─── Stale-snapshot pruning ─────────────────────────────────────
    private void StartInitialSnapshotReconcile()
    {
        _initialPagePathsSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }
    private void AbortInitialSnapshotReconcile()
    {
        _initialPagePathsSeen = null;
    }
    private void FinishInitialSnapshotReconcile()
    {
        // A null set means no reconcile is active, either because it already finished or was
        // aborted, so the pass is a no-op.
        if (_initialPagePathsSeen is null) return;
        // The loop walks backwards so RemoveAt does not shift indices that are still to be
        // visited.
        for (int i = Entries.Count - 1; i >= 0; i--)
        {
            if (Entries[i].Name == "..") continue;
            var key = NormalizePathKey(Entries[i].Path);
            if (!_initialPagePathsSeen.Contains(key))
                Entries.RemoveAt(i);
        }
        _initialPagePathsSeen = null;
    }
    private static string NormalizePathKey(string? p)
    {
        // Keys are full paths with trailing separators trimmed, so "C:\a\" and "C:\a" collide. If
        // GetFullPath throws on an unusable path, the raw string is used, or "" for null.
        try { return Path.GetFullPath(p!).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
        catch { return p ?? string.Empty; }
    }

    /// <summary>Merge a single snapshot page into <see cref="Entries"/>, skipping paths already
    /// painted from the warm cache.</summary>
    private void ApplySnapshotPage(SnapshotPage? page)
    {
        if (page?.Entries is null) return;
        // While reconciling, track which paths arrived. After the final page we diff against
        // Entries and prune anything the host no longer reported (stale cache-paints).
        if (_initialPagePathsSeen is not null)
        {
            // This set is rebuilt from the current Entries on every page. It catches both
            // cache-painted rows and rows added by earlier pages, so a path repeated across pages
            // is not added twice.
            var openEntryPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var row in Entries)
            {
                if (row.Name == "..") continue;
                if (!string.IsNullOrEmpty(row.Path)) openEntryPaths.Add(NormalizePathKey(row.Path));
            }
            foreach (var f in page.Entries)
            {
                var key = NormalizePathKey(f.Path);
                _initialPagePathsSeen.Add(key);
                // HashSet.Add returns false for a path that is already present, so a row painted
                // from the cache is kept instead of being duplicated.
                if (!openEntryPaths.Add(key)) continue; // cache-paint already added it
                Entries.Add(DirEntryRow.From(f));
            }
            // Pruning waits for HasMore == false. Pruning after an earlier page would drop rows
            // that simply had not arrived yet.
            if (!page.HasMore) FinishInitialSnapshotReconcile();
        }
        else
        {
            // Outside a reconcile, pages are appended without de-duplication.
            foreach (var f in page.Entries)
                Entries.Add(DirEntryRow.From(f));
        }
        // Tag hydration runs over every row after each page, not just the new ones.
        HydrateTagsForCurrentEntries();
    }

    /// <summary>Enqueue every entry currently shown in the pane (skipping the synthetic
    /// <c>..</c> parent row) for tag-index batch-hydration.</summary>
    private void HydrateTagsForCurrentEntries()
    {
        if (string.IsNullOrEmpty(_currentPath)) return;
        var names = new List<string>(Entries.Count);
        foreach (var row in Entries)
        {
            if (row is null || row.Name == "..") continue;
            if (string.IsNullOrEmpty(row.Name)) continue;
            names.Add(row.Name);
        }
        // Tag errors are swallowed so a metadata failure never interrupts listing.
        try { Tags.TagAssignmentIndex.HydrateDirectory(_currentPath, names); }
        catch { /* never let metadata I/O break the navigation */ }
    }

    private async Task ReadEventsAsync(IClientSubscription sub, CancellationToken ct)
    {
        try
        {
            await foreach (var ev in sub.Events.WithCancellation(ct))
            {
                // Each event is awaited on the dispatcher before the next one is read, which keeps
                // events in arrival order and applies them one at a time.
                await Application.Current.Dispatcher.InvokeAsync(() => ApplyEvent(ev));
            }
        }
        catch (OperationCanceledException) { /* normal */ }
        catch (Exception ex)
        {
            // Application.Current can be null during shutdown, so the status update is itself
            // guarded.
            try { await Application.Current.Dispatcher.InvokeAsync(() => Status = "Subscription ended: " + ex.Message); }
            catch { }
        }
    }

    private void ApplyEvent(SubscriptionEvent ev)
    {
        try
        {
            switch (ev.EventType)
            {
                case "directories.snapshotPage":
                    {
                        var payload = ev.DeserializePayload<DirectorySnapshotPageEvent>();
                        ApplySnapshotPage(payload.Page);
                        // Re-run git + symlink decorations once the new page lands.
                        _ = DecorateGitAsync(_currentPath);
                        _ = DecorateSymlinksAsync(_currentPath);
                        break;
                    }
                case "directories.entryAdded":
                    {
                        var payload = ev.DeserializePayload<DirectoryEntryAddedEvent>();
                        // An add is ignored when a non-".." row with the same path already exists,
                        // so a watcher add that repeats a snapshot row creates no duplicate.
                        if (Entries.All(r => !PathEquals(r.Path, payload.Entry.Path) || r.Name == ".."))
                        {
                            var newRow = DirEntryRow.From(payload.Entry);
                            try { Tags.TagAssignmentIndex.EnsureHydrated(newRow.Path); } catch { }
                            Entries.Add(newRow);
                            DecorateOneRow(newRow);
                            DecorateSymlinkOnRow(newRow);
                        }
                        break;
                    }
                case "directories.entryRemoved":
                    {
                        var payload = ev.DeserializePayload<DirectoryEntryRemovedEvent>();
                        // The ".." row is excluded, so a removal that matches the parent path
                        // never deletes the navigation row.
                        var existing = Entries.FirstOrDefault(r => PathEquals(r.Path, payload.Path) && r.Name != "..");
                        if (existing is not null) Entries.Remove(existing);
                        // The tag index forgets the path even when no row matched, so the index
                        // entry goes away either way.
                        try { Tags.TagAssignmentIndex.Forget(payload.Path); } catch { }
                        break;
                    }
                case "directories.entryChanged":
                    {
                        var payload = ev.DeserializePayload<DirectoryEntryChangedEvent>();
                        // A change for a path that has no row is dropped, not added.
                        for (int i = 0; i < Entries.Count; i++)
                        {
                            if (Entries[i].Name != ".." && PathEquals(Entries[i].Path, payload.Entry.Path))
                            {
                                var newRow = DirEntryRow.From(payload.Entry);
                                // Replacing the row by index raises a Replace notification. Git
                                // and symlink stamps do not carry over from the old row, so they
                                // are reapplied right after.
                                Entries[i] = newRow;
                                DecorateOneRow(newRow);
                                DecorateSymlinkOnRow(newRow);
                                break;
                            }
                        }
                        break;
                    }
                case "directories.entryRenamed":
                    {
                        var payload = ev.DeserializePayload<DirectoryEntryRenamedEvent>();
                        for (int i = 0; i < Entries.Count; i++)
                        {
                            // Renamed rows are matched by their old path and keep their position
                            // in Entries. The view re-sorts them.
                            if (Entries[i].Name != ".." && PathEquals(Entries[i].Path, payload.OldPath))
                            {
                                var newRow = DirEntryRow.From(payload.NewEntry);
                                Entries[i] = newRow;
                                DecorateOneRow(newRow);
                                DecorateSymlinkOnRow(newRow);
                                break;
                            }
                        }
                        break;
                    }
            }
            // The status count is refreshed after every event type, including ones that are not
            // recognised.
            UpdateStatus();
        }
        catch (Exception ex)
        {
            // A payload that fails to deserialize shows in Status and is dropped. The reader keeps
            // going with the next event.
            Status = "Bad event: " + ex.Message;
        }
    }

    /// <summary>
    /// Paths are compared case-insensitively with trailing separators ignored, so "C:\Dir\" matches
    /// "c:\dir". Two nulls compare equal.
    /// </summary>
    private static bool PathEquals(string? a, string? b) =>
        string.Equals(a?.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                      b?.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                      StringComparison.OrdinalIgnoreCase);

    private void UpdateStatus()
    {
        // The ".." row is excluded, so the count matches the real entries.
        var count = Entries.Count(r => r.Name != "..");
        var sb = new System.Text.StringBuilder();
        sb.Append(count);
        sb.Append(" item(s) · live");
        if (_selectedCount > 0) sb.Append($" · {_selectedCount} selected");
        if (!string.IsNullOrEmpty(_freeSpaceText)) sb.Append(" · ").Append(_freeSpaceText);
        // Surface the in-progress type-ahead buffer so the user sees what they're typing.
        if (!string.IsNullOrEmpty(_typeAheadBuffer))
            sb.Append("  ·  Find: ").Append(_typeAheadBuffer).Append('_');
        Status = sb.ToString();
    }

    /// <summary>Type-to-select buffer — visible in the footer while the user is
    /// in the middle of a printable-key find, empty otherwise. Cleared via
    /// <see cref="ResetTypeAhead"/> (also on navigation and after 1.5s of silence),
    /// shortened by <see cref="BackspaceTypeAhead"/>. Distinct from
    /// <see cref="FilterText"/>: this is the no-filter live prefix-jump buffer.</summary>
    public string TypeAheadBuffer
    {
        get => _typeAheadBuffer;
        private set
        {
            if (_typeAheadBuffer == value) return;
            // The buffer never holds null. A null value is stored as "".
            _typeAheadBuffer = value ?? string.Empty;
            OnPropertyChanged();
        }
    }

    /// <summary>Append <paramref name="c"/> to the type-ahead buffer and return the
    /// first row in <paramref name="ordered"/> that starts with the new buffer
    /// (case-insensitive). Resets the debounce timer so the buffer survives another
    /// ~1.5s of silence. Caller is responsible for setting grid selection from the
    /// returned row. Returns null + clears the buffer when no row matches.</summary>
    public DirEntryRow? AcceptTypeAheadChar(char c, IEnumerable<DirEntryRow> ordered)
    {
        var candidate = _typeAheadBuffer + c;
        var hit = FindStartingWith(ordered, candidate);
        // If extending the buffer matches nothing, the typed character starts a new search on its
        // own. Typing "a" then "b" with no "ab…" row jumps to the first "b…" row.
        if (hit is null)
        {
            // No matches with the previous buffer + new char → start a fresh
            // buffer for the new char alone.
            candidate = c.ToString();
            hit = FindStartingWith(ordered, candidate);
            if (hit is null)
            {
                // When the character alone matches nothing either, the buffer is cleared and no
                // row is returned.
                ResetTypeAhead();
                return null;
            }
        }
        TypeAheadBuffer = candidate;
        RestartTypeAheadTimer();
        UpdateStatus();
        return hit;
    }

    /// <summary>Drop the type-ahead buffer and stop the debounce timer. Idempotent.</summary>
    public void ResetTypeAhead()
    {
        if (_typeAheadBuffer.Length == 0) return;
        TypeAheadBuffer = string.Empty;
        StopTypeAheadTimer();
        UpdateStatus();
    }

    /// <summary>Pop the last char from the type-ahead buffer and walk back to the
    /// previous match. Returns true when the buffer was non-empty before the pop
    /// (whether or not there is a remaining match) so the caller can decide whether
    /// to swallow the Backspace key event.</summary>
    public (bool Handled, DirEntryRow? Row) BackspaceTypeAhead(IEnumerable<DirEntryRow> ordered)
    {
        if (_typeAheadBuffer.Length == 0) return (false, null);
        // Backspace keeps the buffer even when the shortened prefix matches no row, and then
        // returns a null row.
        var reduced = _typeAheadBuffer[..^1];
        if (reduced.Length == 0)
        {
            ResetTypeAhead();
            return (true, null);
        }
        var hit = FindStartingWith(ordered, reduced);
        TypeAheadBuffer = reduced;
        RestartTypeAheadTimer();
        UpdateStatus();
        return (true, hit);
    }

    private static DirEntryRow? FindStartingWith(IEnumerable<DirEntryRow>? ordered, string prefix)
    {
        if (ordered is null) return null;
        foreach (var row in ordered)
        {
            if (row is null || row.Name == "..") continue;
            // The first match in the caller's order wins, so ordered should be the rows in their
            // displayed order.
            if (row.Name?.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ?? false)
                return row;
        }
        return null;
    }

    private void RestartTypeAheadTimer()
    {
        // The timer is recreated on every keystroke, so the buffer resets 1.5 s after the last
        // character typed.
        StopTypeAheadTimer();
        _typeAheadTimer = new DispatcherTimer { Interval = TypeAheadResetDelay };
        _typeAheadTimer.Tick += (_, _) => ResetTypeAhead();
        _typeAheadTimer.Start();
    }

    private void StopTypeAheadTimer()
    {
        if (_typeAheadTimer is null) return;
        _typeAheadTimer.Stop();
        _typeAheadTimer = null;
    }

    /// <summary>Set of normalized paths received in the current snapshot reconcile. When
    /// non-null, rows the host no longer reports are pruned once the final page
    /// (HasMore=false) arrives. Cleared on AbortInitialSnapshotReconcile (error) or
    /// FinishInitialSnapshotReconcile (final page arrived).</summary>
    private HashSet<string>? _initialPagePathsSeen;

    private CancellationTokenSource? _readerCts;
    private Task? _readerTask;

    private readonly IClientTransport _transport;
    private IClientSubscription? _activeSub;
    private int _openGeneration;
    private IClientSubscription? _activeOperationSub;
    private int _opInFlight;
    private async Task CloseActiveAsync()
    {
        // Cancelling the reader token first stops ReadEventsAsync from marshalling further events
        // onto the dispatcher while the subscription is being torn down.
        if (_readerCts is not null)
        {
            try { _readerCts.Cancel(); } catch { }
        }
        if (_activeSub is not null)
        {
            try { await _activeSub.DisposeAsync(); } catch { }
            _activeSub = null;
        }
        // Awaiting the reader task before disposing its token source keeps the reader from
        // touching a disposed CancellationTokenSource. Any exception is swallowed because a reader
        // ending during teardown is expected.
        if (_readerTask is not null)
        {
            try { await _readerTask; } catch { }
            _readerTask = null;
        }
        // The source is disposed and nulled together, so a later CloseActiveAsync with nothing
        // open does nothing.
        _readerCts?.Dispose();
        _readerCts = null;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public async ValueTask DisposeAsync()
    {
        // Stop the per-pane cloud auto-refresh timer first so it can't fire mid-teardown.
        if (_cloudAutoRefreshTimer is not null)
        {
            try { _cloudAutoRefreshTimer.Stop(); } catch { }
            _cloudAutoRefreshTimer.Tick -= OnCloudAutoRefreshTick;
            _cloudAutoRefreshTimer = null;
        }
        // Unregister the process-wide git-repo-changed handler — otherwise closing
        // a pane leaves the singleton holding a delegate that references this
        // view-model, keeping it from ever being collected.
        if (_gitChangedHandler is not null)
        {
            GitStatusService.RepoChanged -= _gitChangedHandler;
            _gitChangedHandler = null;
        }
        // Closing the listing subscription last means no event reader outlives the pane;
        // CloseActiveAsync cancels the token before disposing the subscription and then awaits the
        // reader task.
        await CloseActiveAsync();
    }

    /// <summary>Comparer that places ".." first (always), then either kind buckets (Kind
    /// grouping) or folders before files, then by the currently-selected column and
    /// direction, with a name tiebreak.</summary>
    private sealed class DirEntrySortComparer : System.Collections.IComparer
    {
        private readonly string _column;
        private readonly ListSortDirection _direction;
        private readonly DirGrouping _grouping;

        public DirEntrySortComparer(string column, ListSortDirection direction, DirGrouping grouping)
        {
            _column = column ?? "Name";
            _direction = direction;
            _grouping = grouping;
        }

        public int Compare(object? x, object? y)
        {
            // Anything that is not a DirEntryRow compares equal, so such items keep no defined
            // order.
            if (x is not DirEntryRow a || y is not DirEntryRow b) return 0;
            // ".." (parent navigation row) pins to the very top of the listing regardless
            // of the sorted column / direction / grouping.
            if (a.Name == ".." && b.Name != "..") return -1;
            if (b.Name == ".." && a.Name != "..") return 1;
            // Kind grouping → order by kind rank first; otherwise folders sort before files.
            int cmp;
            if (_grouping == DirGrouping.Kind)
            {
                var rankA = KindRank(a.KindBucket);
                var rankB = KindRank(b.KindBucket);
                cmp = rankA.CompareTo(rankB);
                // A kind-rank difference is returned before direction is applied, so groups keep a
                // fixed order and only rows within each group flip.
                if (cmp != 0) return cmp;
            }
            else if (a.IsDirectory != b.IsDirectory)
            {
                // Outside kind grouping, folders come before files in both directions, because
                // this return also skips the direction flip.
                return a.IsDirectory ? -1 : 1;
            }
            cmp = _column switch
            {
                "Type"     => string.Compare(a.Type  ?? "", b.Type  ?? "", StringComparison.OrdinalIgnoreCase),
                "Cloud"    => string.Compare(a.Cloud ?? "", b.Cloud ?? "", StringComparison.OrdinalIgnoreCase),
                "Size"     => a.SizeBytes.CompareTo(b.SizeBytes),
                "Modified" => a.ModifiedUtc.CompareTo(b.ModifiedUtc),
                _ => string.Compare(a.Name ?? "", b.Name ?? "", StringComparison.OrdinalIgnoreCase),
            };
            // Stable tiebreak by name so size-tied / type-tied rows don't reshuffle.
            if (cmp == 0) cmp = string.Compare(a.Name ?? "", b.Name ?? "", StringComparison.OrdinalIgnoreCase);
            return _direction == ListSortDirection.Ascending ? cmp : -cmp;
        }

        /// <summary>
        /// Unknown buckets, including "Symlink" and null, rank 8 and sort after every named kind.
        /// </summary>
        private static int KindRank(string? kind) => kind switch
        {
            "Folder"     => 0,
            "Image"      => 1,
            "Document"   => 2,
            "Audio"      => 3,
            "Video"      => 4,
            "Archive"    => 5,
            "Code"       => 6,
            "Executable" => 7,
            _            => 8,  // "Other"
        };
    }
}
