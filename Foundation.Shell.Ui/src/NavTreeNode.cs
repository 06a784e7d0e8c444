using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace Foundation.Shell.Ui;

/// <summary>One row of the Explorer navigation tree: a group, a folder or an action node.</summary>
public sealed class NavTreeNode : INotifyPropertyChanged
{
    private bool _isExpanded;

    public string Title { get; set; } = string.Empty;

    /// <summary>Segoe MDL2 glyph shown beside the title.</summary>
    public string? Icon { get; set; }

    /// <summary>Shell icon of the folder, when the node stands for one.</summary>
    public ImageSource? IconImage { get; set; }

    /// <summary>Folder the node navigates to; null for groups and action nodes.</summary>
    public string? Path { get; set; }

    /// <summary>Action run instead of navigating (e.g. Recycle Bin).</summary>
    public Action? OnActivate { get; set; }

    public bool IsExpandable { get; set; }

    /// <summary>True once <see cref="Children"/> has been filled.</summary>
    public bool IsLoaded { get; set; }

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded == value) return;
            _isExpanded = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
        }
    }

    public ObservableCollection<NavTreeNode> Children { get; } = new();

    public event PropertyChangedEventHandler? PropertyChanged;
}
