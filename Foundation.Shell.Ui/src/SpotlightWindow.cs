/*
 * A transient search popup. Each text change restarts a 180 ms timer. When the timer fires,
 * RunSearchAsync cancels the previous search and asks the search service for up to 12 results.
 * Unless a newer run superseded it, it replaces Results, selects the first item and refreshes the
 * hint area. Enter activates the selected result through the supplied callback, and Ctrl+Enter
 * passes the query to the optional show-all callback; both then close the window, as does losing
 * focus. Closed stops the timer and cancels any search still running.
 */
namespace Foundation.Shell.Ui;

using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Foundation.Shell.Contracts;
using Foundation.Shell.Ui.Search;

public partial class SpotlightWindow : Window
{
    public ICommand CloseCommand { get; }

    private readonly HybridSearchService _service = new();
    public ObservableCollection<SearchResult> Results { get; } = new();
    private readonly DispatcherTimer _debounce;
    private readonly Action<SearchResult> _onActivate;
    private readonly Action<string>? _onShowAll;
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Set in Closing so that a Deactivated event raised after closing has begun does not call
    /// Close a second time.
    /// </summary>
    private bool _closing;
    private const int DebounceMs = 180;
    private const int ResultCap = 12;

    public SpotlightWindow(Action<SearchResult> onActivate, Action<string>? onShowAll = null)
    {
        InitializeComponent();
        DataContext = this;
        _onActivate = onActivate;
        _onShowAll  = onShowAll;
        CloseCommand = new RelayCommand(() => Close());

        ResultsList.ItemsSource = Results;

        _debounce = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(DebounceMs) };
        // The timer is stopped before searching so that one burst of typing produces one search;
        // otherwise it would keep firing every 180 ms.
        _debounce.Tick += async (_, _) =>
        {
            _debounce.Stop();
            await RunSearchAsync();
        };

        Loaded     += (_, _) => InputBox.Focus();
        Deactivated += (_, _) => { if (!_closing) Close(); };
        Closing    += (_, _) => _closing = true;
        Closed     += (_, _) =>
        {
            _debounce.Stop();
            try { _cts?.Cancel(); } catch { }
        };
    }

    private void OnInputChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        // Stop then Start restarts the full interval, so typing "abc" quickly yields a single
        // search 180 ms after the last key.
        _debounce.Stop();
        _debounce.Start();
    }

    private void OnInputKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Down:
                if (Results.Count == 0) return;
                // Moves down one and clamps at the end without wrapping: from no selection (-1) it
                // goes to 0, and with 12 results it stays at index 11.
                ResultsList.SelectedIndex = Math.Min(
                    Math.Max(ResultsList.SelectedIndex, -1) + 1,
                    Results.Count - 1);
                ScrollSelectedIntoView();
                e.Handled = true;
                break;
            case Key.Up:
                if (Results.Count == 0) return;
                // Moves up one and clamps at 0, so both -1 and 0 end at the first item.
                ResultsList.SelectedIndex = Math.Max(0, ResultsList.SelectedIndex - 1);
                ScrollSelectedIntoView();
                e.Handled = true;
                break;
            case Key.Enter:
                // Ctrl+Enter takes precedence over opening the selection, and plain Enter is
                // marked handled even when nothing is selected.
                if (TryShowAll()) { e.Handled = true; break; }
                var pick = ResultsList.SelectedItem as SearchResult;
                if (pick is not null) Activate(pick);
                e.Handled = true;
                break;
        }
    }

    private void OnResultsKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            if (TryShowAll()) { e.Handled = true; return; }
            var pick = ResultsList.SelectedItem as SearchResult;
            if (pick is not null) { Activate(pick); e.Handled = true; }
        }
    }

    private bool TryShowAll()
    {
        // Ctrl must be held, a show-all callback must exist and the text must be non-blank;
        // otherwise false lets the caller fall back to normal activation.
        if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control) return false;
        if (_onShowAll is null) return false;
        var q = InputBox.Text;
        if (string.IsNullOrWhiteSpace(q)) return false;
        // Callback exceptions are swallowed so the window still closes.
        try { _onShowAll(q); } catch { }
        Close();
        return true;
    }

    private void OnResultClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var pick = ResultsList.SelectedItem as SearchResult;
        if (pick is not null) Activate(pick);
    }

    private async Task RunSearchAsync()
    {
        // Each run cancels its predecessor and installs its own source. The local cts keeps this
        // run's token, so after the await it checks its own cancellation and not whichever source
        // _cts holds by then.
        try { _cts?.Cancel(); } catch { }
        var cts = new CancellationTokenSource();
        _cts = cts;
        var query = InputBox.Text;
        // A blank query clears the list without calling the service.
        if (string.IsNullOrWhiteSpace(query))
        {
            Results.Clear();
            UpdateChrome();
            return;
        }

        IReadOnlyList<SearchResult> got;
        try
        {
            got = await _service.SearchAsync(query, ResultCap, cts.Token);
        }
        catch
        {
            // Any failure, including a cancellation exception, becomes an empty result; the check
            // below then discards it if this run was cancelled.
            got = Array.Empty<SearchResult>();
        }

        // A newer run or Closed cancelled this one, so its results are dropped rather than
        // overwriting fresher ones.
        if (cts.IsCancellationRequested) return;
        Results.Clear();
        foreach (var r in got) Results.Add(r);
        if (Results.Count > 0) ResultsList.SelectedIndex = 0;
        UpdateChrome();
    }

    private void UpdateChrome()
    {
        var hasResults = Results.Count > 0;
        ResultsHost.Visibility = hasResults ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        HintHost.Visibility    = hasResults ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        if (hasResults)
        {
            // With a callback and 5 results the hint reads "5 results · ↑ ↓ navigate · Enter open
            // · Ctrl+Enter all results · Esc dismiss"; a single result omits the count.
            var showAllHint = _onShowAll is not null ? " · Ctrl+Enter all results" : string.Empty;
            HintText.Text = Results.Count == 1
                ? "↑ ↓ navigate · Enter open" + showAllHint + " · Esc dismiss"
                : $"{Results.Count} results · ↑ ↓ navigate · Enter open{showAllHint} · Esc dismiss";
        }
        else if (!string.IsNullOrWhiteSpace(InputBox.Text))
        {
            // Typed something but nothing matched — surface a hint.
            HintHost.Visibility = System.Windows.Visibility.Visible;
            HintText.Text = "No matches in the indexed content. Run Index this folder via Ctrl+Shift+F for unindexed scopes.";
        }
    }

    private void ScrollSelectedIntoView()
    {
        if (ResultsList.SelectedItem is null) return;
        try { ResultsList.ScrollIntoView(ResultsList.SelectedItem); } catch { }
    }

    private void Activate(SearchResult r)
    {
        // Failures in the activation callback are swallowed so the window still closes.
        try { _onActivate?.Invoke(r); } catch { }
        Close();
    }

    /// <summary>
    /// Always executable, so CanExecuteChanged has empty accessors and never fires.
    /// </summary>
    private sealed class RelayCommand : ICommand
    {
        private readonly Action _action;
        public RelayCommand(Action action) => _action = action;
        public bool CanExecute(object? parameter) => true;
        public void Execute(object? parameter) => _action();
        public event EventHandler? CanExecuteChanged { add { } remove { } }
    }
}
