using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Foundation.Shell.Ui;

/// <summary>
/// Column-header sorting for the GridView lists: a header click sorts the tab by that column
/// (a second click flips the direction) and the sorted header shows ▲ / ▼.
/// </summary>
public static class SortHeaderHelper
{
    /// <summary>Header text as written in the XAML, before any arrow was added.</summary>
    private static readonly ConditionalWeakTable<GridViewColumn, string> BaseHeaders = new();

    public static void HandleHeaderClick(DirectoryPaneViewModel? tab, ListView list, RoutedEventArgs e)
    {
        if (tab is null) return;
        if (e.OriginalSource is not GridViewColumnHeader header || header.Column is null) return;
        var key = SortKeyFor(BaseHeader(header.Column));
        if (key is null) return;
        tab.ToggleSort(key);
        UpdateSortIndicators(list, tab.SortColumn, tab.SortDirection);
    }

    public static void UpdateSortIndicators(ListView list, string sortColumn, ListSortDirection direction)
    {
        if (list?.View is not GridView grid) return;
        foreach (var column in grid.Columns)
        {
            var text = BaseHeader(column);
            bool sorted = string.Equals(SortKeyFor(text), sortColumn, StringComparison.OrdinalIgnoreCase);
            column.Header = sorted ? text + (direction == ListSortDirection.Ascending ? " ▲" : " ▼") : text;
        }
    }

    private static string BaseHeader(GridViewColumn column)
    {
        if (BaseHeaders.TryGetValue(column, out var text)) return text;
        text = column.Header as string ?? string.Empty;
        BaseHeaders.AddOrUpdate(column, text);
        return text;
    }

    /// <summary>The pane's sort key for a header ("Date Modified" sorts by Modified, "Kind" by Type).</summary>
    private static string? SortKeyFor(string header) => header switch
    {
        "Name" => "Name",
        "Modified" or "Date Modified" => "Modified",
        "Type" or "Kind" => "Type",
        "Size" => "Size",
        "Cloud" => "Cloud",
        _ => null,
    };
}
