using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Foundation.Shell.Ui.Search;

namespace Foundation.Shell.Ui;

/// <summary>
/// Find window: type to search the content index (hybrid full-text + semantic) within a scope,
/// filter by kind, preview the selected hit, open a hit with Enter or a double-click. "Index
/// scope" indexes the scope's folders (or runs the caller's re-index action when it gave one).
/// </summary>
public partial class SearchWindow : Window
{
    private readonly SearchViewModel _viewModel = new();
    private readonly Action<SearchResult> _onResultActivated;
    private readonly Action? _onReindexRequested;
    private readonly DispatcherTimer _debounce;

    public SearchWindow(IReadOnlyList<SearchScope> scopes, SearchScope? defaultScope,
        Action<SearchResult> onResultActivated, Action? onReindexRequested)
    {
        InitializeComponent();
        _onResultActivated = onResultActivated;
        _onReindexRequested = onReindexRequested;
        DataContext = _viewModel;

        ScopeBox.ItemsSource = scopes;
        ScopeBox.SelectedItem = defaultScope;
        KindBox.ItemsSource = Enum.GetValues<SearchKind>();
        KindBox.SelectedItem = SearchKind.All;

        _debounce = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
        _debounce.Tick += async (_, _) => { _debounce.Stop(); await RunSearchAsync(); };
        Loaded += (_, _) => QueryBox.Focus();
        Closed += (_, _) => _debounce.Stop();
    }

    /// <summary>Puts <paramref name="query"/> in the search box, which starts the search.</summary>
    public void SetQuery(string query) => QueryBox.Text = query ?? string.Empty;

    private Task RunSearchAsync()
    {
        var scope = ScopeBox.SelectedItem as SearchScope;
        var kind = KindBox.SelectedItem is SearchKind k ? k : SearchKind.All;
        return _viewModel.SearchAsync(QueryBox.Text, scope?.Roots, new SearchFilter { Kind = kind });
    }

    private void OnQueryChanged(object sender, TextChangedEventArgs e)
    {
        _debounce.Stop();
        _debounce.Start();
    }

    private void OnFilterChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!IsLoaded) return;
        _debounce.Stop();
        _debounce.Start();
    }

    private void OnQueryKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Down && ResultsList.Items.Count > 0)
        {
            e.Handled = true;
            ResultsList.SelectedIndex = 0;
            (ResultsList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.Focus();
        }
        else if (e.Key == Key.Escape)
        {
            e.Handled = true;
            Close();
        }
    }

    private void OnResultSelected(object sender, SelectionChangedEventArgs e) =>
        Preview.Show(ResultsList.SelectedItem as SearchResult);

    private void OnResultDoubleClick(object sender, MouseButtonEventArgs e) => ActivateSelected();

    private void OnResultsKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        e.Handled = true;
        ActivateSelected();
    }

    private void ActivateSelected()
    {
        if (ResultsList.SelectedItem is SearchResult result)
            _onResultActivated?.Invoke(result);
    }

    private async void OnIndexClick(object sender, RoutedEventArgs e)
    {
        if (_onReindexRequested is not null)
        {
            _onReindexRequested();
            return;
        }
        if (ScopeBox.SelectedItem is not SearchScope scope || scope.Roots.Length == 0) return;
        IndexButton.IsEnabled = false;
        try
        {
            await _viewModel.IndexAsync(scope.Roots);
            await RunSearchAsync();
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger()?.LogWarning("[SearchWindow] indexing failed: " + ex.Message);
        }
        finally
        {
            IndexButton.IsEnabled = true;
        }
    }
}
