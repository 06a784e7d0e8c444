/*
 * Lists the roots reported by the shared index watcher and keeps that list in step by re-reading
 * it once a second, updating existing rows in place instead of rebuilding them. The stop action
 * removes the selected roots from both the watcher and the search index. The re-scan action runs a
 * SearchIndexer over each selected root in turn and reports running totals. A single cancellation
 * source in _rescanCts links the re-scan with the window's lifetime: a new re-scan or closing the
 * window cancels the previous one.
 */
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Foundation.AI.MarkItDown;
using Foundation.AI.Rag;
using Foundation.Shell.Ui.Localization;
using Foundation.Shell.Ui.Search;

namespace Foundation.Shell.Ui;

/// <summary>
/// Watched-folders panel. Lists every root in <see cref="IndexWatcherService.WatchedRoots"/>
/// with its current state; lets the user stop watching one or many, or trigger
/// re-scans without restarting the app. State transitions refresh on a short polling timer.
/// </summary>
public partial class WatchedFoldersWindow : Window
{
    private readonly DispatcherTimer _refreshTimer;
    private readonly ObservableCollection<RootRow> _rows = [];
    /// <summary>
    /// Belongs to the most recent re-scan run; older runs compare against it to learn whether they
    /// were replaced.
    /// </summary>
    private CancellationTokenSource? _rescanCts;

    public WatchedFoldersWindow()
    {
        InitializeComponent();
        CloseCommand = new RelayCommand(() => Close());

        RootsList.ItemsSource = _rows;

        // 1Hz polling — matches the progress window. Stops on close via the Closed handler below.
        _refreshTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _refreshTimer.Tick += (_, _) => Reload();

        // Reload runs once before the timer starts, so the list is filled at load instead of one
        // tick later.
        Loaded += (_, _) =>
        {
            Reload();
            _refreshTimer.Start();
        };
        Closed += (_, _) =>
        {
            _refreshTimer.Stop();
            // Cancel any in-flight rescan so the side thread doesn't keep hitting a window that's gone.
            try { _rescanCts?.Cancel(); } catch { }
        };
    }

    public ICommand CloseCommand { get; }

    private void Reload()
    {
        // With no watcher available, the list is emptied rather than left showing stale roots.
        var watcher = App.SharedWatcher;
        if (watcher is null)
        {
            _rows.Clear();
            return;
        }

        var snapshot = watcher.WatchedRoots();

        // Add new rows, refresh existing rows, remove ones that aren't watched anymore.
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var status in snapshot) seen.Add(status.Path);

        // Iterating backwards keeps RemoveAt from shifting rows that have not been checked yet.
        for (var i = _rows.Count - 1; i >= 0; i--)
            if (!seen.Contains(_rows[i].Path)) _rows.RemoveAt(i);

