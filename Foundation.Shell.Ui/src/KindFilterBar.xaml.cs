using System.Windows;
using System.Windows.Controls.Primitives;

namespace Foundation.Shell.Ui;

/// <summary>
/// The Explorer filter bar's kind chips (Folder, Image, Document, ...). Toggling a chip adds or
/// removes that kind bucket from the bound tab's filter.
/// </summary>
public partial class KindFilterBar : System.Windows.Controls.UserControl
{
    private static readonly string[] Kinds =
        { "Folder", "Image", "Document", "Audio", "Video", "Archive", "Code", "Executable", "Other" };

    private DirectoryPaneViewModel? _tab;
    private bool _syncing;

    public KindFilterBar()
    {
        InitializeComponent();
        foreach (var kind in Kinds)
        {
            var chip = new ToggleButton { Content = kind, Tag = kind, Margin = new Thickness(2, 0, 2, 0), Padding = new Thickness(6, 1, 6, 1) };
            chip.Checked += OnChipToggled;
            chip.Unchecked += OnChipToggled;
            Chips.Children.Add(chip);
        }
    }

    /// <summary>Raised after a chip changed the bound tab's filter.</summary>
    public event EventHandler? FilterChanged;

    /// <summary>Shows (and from now on edits) the kind selection of <paramref name="tab"/>.</summary>
    public void Bind(DirectoryPaneViewModel? tab)
    {
        _tab = tab;
        _syncing = true;
        try
        {
            foreach (var child in Chips.Children)
            {
                if (child is ToggleButton chip)
                    chip.IsChecked = tab?.IsKindSelected(chip.Tag as string) == true;
            }
        }
        finally
        {
            _syncing = false;
        }
    }

    private void OnChipToggled(object sender, RoutedEventArgs e)
    {
        if (_syncing || _tab is null || sender is not ToggleButton chip) return;
        _tab.SetKind(chip.Tag as string, chip.IsChecked == true);
        FilterChanged?.Invoke(this, EventArgs.Empty);
    }
}
