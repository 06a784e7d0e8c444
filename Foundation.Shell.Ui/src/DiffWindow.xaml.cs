using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;

namespace Foundation.Shell.Ui;

/// <summary>Focused viewer for the working-tree vs HEAD diff of a single
/// repo entry. Renders the parsed <see cref="DiffLine"/> list with
/// per-kind colouring. Esc closes; the window is otherwise
/// read-only.</summary>
public partial class DiffWindow : Window
{
    private readonly DiffWindowViewModel _vm;

    /// <summary>Loads the diff off-thread and populates the list. The
    /// file name and status are passed pre-resolved so the window
    /// header lines up with what the user clicked even if the underlying
    /// repo state shifts during the load.</summary>
    public DiffWindow(string repoRoot, string absolutePath, string statusCode)
    {
        InitializeComponent();
        _vm = new DiffWindowViewModel
        {
            HeaderName = Path.GetFileName(absolutePath ?? string.Empty),
            HeaderSubtitle = absolutePath ?? string.Empty,
            SummaryText = BuildSummary(statusCode, 0, 0),
            EmptyStateText = "Computing diff…",
        };
        DataContext = _vm;
        Title = string.IsNullOrEmpty(_vm.HeaderName) ? "Diff" : $"Diff — {_vm.HeaderName}";
        // Fire-and-forget: the constructor can't await, and LoadAsync catches failures from the
        // diff call itself.
        _ = LoadAsync(repoRoot, absolutePath, statusCode);
    }

    private async Task LoadAsync(string repoRoot, string absolutePath, string statusCode)
    {
        IReadOnlyList<DiffLine> lines;
        try
        {
            // The git call runs on the thread pool; after the await, execution resumes on the UI
            // thread, so the collection and view-model can be updated directly.
            lines = await System.Threading.Tasks.Task.Run(() => GitDiffService.GetWorkingTreeDiff(repoRoot, absolutePath));
        }
        catch
        {
            // Any failure is shown the same way as an empty diff; the empty-state text below names
            // both cases.
            lines = Array.Empty<DiffLine>();
        }

        // Context lines are not counted, so a diff of 3 added, 1 removed and 10 context lines
        // shows "+3 / −1".
        var adds = 0;
        var removes = 0;
        foreach (var l in lines)
        {
            if (l.Kind == DiffLineKind.Add) adds++;
            else if (l.Kind == DiffLineKind.Remove) removes++;
        }

        _vm.Lines.Clear();
        foreach (var l in lines)
        {
            _vm.Lines.Add(new DiffLineRow(l));
        }
        _vm.SummaryText = BuildSummary(statusCode, adds, removes);
        // The placeholder "Computing diff…" is replaced only when there is nothing to show;
        // otherwise the list hides it.
        if (lines.Count == 0)
        {
            _vm.EmptyStateText = "Nothing to show. The file may be clean, binary without a textual diff, or the diff couldn't be computed.";
        }
        // IsEmpty is derived from Lines and raises no change of its own, so it has to be announced
        // after the collection is filled.
        _vm.RefreshEmpty();
    }

    private static string BuildSummary(string statusCode, int adds, int removes)
    {
        var label = string.IsNullOrEmpty(statusCode)
            ? "Working tree vs HEAD"
            : $"Working tree vs HEAD · {DescribeCode(statusCode)}";
        // With no counted additions or removals the counts are left out, so "+0 / −0" is never
        // shown, even before loading finishes.
        if (adds == 0 && removes == 0)
        {
            return label;
        }
        return $"{label} · +{adds} / −{removes}";
    }

    /// <summary>
    /// Unknown codes are shown as they are instead of being mapped to a label.
    /// </summary>
    private static string DescribeCode(string code) => code switch
    {
        "M" => "Modified",
        "A" => "Added (staged)",
        "D" => "Deleted",
        "R" => "Renamed",
        "?" => "Untracked",
        "U" => "Conflicted",
        _ => code,
    };

    private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            e.Handled = true;
            Close();
        }
    }
}

/// <summary>Lightweight view-model for the diff window. Carries the
/// already-loaded lines so the window doesn't need an async binding;
/// the row colouring is decided once at populate-time.</summary>
public sealed class DiffWindowViewModel : INotifyPropertyChanged
{
    public ObservableCollection<DiffLineRow> Lines { get; } = new();

    private string _headerName = string.Empty;
    /// <summary>File basename shown as the window title row.</summary>
    public string HeaderName
    {
        get => _headerName;
        set { if (_headerName != value) { _headerName = value; OnPropertyChanged(); } }
    }

    private string _headerSubtitle = string.Empty;
    /// <summary>Absolute path shown beneath the title row.</summary>
    public string HeaderSubtitle
    {
        get => _headerSubtitle;
        set { if (_headerSubtitle != value) { _headerSubtitle = value; OnPropertyChanged(); } }
    }

    /// <summary>The same title the constructor sets directly on the
    /// window.</summary>
    public string WindowTitle
    {
        get => string.IsNullOrEmpty(_headerName) ? "Diff" : $"Diff — {_headerName}";
    }

    private string _summaryText = string.Empty;
    public string SummaryText
    {
        get => _summaryText;
        set { if (_summaryText != value) { _summaryText = value; OnPropertyChanged(); } }
    }

    private string _emptyStateText = string.Empty;
    public string EmptyStateText
    {
        get => _emptyStateText;
        set { if (_emptyStateText != value) { _emptyStateText = value; OnPropertyChanged(); } }
    }

    /// <summary>True when no diff lines exist; the window swaps the
    /// list for the empty-state message reactively.</summary>
    public bool IsEmpty => Lines.Count == 0;
    /// <summary>
    /// Must be called after any change to Lines; nothing else notifies bindings to IsEmpty.
    /// </summary>
    public void RefreshEmpty() => OnPropertyChanged(nameof(IsEmpty));

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? name = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}

/// <summary>One rendered line of the diff. The window binds
/// <see cref="Kind"/> + <see cref="DisplayText"/> to a per-kind
/// background.</summary>
public sealed class DiffLineRow
{
    public DiffLineRow(DiffLine line) => _line = line;
    private readonly DiffLine _line;

    /// <summary>Kind of the line; the window's DataTriggers map it to the
    /// row colours.</summary>
    public DiffLineKind Kind => _line.Kind;

    /// <summary>The raw patch text of the line. Bound directly to the
    /// TextBlock's Text.</summary>
    public string DisplayText => _line.Text;

    /// <summary>"420" for rows that exist on the pre-side of the file;
    /// empty for add rows.</summary>
    public string OldLineDisplay => _line.OldLineNumber > 0 ? _line.OldLineNumber.ToString() : string.Empty;

    /// <summary>"421" for rows that exist on the post-side of the file;
    /// empty for remove rows.</summary>
    public string NewLineDisplay => _line.NewLineNumber > 0 ? _line.NewLineNumber.ToString() : string.Empty;
}
