using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Foundation.Shell.Ui.Storage;

namespace Foundation.Shell.Ui;

/// <summary>
/// One volume's row in the storage list. Composes a per-volume analysis state: a stacked used/free
/// bar plus, when the user opts in, a per-category breakdown driven by <see cref="StorageAnalyzer"/>.
/// The row manages its own progress and cancellation.
/// </summary>
internal sealed class VolumeStorageRow : Border
{
    /// <summary>
    /// Snapshot of the volume taken at construction; sizes, path and kind are read from it on every
    /// render and never refreshed here.
    /// </summary>
    private readonly VolumeRow _volume;
    private readonly Grid _barHost;
    private readonly TextBlock _statusText;
    private readonly Button _analyzeButton;
    private readonly TextBlock _detailLabel;
    /// <summary>
    /// Non-null exactly while a scan is in flight; the Analyze button reads it as "cancel instead
    /// of start", and the partial-progress callback reads null as "stop repainting".
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Set only after a completed run, so a cancelled or failed scan keeps the button label
    /// unchanged.
    /// </summary>
    private StorageAnalysis? _lastAnalysis;

    public VolumeStorageRow(VolumeRow volume)
    {
        _volume = volume;
        Margin = new Thickness(0, 0, 0, 12);
        Padding = new Thickness(14, 12, 14, 12);
        CornerRadius = new CornerRadius(4);
        BorderThickness = new Thickness(1);
        Background = (Brush)(Application.Current.TryFindResource("Brush.Surface.Subsection")
                             ?? Brushes.DimGray);
        BorderBrush = (Brush)(Application.Current.TryFindResource("Brush.Border.Default")
                              ?? Brushes.DarkGray);

        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        // Header line: volume name on the left, "X free of Y" in the middle, Analyze on the right.
        var name = new TextBlock
        {
            Text = volume.DisplayName ?? volume.Path,
            Foreground = (Brush)(Application.Current.TryFindResource("Brush.Text.Primary")
                                 ?? Brushes.White),
            FontSize = 14,
            FontWeight = FontWeights.SemiBold,
            VerticalAlignment = VerticalAlignment.Center,
        };
        _statusText = new TextBlock
        {
            Foreground = (Brush)(Application.Current.TryFindResource("Brush.Text.Secondary")
                                 ?? Brushes.LightGray),
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(8, 0, 12, 0),
        };
        _analyzeButton = new Button
        {
            Content = "Analyze",
            Padding = new Thickness(12, 4, 12, 4),
            Background = (Brush)(Application.Current.TryFindResource("Brush.Accent.Subtle")
                                 ?? Brushes.SteelBlue),
            Foreground = (Brush)(Application.Current.TryFindResource("Brush.Text.Emphasis")
                                 ?? Brushes.White),
            BorderBrush = (Brush)(Application.Current.TryFindResource("Brush.Accent.Default")
                                  ?? Brushes.SteelBlue),
            BorderThickness = new Thickness(1),
        };
        _analyzeButton.Click += OnAnalyzeClick;

        Grid.SetColumn(name, 0);
        Grid.SetColumn(_statusText, 1);
        Grid.SetColumn(_analyzeButton, 2);
        grid.Children.Add(name);
        grid.Children.Add(_statusText);
        grid.Children.Add(_analyzeButton);

        // Stacked bar: starts as a flat used/free two-segment bar; flips to category segments
        // when an analysis run completes. We render into a host Grid so the per-segment widths
        // can use Star weights that sum to the volume's total bytes.
        _barHost = new Grid { Height = 18, Margin = new Thickness(0, 10, 0, 8) };

        _detailLabel = new TextBlock
        {
            Foreground = (Brush)(Application.Current.TryFindResource("Brush.Text.Tertiary")
                                 ?? Brushes.Gray),
            FontSize = 11,
            TextWrapping = TextWrapping.Wrap,
        };

        var stack = new StackPanel();
        stack.Children.Add(grid);
        stack.Children.Add(_barHost);
        stack.Children.Add(_detailLabel);
        Child = stack;

        // Order matters only in that UpdateAnalyzeButton runs last and can overwrite the "Analyze"
        // label set on the button above.
        UpdateStatusText();
        RenderUsedFreeBar();
        UpdateDetailFromVolume();
        UpdateAnalyzeButton();
    }

