using System.Windows;
using Foundation.Shell.Contracts.V1.Mounts;

namespace Foundation.Shell.Ui;

/// <summary>
/// Read-only diagnostic surface that lists every entry currently sitting in the
/// durable upload queue across EVERY active mount. Lets the operator
/// answer “what’s blocked / does anything exist at all?” without
/// dumping the SQLite file. Refresh is on demand.
///
/// <para>Aggregates rows from
/// <see cref="MainViewModel.ActiveQueueMountIds"/> via the public
/// <see cref="MainViewModel.GetMountQueueAsync"/> wrapper —
/// the daemon doesn’t expose a single “all queues” verb, so we
/// iterate the (small) number of active mounts client-side.</para>
/// </summary>
public partial class QueuePanelWindow : Window
{
    private readonly MainViewModel _main;

    /// <summary>Flattened row the XAML binds to.</summary>
    private sealed class QueueRow
    {
        public string Mount       { get; init; }
        public string MountIdFull { get; init; }
        public string Name        { get; init; }
        public string Status      { get; init; }
        public string Size        { get; init; }
        public string Enqueued    { get; init; }
        public string Attempts    { get; init; }
        public string LastError   { get; init; }
        public string Key         { get; init; }
    }

    public QueuePanelWindow(MainViewModel main)
    {
        InitializeComponent();
        _main = main ?? throw new ArgumentNullException(nameof(main));

        // First fetch fires once the window is shown — avoids blocking
        // the IPC pipe at construction time.
        Loaded += async (_, _) => { try { await LoadAsync(); } catch (Exception) { } };
    }

    /// <summary>
    /// Mounts are fetched one after another on the UI thread; a mount that returns no entries adds
    /// nothing, and an exception from any fetch ends the load with the header still reading
    /// "Loading…".
    /// </summary>
    private async Task LoadAsync()
    {
        HeaderStatus.Text = "Loading…";

        var rows = new List<QueueRow>();
        foreach (var mountId in _main.ActiveQueueMountIds)
        {
            MountQueueEntry[] entries = await _main.GetMountQueueAsync(mountId);
            foreach (var e in entries)
            {
                rows.Add(new QueueRow
                {
                    Mount       = MountIdShort(mountId),
                    MountIdFull = mountId,
                    Name        = e.Name,
                    Status      = CapitaliseStatus(e.Status),
                    Size        = FormatBytes(e.SizeBytes),
                    Enqueued    = e.EnqueuedUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"),
                    Attempts    = e.Attempts.ToString(),
                    LastError   = e.LastError,
                    Key         = e.Key,
                });
            }
        }

        // Stable ordering: status (Uploading/Pending first, then
        // Failed last), then name. Keeps the “blocked” entries at the
        // top so they’re scannable.
        rows.Sort((a, b) =>
        {
            // Rank compares the capitalised status, so the queue must report "uploading",
            // "pending" or "failed" in any case for the ranking to apply; anything else sorts last
            // (rank 3).
            var rank = StatusRank(a.Status).CompareTo(StatusRank(b.Status));
            if (rank != 0) return rank;
            // Null names compare as empty, so rows without a name lead their status group instead
            // of throwing.
            return string.Compare(a.Name ?? "", b.Name ?? "",
                                  StringComparison.OrdinalIgnoreCase);
        });

        // A fresh list is assigned on every load rather than mutated, so the ListView rebinds to
        // the complete sorted set.
        EntriesList.ItemsSource = rows;
        HeaderStatus.Text = rows.Count == 0
            ? "Queue is empty."
            : $"{rows.Count} entr{(rows.Count == 1 ? "y" : "ies")} across {_main.ActiveQueueMountIds.Count} mount(s).";
    }

    private async void OnRefreshClick(object sender, RoutedEventArgs e) { try { await LoadAsync(); } catch (Exception) { } }
    private void OnCloseClick(object sender, RoutedEventArgs e)         => Close();

    private static int StatusRank(string status) => status switch
    {
        "Uploading" => 0,
        "Pending"   => 1,
        "Failed"    => 2,
        _           => 3,
    };

    /// <summary>
    /// Only the first character is upper-cased; the rest keeps the daemon's casing, e.g. "pending"
    /// becomes "Pending".
    /// </summary>
    private static string CapitaliseStatus(string s)
        => string.IsNullOrEmpty(s) ? "" : char.ToUpperInvariant(s[0]) + s[1..];

    /// <summary>
    /// Shows at most the first eight characters; the full id stays reachable through the Mount
    /// column tooltip.
    /// </summary>
    private static string MountIdShort(string id)
        => string.IsNullOrEmpty(id) ? "" : (id.Length > 8 ? id[..8] : id);

    private static string FormatBytes(long bytes)
    {
        // Zero and negative sizes show a dash instead of "0 B".
        if (bytes <= 0) return "—";
        string[] units = { "B", "KB", "MB", "GB", "TB" };
        double v = bytes;
        int i = 0;
        // Stops at TB, so larger values stay in TB, e.g. 1536 bytes gives "1.5 KB".
        while (v >= 1024.0 && i < units.Length - 1) { v /= 1024.0; i++; }
        return $"{v:0.#} {units[i]}";
    }
}
