/*
 * Shows storage usage per volume. The constructor stores the volume list, treating null as empty,
 * and defers building until Loaded. At that point it fills a legend and one row per volume. Legend
 * chips follow the declared order of StorageCategory, with colour and label from
 * StorageCategoryRules, and end with an outlined "Free" chip. Both builders clear their panel
 * first, so running them again replaces content rather than duplicating it.
 */
namespace Foundation.Shell.Ui;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Foundation.Shell.Ui.Storage;

public partial class StorageWindow : Window
{
    public ICommand CloseCommand { get; }

    private readonly IReadOnlyList<VolumeRow> _volumes;

    public StorageWindow(IReadOnlyList<VolumeRow> volumes)
    {
        InitializeComponent();
        // A null list becomes empty so BuildRows shows the placeholder instead of failing on
        // Count.
        _volumes = volumes ?? Array.Empty<VolumeRow>();
        CloseCommand = new RelayCommand(() => Close());
        DataContext = this;
        Loaded += (_, _) =>
        {
            BuildLegend();
            BuildRows();
        };
    }

    private void BuildLegend()
    {
        LegendPanel.Children.Clear();
        // A chip is produced for each enum value, so a new category appears in the legend
        // automatically.
        foreach (StorageCategory c in Enum.GetValues<StorageCategory>())
            LegendPanel.Children.Add(
                BuildLegendChip(StorageCategoryRules.Color(c), StorageCategoryRules.Label(c)));
        LegendPanel.Children.Add(BuildLegendChip(ResolveFreeColor(), "Free", outlined: true));
    }

    private UIElement BuildLegendChip(System.Windows.Media.Color color, string label, bool outlined = false)
    {
        var panel = new System.Windows.Controls.StackPanel
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            Margin = new Thickness(0, 0, 14, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };
        var swatch = new System.Windows.Controls.Border
        {
            Width = 12,
            Height = 12,
            CornerRadius = new CornerRadius(2),
            Background = new System.Windows.Media.SolidColorBrush(color),
            BorderBrush = outlined
                ? (System.Windows.Media.Brush?)TryFindResource("Brush.Border.Default") ?? System.Windows.Media.Brushes.Gray
                : null,
            BorderThickness = outlined ? new Thickness(1) : new Thickness(0),
            VerticalAlignment = VerticalAlignment.Center,
        };
        var text = new System.Windows.Controls.TextBlock
        {
            Text = label,
            Foreground = (System.Windows.Media.Brush?)TryFindResource("Brush.Text.Secondary") ?? System.Windows.Media.Brushes.LightGray,
            FontSize = 12,
            Margin = new Thickness(6, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };
        panel.Children.Add(swatch);
        panel.Children.Add(text);
        return panel;
    }

    private void BuildRows()
    {
        RowsHost.Children.Clear();
        // With no volumes, a single placeholder text replaces the rows.
        if (_volumes.Count == 0)
        {
            var emptyText = new System.Windows.Controls.TextBlock
            {
                Text = "No volumes mounted.",
                Foreground = (System.Windows.Media.Brush?)TryFindResource("Brush.Text.Tertiary") ?? System.Windows.Media.Brushes.Gray,
                Margin = new Thickness(0, 12, 0, 0),
            };
            RowsHost.Children.Add(emptyText);
            return;
        }
        // Rows appear in the same order as the supplied list.
        foreach (var volume in _volumes)
            RowsHost.Children.Add(new VolumeStorageRow(volume));
    }

    private System.Windows.Media.Color ResolveFreeColor()
    {
        // Free space uses the sunken surface — a dark grey that reads
        // as "empty" against the coloured category bands. Falls back to
        // a fixed dark grey when the resource isn't in scope yet.
        if (TryFindResource("Brush.Surface.Sunken") is System.Windows.Media.SolidColorBrush s)
            return s.Color;
        return System.Windows.Media.Color.FromRgb(0x40, 0x40, 0x40);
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