    private void RenderUsedFreeBar()
    {
        // Missing sizes come back as 0, which sends the bar to the flat sunken fallback instead of
        // dividing space by zero weights.
        var (total, free) = ParseSizes();
        _barHost.ColumnDefinitions.Clear();
        _barHost.Children.Clear();
        if (total <= 0)
        {
            _barHost.Background = (Brush)(Application.Current.TryFindResource("Brush.Surface.Sunken")
                                          ?? Brushes.DimGray);
            return;
        }
        // Negative free is clamped to 0 and used never goes below 0; e.g. total 500 GB, free 120
        // GB gives a used weight of 380 and a free weight of 120.
        long used = Math.Max(0, total - Math.Max(0, free));
        AddSegment(used, accentBrush: true);
        AddSegment(free, accentBrush: false);
        // Clearing the background lets the segments show through; the sunken fill is only for the
        // unknown-size case.
        _barHost.Background = null;
    }

    private void RenderCategoryBar(StorageAnalysis analysis, bool inProgress)
    {
        var (total, free) = ParseSizes();
        _barHost.ColumnDefinitions.Clear();
        _barHost.Children.Clear();
        // Leaves the bar empty here, without the sunken fallback that RenderUsedFreeBar applies.
        if (total <= 0)
            return;

        // Ordering: classified buckets first (in enum order), then the (partial) Other bucket,
        // then a synthetic gray placeholder for still-uncategorized bytes (only while
        // the walk is in flight), then the trailing free-space segment. The placeholder shrinks as
        // the walk progresses and becomes Other once the walk finishes.
        long usedAccounted = 0;
        for (int i = 0; i < analysis.BytesByCategory.Length; i++)
            usedAccounted += analysis.BytesByCategory[i];
        long declaredUsed = Math.Max(0, total - Math.Max(0, free));
        // Bytes the walk has not classified yet; e.g. 380 GB used with 250 GB bucketed leaves 130
        // GB pending. It never goes negative if the walk counts more than the volume reports.
        long pending = Math.Max(0, declaredUsed - usedAccounted);
        // Once analysis has finished classification, treat pending bytes as Other so the bar
        // doesn't oscillate between "partial Other + pending" and "full Other" on every refresh.
        long otherExtra = inProgress ? 0 : pending;

        foreach (StorageCategory cat in Enum.GetValues<StorageCategory>())
        {
            long bytes = analysis.BytesByCategory[(int)cat];
            // Free is still drawn from the volume's own figure, so star weights come out as
            // category bytes + pending + free, which roughly equals total.
            if (cat == StorageCategory.Other) bytes += otherExtra;
            // Empty buckets get no column, because a zero star width would still leave a child in
            // the grid.
            if (bytes <= 0) continue;
            AddCategorySegment(bytes, cat);
        }
        if (inProgress && pending > 0)
            AddScanningPlaceholder(pending);
        AddSegment(free, accentBrush: false);
        _barHost.Background = null;
    }

    private void AddScanningPlaceholder(long bytes)
    {
        if (bytes <= 0) return;
        var col = new ColumnDefinition { Width = new GridLength(bytes, GridUnitType.Star) };
        _barHost.ColumnDefinitions.Add(col);
        var border = new Border
        {
            // Translucent gray reads as "still loading" without competing with the colour-coded buckets.
            Background = new SolidColorBrush(Color.FromArgb(96, 0x8E, 0x8E, 0x96)),
            ToolTip = "Scanning… (uncategorized for now)",
        };
        // Places the border in the column just added; all Add* helpers rely on appending columns
        // and children in lockstep.
        Grid.SetColumn(border, _barHost.ColumnDefinitions.Count - 1);
        _barHost.Children.Add(border);
    }

