using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Foundation.Shell.Ui;

/// <summary>
/// Shows the optional list columns only where they mean something: "Cloud" while the active tab
/// is on a Foundation cloud mount, "Git" while it is inside a git working tree. Follows the
/// pane's active tab; <see cref="Suspended"/> hides both while the list shows something else.
/// </summary>
public sealed class ColumnVisibilityBinder
{
    private readonly PaneViewModel _pane;
    private readonly ListView _list;
    private readonly GridViewColumn _cloudColumn;
    private readonly GridViewColumn _gitColumn;
    private DirectoryPaneViewModel? _tab;
    private bool _suspended;

    private ColumnVisibilityBinder(PaneViewModel pane, ListView list)
    {
        _pane = pane;
        _list = list;
        _cloudColumn = new GridViewColumn { Header = "Cloud", Width = 80, DisplayMemberBinding = new Binding(nameof(DirEntryRow.Cloud)) };
        _gitColumn = new GridViewColumn { Header = "Git", Width = 50, DisplayMemberBinding = new Binding(nameof(DirEntryRow.GitStatus)) };
    }

    public static ColumnVisibilityBinder Attach(PaneViewModel pane, ListView list)
    {
        var binder = new ColumnVisibilityBinder(pane, list);
        pane.PropertyChanged += binder.OnPanePropertyChanged;
        binder.Follow(pane.ActiveTab);
        return binder;
    }

    public bool Suspended
    {
        get => _suspended;
        set
        {
            if (_suspended == value) return;
            _suspended = value;
            Update();
        }
    }

    private void OnPanePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(PaneViewModel.ActiveTab)) Follow(_pane.ActiveTab);
    }

    private void Follow(DirectoryPaneViewModel? tab)
    {
        if (_tab is not null) _tab.PropertyChanged -= OnTabPropertyChanged;
        _tab = tab;
        if (_tab is not null) _tab.PropertyChanged += OnTabPropertyChanged;
        Update();
    }

    private void OnTabPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(DirectoryPaneViewModel.IsOnCloudMount) or nameof(DirectoryPaneViewModel.IsInRepo))
            _list.Dispatcher.BeginInvoke(new Action(Update));
    }

    private void Update()
    {
        if (_list.View is not GridView grid) return;
        Show(grid, _cloudColumn, !_suspended && _tab?.IsOnCloudMount == true);
        Show(grid, _gitColumn, !_suspended && _tab?.IsInRepo == true);
    }

    private static void Show(GridView grid, GridViewColumn column, bool visible)
    {
        bool present = grid.Columns.Contains(column);
        if (visible && !present) grid.Columns.Add(column);
        else if (!visible && present) grid.Columns.Remove(column);
    }
}
