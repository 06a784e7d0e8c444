/*
 * Scans a directory tree in the background and draws it as a nested treemap the user can click
 * through; a second class starts file drags from list views and turns drops into copy or move
 * operations. On load, StartScanAsync gives DiskScanner callbacks that update the progress text
 * and replace the shared _root snapshot, and each replacement redraws. Once the scan ends,
 * _scanComplete makes late callbacks do nothing. Render finds the node for _displayPath inside
 * _root, and RenderNode lays out children recursively with SquarifiedTreemap. A single click
 * drills in after the system double-click interval and records history in _drillStack, while a
 * double click hands a folder to the activation callback and closes the window.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Foundation.Shell.Ui.DiskMap;

namespace Foundation.Shell.Ui;

/// <summary>
/// Modal hosting the throttled byte progress + live treemap.
/// </summary>
public partial class DiskMapWindow : Window
{
    // Visual layout constants.
    private const double MinPixelSide = 14;        // hide rectangles below this.
    private const int MaxDepth = 8;                 // recursion guard
    /// <summary>
    /// Also the minimum height AddLabel needs before it draws any text, and the base of its 2.2x
    /// rule for a second line.
    /// </summary>
    private const double LabelHeight = 16;          // reserved above a folder's children.
    /// <summary>
    /// Children start this far in from the left and stop this far above the bottom; the width loses
    /// 3, which is this gap on both sides.
    /// </summary>
    private const double InsetPadding = 1.5;        // gap around children inside a folder.

    private readonly string _rootPath;                 // actual scan target (never changes).
    /// <summary>
    /// Only a path is kept, not a node, so Render resolves it afresh against every new snapshot and
    /// the drilled view survives live updates.
    /// </summary>
    private string _displayPath;                       // currently viewed sub-directory.
    /// <summary>
    /// Receives a directory path on double-click; its exceptions are swallowed.
    /// </summary>
    private readonly Action<string>? _onActivate;
    /// <summary>
    /// Cancelled by the Cancel button and again when the window closes.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Replaced wholesale by each progress snapshot and then by the final result.
    /// </summary>
    private DiskNode? _root;
    /// <summary>
    /// Set on every outcome (success, cancel, failure); it blocks late progress callbacks and
    /// switches the Cancel button to closing.
    /// </summary>
    private bool _scanComplete;
    /// <summary>
    /// Display paths to return to; the Back button is visible only while this is non-empty.
    /// </summary>
    private readonly System.Collections.Generic.Stack<string> _drillStack = new();
    /// <summary>
    /// Holds a single click until the double-click interval passes, so a second click can still
    /// turn it into navigation.
    /// </summary>
    private DispatcherTimer? _clickTimer;
    private DiskNode? _pendingClickNode;

    public DiskMapWindow(string rootPath, Action<string>? onActivate)
    {
        InitializeComponent();
        _rootPath = rootPath ?? throw new ArgumentNullException(nameof(rootPath));
        _displayPath = rootPath;
        _onActivate = onActivate;
        // DataContext is this window so bindings can reach CloseCommand and BackCommand.
        CloseCommand = new RelayCommand(() => Close());
        BackCommand = new RelayCommand(StepBack);
        DataContext = this;

        HeadingText.Text = $"Disk Map — {rootPath}";

        // The scan starts only after Loaded, and StartScanAsync catches its own exceptions, so
        // this async handler does not throw.
        Loaded += async (_, _) => await StartScanAsync();
        Closed += (_, _) =>
        {
            // Stops a scan that is still running; any exception from Cancel is ignored.
            try { _cts?.Cancel(); } catch { }
        };
    }

    public System.Windows.Input.ICommand CloseCommand { get; }
    public System.Windows.Input.ICommand BackCommand { get; }

    private async Task StartScanAsync()
    {
        // A fresh source for each scan, so OnCancelClick and Closed cancel this scan only.
        _cts = new CancellationTokenSource();
        SubheadingText.Text = "Scanning…";

        // Progress<T> built on the UI thread posts callbacks through its dispatcher context, so
        // these handlers may touch controls directly.
        var progress = new Progress<ScanProgress>(p =>
        {
            // Posted callbacks can arrive after the scan ends; this keeps them from overwriting
            // the final summary.
            if (_scanComplete) return;
            SubheadingText.Text = FormatProgress(p);
        });

        var progressTree = new Progress<DiskNode>(snap =>
        {
            if (_scanComplete) return;
            _root = snap;
            Render();
        });

        try
        {
            _root = await DiskScanner.ScanAsync(
                _rootPath,
                progress,
                _cts.Token,
                progressTree,
                TimeSpan.FromSeconds(1));
            // Set before the summary is written, so queued progress messages cannot replace it.
            _scanComplete = true;
            // For example: "1.5 GB across 1,234 files in 56 folders."
            SubheadingText.Text = $"{FormatBytes(_root.SizeBytes)} across "
                + $"{CountFiles(_root):N0} files in {CountFolders(_root):N0} folders.";
            CancelButton.Content = "Close";
            Render();
        }
        catch (OperationCanceledException)
        {
            // The last partial snapshot stays drawn; there is no final render here.
            _scanComplete = true;
            SubheadingText.Text = "Scan cancelled.";
            CancelButton.Content = "Close";
        }
        catch (Exception ex)
        {
            // _root keeps whatever snapshot arrived last, so the partial map stays visible under
            // the error text.
            _scanComplete = true;
            SubheadingText.Text = $"Scan failed: {ex.Message}";
            CancelButton.Content = "Close";
        }
    }

    private void OnCancelClick(object sender, RoutedEventArgs e)
    {
        // While scanning, this button only cancels, and the catch in StartScanAsync relabels it
        // "Close". Once the scan has ended (finished, cancelled or failed), the same button
        // closes the window.
        try { _cts?.Cancel(); } catch { }
        // Cancelling an already finished scan is harmless; only a completed scan lets the same
        // click close the window.
        if (_scanComplete)
            Close();
    }

    private void OnCanvasSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // The layout depends on the canvas size, so any resize rebuilds the whole map.
        if (_root is not null)
            Render();
    }

    private void Render()
    {
        // Every render rebuilds all rectangles from scratch.
        MapCanvas.Children.Clear();

        if (_root is null)
            return;

        // The canvas has no size before layout; a later SizeChanged calls Render again.
        if (MapCanvas.ActualWidth <= 0 || MapCanvas.ActualHeight <= 0)
            return;

        // Falls back to the root when the drilled path is not in the current snapshot.
        var view = ResolveByPath(_root, _displayPath) ?? _root;

        // A zero-byte view gives the layout no weights, so nothing is drawn.
        if (view.SizeBytes <= 0)
            return;

        var rect = new Rect(0, 0, MapCanvas.ActualWidth, MapCanvas.ActualHeight);
        RenderNode(view, rect, depth: 0);
    }

    private static DiskNode? ResolveByPath(DiskNode root, string path)
    {
        // Depth-first search comparing paths case-insensitively; files are skipped, so the result
        // is the root or a directory.
        if (root is null || string.IsNullOrEmpty(path))
            return null;
        if (string.Equals(root.Path, path, StringComparison.OrdinalIgnoreCase))
            return root;
        foreach (var child in root.Children)
        {
            if (!child.IsDirectory)
                continue;
            var found = ResolveByPath(child, path);
            if (found is not null)
                return found;
        }
        return null;
    }

    private void DrillInto(DiskNode node)
    {
        if (node is null)
            return;
        if (!node.IsDirectory)
            return;
        // Leaves, empty folders and the folder already shown are ignored, so the stack never gets
        // a duplicate entry.
        if (node.Children.Count == 0)
            return;
        if (string.Equals(node.Path, _displayPath, StringComparison.OrdinalIgnoreCase))
            return;
        // The current path is pushed before it is replaced so that StepBack can return to it.
        _drillStack.Push(_displayPath);
        _displayPath = node.Path;
        UpdateChrome();
        Render();
    }

    private void StepBack()
    {
        // An empty stack means the top view is shown; nothing to pop.
        if (_drillStack.Count == 0)
            return;
        _displayPath = _drillStack.Pop();
        UpdateChrome();
        Render();
    }

    private void OnBackClick(object sender, RoutedEventArgs e) => StepBack();

    private void UpdateChrome()
    {
        HeadingText.Text = $"Disk Map — {_displayPath}";
        BackButton.Visibility = _drillStack.Count > 0
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    /// <summary>
    /// Draws one rectangle for the node, then, if the folder is large enough, lays out its
    /// non-empty children inside it below a header label and recurses with depth + 1.
    /// </summary>
    private void RenderNode(DiskNode node, Rect rect, int depth)
    {
        // A rectangle that is too small is dropped along with its whole subtree.
        if (rect.Width < MinPixelSide || rect.Height < MinPixelSide)
            return;

        var colour = ColorFor(node, depth);
        var border = new Border
        {
            Width = rect.Width,
            Height = rect.Height,
            Background = new SolidColorBrush(colour),
            BorderBrush = new SolidColorBrush(Color.FromArgb(160, 0, 0, 0)),
            BorderThickness = new Thickness(0.5),
            Tag = node,
            Cursor = Cursors.Hand,
            ToolTip = node.Path + "\n" + FormatBytes(node.SizeBytes),
        };
        border.MouseEnter += (_, _) => { StatusText.Text = node.Path + "  —  " + FormatBytes(node.SizeBytes); };
        border.MouseLeave += (_, _) => { StatusText.Text = string.Empty; };
        // Every rectangle shares one handler, which reads the node back from Tag.
        border.MouseLeftButtonDown += OnRectMouseDown;
        Canvas.SetLeft(border, rect.X);
        Canvas.SetTop(border, rect.Y);
        MapCanvas.Children.Add(border);

        // Nesting needs a non-empty folder below MaxDepth that is more than 35 px wide and 44 px
        // high; anything else gets a leaf label with the name and maybe the size.
        var canDrill = node.IsDirectory
            && depth < MaxDepth
            && node.Children.Count > 0
            && rect.Width > 35
            && rect.Height > 44;

        if (!canDrill)
        {
            AddLabel(border, node, rect, headerOnly: false);
            return;
        }

        AddLabel(border, node, rect, headerOnly: true);

        // Example: a 200 x 100 folder at (0, 0) gives a child area at (1.5, 16) of size 197 x
        // 82.5.
        var childInner = new Rect(
            rect.X + InsetPadding,
            rect.Y + LabelHeight,
            Math.Max(0, rect.Width - 3),
            Math.Max(0, rect.Height - LabelHeight - InsetPadding));
        // The folder and its header stay drawn even when no room is left for its children.
        if (childInner.Width < MinPixelSide || childInner.Height < MinPixelSide)
            return;

        // Zero-byte children would get no area, so they are left out; each node rides along as the
        // tag so layout slots map back to it.
        var items = new System.Collections.Generic.List<(double size, object? tag)>(node.Children.Count);
        foreach (var child in node.Children)
        {
            if (child.SizeBytes > 0)
                items.Add((child.SizeBytes, child));
        }
        if (items.Count == 0)
            return;

        var layout = SquarifiedTreemap.Layout(items, childInner);
        foreach (var slot in layout)
        {
            // Slots with an empty rect get no rectangle.
            if (slot.Rect.IsEmpty)
                continue;
            if (slot.Tag is not DiskNode sub)
                continue;
            RenderNode(sub, slot.Rect, depth + 1);
        }
    }

    private void AddLabel(Border container, DiskNode node, Rect rect, bool headerOnly)
    {
        // Below 60 px wide or 16 px high the border gets no text at all.
        if (rect.Width < 60 || rect.Height < LabelHeight)
            return;

        var label = new TextBlock
        {
            Foreground = new SolidColorBrush(Color.FromArgb(220, 12, 12, 16)),
            FontSize = 11,
            FontWeight = FontWeights.SemiBold,
            TextTrimming = TextTrimming.CharacterEllipsis,
            Margin = new Thickness(4, 1, 4, 0),
            IsHitTestVisible = false,
            VerticalAlignment = headerOnly ? VerticalAlignment.Top : VerticalAlignment.Top,
            MaxWidth = Math.Max(0, rect.Width - 8),
        };

        label.Inlines.Add(new System.Windows.Documents.Run(node.Name));
        // A leaf adds its size on a second line if it is at least 35.2 px high (2.2 x 16) and 90
        // px wide; a folder header adds it on the same line if it is at least 140 px wide.
        if (!headerOnly && rect.Height >= LabelHeight * 2.2 && rect.Width >= 90)
        {
            label.Inlines.Add(new System.Windows.Documents.LineBreak());
            label.Inlines.Add(new System.Windows.Documents.Run(FormatBytes(node.SizeBytes))
            {
                FontWeight = FontWeights.Normal,
                Foreground = new SolidColorBrush(Color.FromArgb(180, 12, 12, 16)),
            });
        }
        else if (headerOnly && rect.Width >= 140)
        {
            label.Inlines.Add(new System.Windows.Documents.Run("  " + FormatBytes(node.SizeBytes))
            {
                FontWeight = FontWeights.Normal,
                Foreground = new SolidColorBrush(Color.FromArgb(170, 12, 12, 16)),
            });
        }
        // The label is not hit-testable, so clicks and hovers go to the Border and its Tag.
        container.Child = label;
    }

    /// <summary>
    /// Win32 call returning the system double-click interval in milliseconds.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern uint GetDoubleClickTime();

    private void OnRectMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is not Border b || b.Tag is not DiskNode node)
            return;

        // WPF reports the second click of a double click as ClickCount 2; the pending single-click
        // drill is cancelled before navigating.
        if (e.ClickCount >= 2)
        {
            CancelPendingClick();
            ActivateForNavigation(node);
            return;
        }

        // A new single click replaces any earlier pending one.
        CancelPendingClick();
        _pendingClickNode = node;
        var native = GetDoubleClickTime();
        // Falls back to 500 ms when the call returns zero.
        var ms = native > 0 ? native : (uint)500;
        _clickTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ms) };
        // Fires once: it stops itself, then drills. Example: with a 500 ms interval, a second
        // click at 300 ms cancels the drill and navigates instead.
        _clickTimer.Tick += (_, _) =>
        {
            CancelPendingClick();
            if (_pendingClickNode is null)
                return;
            var n = _pendingClickNode;
            _pendingClickNode = null;
            DrillInto(n);
        };
        _clickTimer.Start();
    }

    private void CancelPendingClick()
    {
        // Only the timer is dropped; _pendingClickNode stays set, but nothing acts on it until the
        // next single click overwrites it.
        try { _clickTimer?.Stop(); } catch { }
        _clickTimer = null;
    }

    private void ActivateForNavigation(DiskNode node)
    {
        // A file navigates to its folder, e.g. C:\data\a.txt gives C:\data; a path with no parent
        // gives null and is ignored.
        var target = node.IsDirectory ? node.Path : System.IO.Path.GetDirectoryName(node.Path);
        if (string.IsNullOrEmpty(target))
            return;
        // Exceptions from the callback are swallowed, and the window closes either way.
        try { _onActivate?.Invoke(target); } catch { }
        Close();
    }

    private static Color ColorFor(DiskNode node, int depth)
    {
        // The hue depends only on the path, so a node keeps its colour across redraws and
        // snapshots.
        uint hash = HashPath(node.Path);
        var hue = (double)(hash % 360);
        // Saturation starts at 0.42 and drops 0.04 per level down to a floor of 0.18 (reached at
        // depth 6); value rises from 0.78 by 0.02 per level, so deeper levels look paler and
        // lighter.
        var saturation = Math.Max(0.18, 0.42 - depth * 0.04);
        var value = Math.Min(1.0, 0.78 + depth * 0.02);
        return HsvToRgb(hue, saturation, value);
    }

    private static uint HashPath(string? s)
    {
        // FNV-1a style 32-bit hash: XOR each char, then multiply.
        uint h = 2166136261u;
        if (string.IsNullOrEmpty(s))
            return h;
        foreach (var c in s)
        {
            h ^= c;
            // In the default unchecked context the product wraps modulo 2^32.
            h *= 16777619u;
        }
        return h;
    }

    private static Color HsvToRgb(double h, double s, double v)
    {
        double c = v * s;
        // Splits the hue into six 60-degree sectors; x is the second-largest channel before the
        // offset m is added.
        double hPrime = (h % 360) / 60.0;
        double x = c * (1 - Math.Abs(hPrime % 2 - 1));
        double r1 = 0, g1 = 0, b1 = 0;
        // Example: h=200, s=0.42, v=0.78 gives c=0.3276, sector 3, x=0.2184, m=0.4524, so RGB =
        // (115, 171, 199).
        switch ((int)Math.Floor(hPrime))
        {
            case 0: r1 = c; g1 = x; break;
            case 1: r1 = x; g1 = c; break;
            case 2: g1 = c; b1 = x; break;
            case 3: g1 = x; b1 = c; break;
            case 4: r1 = x; b1 = c; break;
            // Sector 5 (300–359 degrees).
            default: r1 = c; b1 = x; break;
        }
        double m = v - c;
        byte R = (byte)Math.Round((r1 + m) * 255);
        byte G = (byte)Math.Round((g1 + m) * 255);
        byte B = (byte)Math.Round((b1 + m) * 255);
        return Color.FromRgb(R, G, B);
    }

    private static int CountFiles(DiskNode n)
    {
        // A file counts as one; a folder sums its children, so an empty folder counts zero.
        if (!n.IsDirectory)
            return 1;
        int count = 0;
        foreach (var c in n.Children)
            count += CountFiles(c);
        return count;
    }

    private static int CountFolders(DiskNode n)
    {
        if (!n.IsDirectory)
            return 0;
        // The folder counts itself, so the total includes the scanned root.
        var count = 1;
        foreach (var c in n.Children)
            count += CountFolders(c);
        return count;
    }

    private static string FormatProgress(ScanProgress p) =>
        $"Scanning… {FormatBytes(p.BytesScanned)} · {p.FilesScanned:N0} files · {p.FoldersScanned:N0} folders";

    private static string FormatBytes(long bytes)
    {
        string[] units = ["B", "KB", "MB", "GB", "TB", "PB"];
        double v = bytes;
        var i = 0;
        // Divides by 1024 until the value is below 1024 or the unit reaches PB; e.g. 1,572,864
        // gives 1536 KB, then "1.5 MB".
        while (v >= 1024 && i < units.Length - 1)
        {
            v /= 1024;
            i++;
        }
        return $"{v:0.#} {units[i]}";
    }

    private sealed class RelayCommand : System.Windows.Input.ICommand
    {
        private readonly Action _action;
        public RelayCommand(Action action) { _action = action; }
        /// <summary>
        /// Always executable; the empty add/remove means no handler is ever stored.
        /// </summary>
        public bool CanExecute(object? parameter) => true;
        public void Execute(object? parameter) => _action();
        public event EventHandler? CanExecuteChanged { add { } remove { } }
    }
}

/// <summary>
/// Shared drag-and-drop plumbing for the two file-explorer panes. The UI
/// deliberately keeps the drop semantics Windows-familiar: Ctrl forces a
/// copy, Shift forces a move, and an unmodified drop moves on the same
/// volume and copies otherwise.
/// </summary>
public static class DragDropHelper
{
    /// <summary>
    /// Threshold-detected drag start. Call from
    /// <c>ListViewItem.MouseMove</c>; pass the previously recorded mouse-down
    /// position, which is cleared once a drag starts or the button is released.
    /// </summary>
    public static void MaybeStartDrag(
        System.Windows.Controls.ListView list,
        ref System.Nullable<System.Windows.Point> dragStart,
        System.Windows.Input.MouseEventArgs e)
    {
        // When the button is up, the recorded press is forgotten, so later moves cannot start a
        // drag.
        if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
        {
            dragStart = null;
            return;
        }
        // No recorded press, so there is no drag to start.
        if (dragStart is null)
            return;

        var pos = e.GetPosition(list);
        var dx = System.Math.Abs(pos.X - dragStart.Value.X);
        var dy = System.Math.Abs(pos.Y - dragStart.Value.Y);
        // A drag starts only once the pointer moves the system minimum distance on at least one
        // axis.
        if (dx < System.Windows.SystemParameters.MinimumHorizontalDragDistance
            && dy < System.Windows.SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }

        // The ".." parent row and rows without a path are never dragged.
        var paths = list.SelectedItems
            .OfType<DirEntryRow>()
            .Where(r => r.Name != ".." && !string.IsNullOrEmpty(r.Path))
            .Select(r => r.Path!)
            .ToArray();

        // Cleared before DoDragDrop, which blocks until the drop ends, so a single press starts at
        // most one drag.
        dragStart = null;
        if (paths.Length == 0)
            return;

        var obj = new System.Windows.DataObject();
        // File drop data is a string array of full paths, the form HandleDropAsync reads back.
        obj.SetData(System.Windows.DataFormats.FileDrop, paths);

        try
        {
            // Both effects are offered; the drop target picks one.
            System.Windows.DragDrop.DoDragDrop(
                list,
                obj,
                System.Windows.DragDropEffects.Copy
                    | System.Windows.DragDropEffects.Move);
        }
        catch
        {
            // User may cancel or the OLE handle may be unavailable. Both are
            // benign; the visible UI is the same as dropping nothing.
        }
    }

    public static void SetDropEffect(System.Windows.DragEventArgs e)
    {
        // Data that is not a file drop is refused.
        if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
        {
            e.Effects = System.Windows.DragDropEffects.None;
            e.Handled = true;
            return;
        }

        var ctrlDown = (e.KeyStates & System.Windows.DragDropKeyStates.ControlKey) != 0;
        var shiftDown = (e.KeyStates & System.Windows.DragDropKeyStates.ShiftKey) != 0;

        // Ctrl forces Copy; Shift forces Move so the user can force-move across volumes.
        if (ctrlDown)
        {
            e.Effects = System.Windows.DragDropEffects.Copy;
        }
        else if (shiftDown)
        {
            e.Effects = System.Windows.DragDropEffects.Move;
        }
        else
        {
            // With no modifier, both effects stay allowed; HandleDropAsync decides by drive at
            // drop time.
            e.Effects = System.Windows.DragDropEffects.Copy
                | System.Windows.DragDropEffects.Move;
        }
        // Marks the event handled so no other handler overrides the effect.
        e.Handled = true;
    }

    /// <summary>
    /// Resolves the drop into either a move or a copy by reading
    /// <see cref="System.Windows.DragEventArgs.KeyStates"/> directly.
    ///
    /// Final branch:
    /// - Ctrl → Copy
    /// - Shift → Move (force cross-volume moves)
    /// - Otherwise → Move on the same volume, Copy across volumes
    /// </summary>
    public static async System.Threading.Tasks.Task HandleDropAsync(
        DirectoryPaneViewModel vm, string destinationDir,
        System.Windows.DragEventArgs e)
    {
        if (vm is null || string.IsNullOrEmpty(destinationDir))
            return;
        if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            return;

        var raw = e.Data.GetData(System.Windows.DataFormats.FileDrop);
        // Only a non-empty string array is accepted.
        if (raw is not string[] items || items.Length == 0)
            return;

        // Drop the items the user is dragging from the same directory we
        // are dropping them into — there is no real work to do for those.
        var sources = items
            .Where(s => !string.IsNullOrEmpty(s)
                && !string.Equals(
                    System.IO.Path.GetDirectoryName(s),
                    destinationDir,
                    System.StringComparison.OrdinalIgnoreCase))
            .ToArray();
        // Nothing remains when every item already sits in the destination folder.
        if (sources.Length == 0)
            return;

        var ctrlDown = (e.KeyStates & System.Windows.DragDropKeyStates.ControlKey) != 0;
        var shiftDown = (e.KeyStates & System.Windows.DragDropKeyStates.ShiftKey) != 0;
        // Ctrl -> Copy
        // Shift -> Move
        // default -> Move on same volume, Copy across volumes
        bool shouldMove;
        // Ctrl wins when Ctrl and Shift are both held.
        if (ctrlDown)
            shouldMove = false;
        else if (shiftDown)
            shouldMove = true;
        else
            shouldMove = AllSameDrive(sources, destinationDir);

        // The same conflict policy is passed to either operation.
        var policy = Foundation.Shell.Contracts.V1.Operations
            .ConflictPolicy.AutoRename;
        if (shouldMove)
            await vm.MoveAsync(sources, destinationDir, policy);
        else
            await vm.CopyAsync(sources, destinationDir, policy);
    }

    public static bool AllSameDrive(string[] sources, string dest)
    {
        string? destRoot;
        // Any exception while reading a root counts as a different drive, which leads to a copy.
        try { destRoot = System.IO.Path.GetPathRoot(dest); }
        catch { return false; }
        // A destination with no root, such as a relative path, never allows the default move.
        if (string.IsNullOrEmpty(destRoot))
            return false;

        foreach (var s in sources)
        {
            string? root;
            try { root = System.IO.Path.GetPathRoot(s); }
            catch { return false; }
            // Roots compare case-insensitively, so "C:\" matches "c:\".
            if (!string.Equals(root, destRoot, System.StringComparison.OrdinalIgnoreCase))
                return false;
        }
        // Also true for an empty array, though HandleDropAsync never passes one.
        return true;
    }
}