        foreach (var status in snapshot)
        {
            var existing = _rows.FirstOrDefault(r => string.Equals(r.Path, status.Path, StringComparison.OrdinalIgnoreCase));
            // Paused roots get the warning brush, or Goldenrod when that resource is missing; all
            // other roots get the primary text brush, or Gainsboro.
            var brush = status.IsPaused
                ? TryFindResource("Brush.Warning.Foreground") as Brush ?? Brushes.Goldenrod
                : TryFindResource("Brush.Text.Primary") as Brush ?? Brushes.Gainsboro;
            if (existing is null)
                _rows.Add(new RootRow { Path = status.Path, State = status.State, StateBrush = brush });
            else
            {
                existing.State = status.State;
                existing.StateBrush = brush;
            }
        }
    }

    private void OnStopSelectedClick(object sender, RoutedEventArgs e)
    {
        var watcher = App.SharedWatcher;
        var index = App.SharedSearchIndex;
        if (watcher is null || index is null) return;

        if (RootsList.SelectedItems.Count == 0) return;
        var confirm = MessageBox.Show(
            this,
            string.Format(LocalizationManager.Instance["Msg_StopWatching_Body"], RootsList.SelectedItems.Count),
            LocalizationManager.Instance["Msg_StopWatching_Title"],
            MessageBoxButton.OKCancel,
            MessageBoxImage.Question,
            MessageBoxResult.Cancel);
        if (confirm != MessageBoxResult.OK) return;

        // Each root is stopped independently, so one failure does not keep the remaining selected
        // roots from being removed.
        foreach (var path in SelectedPaths())
        {
            try
            {
                watcher.StopWatching(path);
                // The root is removed from the watcher, then from the index's root list, then its
                // indexed entries are deleted.
                index.RemoveWatchedRoot(path);
                index.DeleteUnder(path);
            }
            catch
            {
                // Best-effort; a row we couldn't stop will reappear on the next refresh tick.
            }
        }

        Reload();
    }

    /// <summary>
    /// Requires the search index, the service provider and an IMarkItDown service; if any is
    /// missing the click does nothing.
    /// </summary>
    private async void OnRescanSelectedClick(object sender, RoutedEventArgs e)
    {
        var index = App.SharedSearchIndex;
        var services = App.Services;
        if (index is null || services is null) return;
        var markItDown = services.GetService(typeof(IMarkItDown)) as IMarkItDown;
        if (markItDown is null) return;

        // Optional RAG service — passed through to the indexer when registered.
        var ragService = services.GetService(typeof(IRagService)) as IRagService;

        // Taken as a copy, because Reload ticks run during the awaits below and can remove rows
        // from the selection.
        var roots = SelectedPaths();
        if (roots.Count == 0) return;

        // Cancel anything already in flight before starting a fresh rescan.
        try { _rescanCts?.Cancel(); } catch { }
        var cts = new CancellationTokenSource();
        _rescanCts = cts;
        RescanButton.IsEnabled = false;
        StopButton.IsEnabled = false;

        var indexer = new SearchIndexer(index, markItDown, ragService, "shell-content");
        var rootIndex = 0;
        // Cumulative totals across rescan roots; each root's progress reports its own running counts,
        // so we offset by the running totals captured before the root started.
        var totalIndexed = 0;
        var totalSkipped = 0;
        var totalFailed = 0;
        try
        {
            foreach (var root in roots)
            {
                if (cts.IsCancellationRequested) break;
                rootIndex++;
                // The totals are captured before this root starts because each root reports counts
                // from zero. For example, if the first root ended at 30 indexed and the second
                // reports 5, the display shows 35.
                var baseIdx = totalIndexed;
                var baseSkp = totalSkipped;
                var baseFail = totalFailed;
                var prefix = roots.Count > 1 ? $"[{rootIndex}/{roots.Count}] " : string.Empty;
                // Progress is created on the UI thread, so its callback runs there and can set
                // StatusText directly.
                var progress = new Progress<SearchIndexer.Progress>(p =>
                {
                    totalIndexed = baseIdx + p.FilesIndexed;
                    totalSkipped = baseSkp + p.FilesSkipped;
                    totalFailed = baseFail + p.FilesFailed;
                    StatusText.Text = $"{prefix}Re-scanning {root} — {totalIndexed} indexed, {totalSkipped} skipped, {totalFailed} failed";
                });

                try
                {
                    await indexer.IndexFolderAsync(root, progress, cts.Token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    StatusText.Text = $"Error on {root}: {ex.Message}";
                }
            }

            if (cts.IsCancellationRequested)
                StatusText.Text = $"Re-scan cancelled · {totalIndexed} indexed";
            else
                StatusText.Text = $"Re-scan complete · {totalIndexed} indexed across {roots.Count} root(s)";
        }
        finally
        {
            // The buttons are re-enabled only if no newer run has replaced _rescanCts, so a
            // superseded run leaves them in the state the newer run set.
            if (ReferenceEquals(_rescanCts, cts))
            {
                RescanButton.IsEnabled = true;
                StopButton.IsEnabled = true;
            }
        }
    }

    /// <summary>Snapshot of currently-selected root paths.</summary>
    private List<string> SelectedPaths()
    {
        var paths = new List<string>();
        foreach (var item in RootsList.SelectedItems)
        {
            if (item is RootRow row && !string.IsNullOrEmpty(row.Path))
                paths.Add(row.Path);
        }
        return paths;
    }

    private sealed class RootRow : INotifyPropertyChanged
    {
        // Path is constructed once at row creation; the rest are mutated by Reload() each tick.
        public string Path { get; init; } = string.Empty;

        private string _state = string.Empty;
        /// <summary>
        /// Raises PropertyChanged only when the text actually changes, so the bindings are not
        /// refreshed on every one-second tick.
        /// </summary>
        public string State { get => _state; set { if (_state == value) return; _state = value; OnPropertyChanged(); } }

        private Brush _stateBrush = Brushes.Gainsboro;
        /// <summary>
        /// Compares by reference, so the same brush resource handed back on each tick does not
        /// re-notify the binding.
        /// </summary>
        public Brush StateBrush { get => _stateBrush; set { if (ReferenceEquals(_stateBrush, value)) return; _stateBrush = value; OnPropertyChanged(); } }

        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string? name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Always executable; its CanExecuteChanged accessors ignore subscribers because the answer
    /// never changes.
    /// </summary>
    private sealed class RelayCommand : ICommand
    {
        private readonly Action _action;
        public RelayCommand(Action action) => _action = action;
        public bool CanExecute(object? parameter) => true;
        public void Execute(object? parameter) => _action();
        public event EventHandler? CanExecuteChanged { add { } remove { } }
    }

    private void OnCloseClick(object sender, RoutedEventArgs e) => Close();
}