    private void AddSegment(long bytes, bool accentBrush)
    {
        // Skips zero-byte free or used space so a full or empty drive draws a single segment
        // instead of a zero-width one.
        if (bytes <= 0) return;
        var col = new ColumnDefinition { Width = new GridLength(bytes, GridUnitType.Star) };
        _barHost.ColumnDefinitions.Add(col);
        var border = new Border
        {
            Background = (Brush)(accentBrush
                ? Application.Current.TryFindResource("Brush.Accent.Default")
                : Application.Current.TryFindResource("Brush.Surface.Sunken"))
                ?? (accentBrush ? (Brush)Brushes.SteelBlue : Brushes.DimGray),
            BorderBrush = accentBrush ? null : (Brush)Application.Current.TryFindResource("Brush.Border.Default"),
            BorderThickness = accentBrush ? new Thickness(0) : new Thickness(1),
            ToolTip = (accentBrush ? "Used: " : "Free: ") + FormatBytes(bytes),
        };
        Grid.SetColumn(border, _barHost.ColumnDefinitions.Count - 1);
        _barHost.Children.Add(border);
    }

    private void AddCategorySegment(long bytes, StorageCategory cat)
    {
        // Has no zero guard of its own; the caller filters out bytes <= 0 first.
        var col = new ColumnDefinition { Width = new GridLength(bytes, GridUnitType.Star) };
        _barHost.ColumnDefinitions.Add(col);
        var border = new Border
        {
            Background = new SolidColorBrush(StorageCategoryRules.Color(cat)),
            ToolTip = StorageCategoryRules.Label(cat) + ": " + FormatBytes(bytes),
        };
        Grid.SetColumn(border, _barHost.ColumnDefinitions.Count - 1);
        _barHost.Children.Add(border);
    }

    private async void OnAnalyzeClick(object? sender, RoutedEventArgs e)
    {
        // A second click while scanning acts as Cancel; the finally block below clears _cts once
        // the awaited call ends.
        if (_cts is not null)
        {
            // Cancel an in-flight scan rather than firing another one.
            try { _cts.Cancel(); } catch { }
            return;
        }
        // Checked again at click time because the drive can disappear after the row was built.
        if (string.IsNullOrEmpty(_volume.Path) || !Directory.Exists(_volume.Path))
        {
            _detailLabel.Text = "This volume isn't a local filesystem path — analysis would have nothing to walk. Categorisation works for local drives only.";
            return;
        }

        _cts = new CancellationTokenSource();
        _analyzeButton.Content = "Cancel";
        _detailLabel.Text = "Walking files…";

        // Progress<T> was created on the UI thread, so these callbacks post back to it and can
        // touch controls directly.
        var progress = new Progress<StorageAnalysisProgress>(p =>
        {
            _detailLabel.Text = $"Walking files… {FormatBytes(p.BytesScanned)} · {p.FilesScanned:N0} files";
        });

        // Live partial updates: every 1s the analyzer hands us a snapshot of the categories
        // accumulated so far. Render the category bar with `inProgress: true` so the gap
        // between accounted bytes and declared used bytes shrinks visually as the walk
        // progresses.
        var partialProgress = new Progress<StorageAnalysis>(snap =>
        {
            // A snapshot posted just before completion can arrive after finally has set _cts to
            // null; dropping it keeps a stale partial bar from overwriting the final one.
            if (_cts is null) return; // finished or cancelled — don't repaint
            RenderCategoryBar(snap, inProgress: true);
        });

        try
        {
            var analysis = await StorageAnalyzer.AnalyzeAsync(_volume.Path, progress, _cts.Token,
                                                              partialProgress,
                                                              snapshotInterval: TimeSpan.FromSeconds(1));
            _lastAnalysis = analysis;
            // inProgress false folds the remaining pending bytes into Other, so the finished bar
            // has no placeholder.
            RenderCategoryBar(analysis, inProgress: false);
            _detailLabel.Text = BuildBreakdownLabel(analysis);
        }
        catch (OperationCanceledException)
        {
            _detailLabel.Text = "Analysis cancelled.";
        }
        catch (Exception ex)
        {
            _detailLabel.Text = "Analysis failed: " + ex.Message;
        }
        finally
        {
            // Clearing _cts returns the button to start mode; UpdateAnalyzeButton then resets its
            // label from "Cancel".
            _cts?.Dispose();
            _cts = null;
            UpdateAnalyzeButton();
        }
    }

