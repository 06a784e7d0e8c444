using System.Collections.ObjectModel;
using Foundation.Shell.Transport;

namespace Foundation.Shell.Ui;

/// <summary>
/// The tabs of one pane: each tab is a <see cref="DirectoryPaneViewModel"/>; one is active.
/// The last tab is never closed.
/// </summary>
public sealed class PaneViewModel : System.ComponentModel.INotifyPropertyChanged
{
    private readonly IClientTransport _transport;
    private readonly ObservableCollection<VolumeRow> _volumes;
    private DirectoryPaneViewModel? _activeTab;

    public PaneViewModel(IClientTransport transport, ObservableCollection<VolumeRow> volumes, string initialPath)
    {
        _transport = transport;
        _volumes = volumes;
        Tabs.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasMultipleTabs));
        AddTab(initialPath);
    }

    public ObservableCollection<DirectoryPaneViewModel> Tabs { get; } = new();

    public DirectoryPaneViewModel? ActiveTab
    {
        get => _activeTab;
        set
        {
            if (ReferenceEquals(_activeTab, value) || value is null) return;
            _activeTab = value;
            OnPropertyChanged(nameof(ActiveTab));
        }
    }

    public bool HasMultipleTabs => Tabs.Count > 1;

    /// <summary>Adds a tab for <paramref name="path"/> and makes it active; the caller opens it.</summary>
    public DirectoryPaneViewModel AddTab(string path)
    {
        var tab = new DirectoryPaneViewModel(_transport, path, _volumes);
        Tabs.Add(tab);
        ActiveTab = tab;
        return tab;
    }

    /// <summary>A new tab at the active tab's folder (Ctrl+T); null when there is no active tab.</summary>
    public DirectoryPaneViewModel? DuplicateActiveTab()
    {
        if (ActiveTab is null) return null;
        return AddTab(ActiveTab.CurrentPath);
    }

    public void SetActiveTab(DirectoryPaneViewModel tab)
    {
        if (Tabs.Contains(tab)) ActiveTab = tab;
    }

    public void CloseActiveTab()
    {
        if (ActiveTab is not null) CloseTab(ActiveTab);
    }

    /// <summary>Closes and disposes a tab; the neighbour to its left (or right) becomes active.</summary>
    public void CloseTab(DirectoryPaneViewModel tab)
    {
        if (!HasMultipleTabs) return;
        int index = Tabs.IndexOf(tab);
        if (index < 0) return;
        Tabs.RemoveAt(index);
        if (ReferenceEquals(ActiveTab, tab))
            ActiveTab = Tabs[Math.Max(0, index - 1)];
        _ = tab.DisposeAsync().AsTask();
    }

    /// <summary>Moves to the next (+1) or previous (-1) tab, wrapping around (Ctrl+Tab).</summary>
    public void CycleTab(int direction)
    {
        if (Tabs.Count < 2 || ActiveTab is null) return;
        int index = Tabs.IndexOf(ActiveTab);
        int next = ((index + direction) % Tabs.Count + Tabs.Count) % Tabs.Count;
        ActiveTab = Tabs[next];
    }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string name) =>
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
}