    private void UpdateAnalyzeButton()
    {
        // Local filesystem volumes can be walked. S3 / WebDav mounts can't (we'd have to page
        // the entire bucket to categorise — not a button click's worth). Synthetic rows
        // with an empty Path get the same treatment.
        if (_volume == null || string.IsNullOrEmpty(_volume.Path) || !Directory.Exists(_volume.Path))
        {
            _analyzeButton.IsEnabled = false;
            _analyzeButton.Content = _lastAnalysis is null ? "Analyze" : "Re-analyze";
            _analyzeButton.ToolTip = "Storage analysis requires a local filesystem path. S3 / WebDAV mounts are listed for reference but can't be walked here.";
            return;
        }
        _analyzeButton.IsEnabled = true;
        _analyzeButton.Content = _lastAnalysis is null ? "Analyze" : "Re-analyze";
        _analyzeButton.ToolTip = "Walk every file under " + _volume.Path + " and bucket sizes by content category. Cancellable.";
    }

    private void UpdateStatusText()
    {
        string size = string.IsNullOrEmpty(_volume.Size) ? "—" : _volume.Size;
        string free = string.IsNullOrEmpty(_volume.Free) ? "—" : _volume.Free;
        _statusText.Text = $"{free} free of {size}";
    }

    private void UpdateDetailFromVolume()
    {
        // Filesystem path + kind, kept terse.
        string path = string.IsNullOrEmpty(_volume.Path) ? "" : _volume.Path;
        if (!string.IsNullOrEmpty(_volume.Kind))
            path = string.IsNullOrEmpty(path) ? _volume.Kind : path + "  ·  " + _volume.Kind;
        _detailLabel.Text = path;
    }

    private static string BuildBreakdownLabel(StorageAnalysis analysis)
    {
        // Sort categories by bytes descending and emit the file count followed by
        // `Movies 4.2 GB  ·  Music 1.1 GB  ·  …` for the top three.
        var ranked = new List<(StorageCategory Cat, long Bytes)>();
        foreach (StorageCategory cat in Enum.GetValues<StorageCategory>())
        {
            // Indexes by enum value, which assumes BytesByCategory has a slot for every
            // StorageCategory value.
            long b = analysis.BytesByCategory[(int)cat];
            if (b > 0) ranked.Add((cat, b));
        }
        // Descending by bytes; ties keep no guaranteed order because List.Sort is unstable.
        ranked.Sort((x, y) => y.Bytes.CompareTo(x.Bytes));
        if (ranked.Count == 0)
            return $"{analysis.FileCount:N0} files · no categorized content.";
        var sb = new System.Text.StringBuilder();
        sb.Append($"{analysis.FileCount:N0} files · ");
        int n = Math.Min(3, ranked.Count);
        for (int i = 0; i < n; i++)
        {
            if (i > 0) sb.Append("  ·  ");
            sb.Append($"{StorageCategoryRules.Label(ranked[i].Cat)} {FormatBytes(ranked[i].Bytes)}");
        }
        return sb.ToString();
    }

    private (long total, long free) ParseSizes()
    {
        long total = _volume.TotalBytes ?? 0;
        long free = _volume.FreeBytes ?? 0;
        return (total, free);
    }

    private static string FormatBytes(long bytes)
    {
        string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
        double v = bytes;
        int u = 0;
        // Steps by 1024 up to PB; e.g. 1,610,612,736 bytes becomes "1.5 GB". Negative input stays
        // in bytes.
        while (v >= 1024 && u < units.Length - 1) { v /= 1024; u++; }
        return $"{v:0.#} {units[u]}";
    }
}
