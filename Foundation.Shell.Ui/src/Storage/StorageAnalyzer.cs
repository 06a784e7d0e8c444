namespace Foundation.Shell.Ui.Storage;

/// <summary>
/// Progress report emitted during a recursive walk. Reported sparingly
/// (every ~1,000 entries) so dispatcher pressure stays low even for big
/// folders.
/// </summary>
public sealed record StorageAnalysisProgress(long BytesScanned, int FilesScanned, string CurrentPath);

/// <summary>
/// Aggregate result of a recursive directory walk: total bytes, total files,
/// and bytes-by-<see cref="StorageCategory"/>.
/// </summary>
public sealed class StorageAnalysis
{
    /// <summary>Sum of <c>File.Length</c> across every scanned file.</summary>
    public long TotalBytes { get; set; }

    /// <summary>Count of files scanned, regardless of category.</summary>
    public int FileCount { get; set; }

    /// <summary>
    /// Bytes attributed to each <see cref="StorageCategory"/>. Indexed by the
    /// enum's integer value. Length is always 8.
    /// </summary>
    public long[] BytesByCategory { get; } = new long[8];
}

/// <summary>
/// Recursive directory walker that returns a <see cref="StorageAnalysis"/>:
/// TOTAL bytes, TOTAL files, and bytes-per-category. Read-only — never
/// mutates the tree.
///
/// <para>Honors a <see cref="System.Threading.CancellationToken"/> at every
/// entry so navigation away aborts the scan promptly. Reports progress
/// every 1,000 entries. Per-entry <see cref="System.IO.FileAttributes.ReparsePoint"/>
/// (junction / symlink) detection skips cycle-prone reparse points so a
/// hostile symlink can't send the walker into an infinite loop.</para>
/// </summary>
public static class StorageAnalyzer
{
    /// <summary>
    /// Walk <paramref name="rootPath"/> recursively. Entries whose attributes
    /// include <see cref="System.IO.FileAttributes.ReparsePoint"/> are
    /// skipped (no recursion into them) — this avoids infinite loops on
    /// junctions like <c>Application Data</c> inside <c>Documents and
    /// Settings</c>, and avoids double-counting symlinks.
    /// </summary>
    /// <param name="rootPath">Absolute path to walk.</param>
    /// <param name="progress">Throttled progress reporter (~every 1,000 entries).</param>
    /// <param name="ct">Cancels the walk on caller abort.</param>
    /// <param name="snapshotProgress">Optional. When non-null, a fresh copy of
    /// the in-flight <see cref="StorageAnalysis"/> is reported through this
    /// channel every <paramref name="snapshotInterval"/>. Lets the bar chart
    /// reveal category composition as it scans rather than waiting for
    /// completion.</param>
    /// <param name="snapshotInterval">Cadence for <paramref name="snapshotProgress"/>
    /// emissions. Zero (the default) or negative disables snapshots.</param>
    public static System.Threading.Tasks.Task<StorageAnalysis> AnalyzeAsync(
        string rootPath,
        System.IProgress<StorageAnalysisProgress>? progress,
        System.Threading.CancellationToken ct,
        System.IProgress<StorageAnalysis>? snapshotProgress = null,
        System.TimeSpan snapshotInterval = default)
    {
        // Passing ct to Task.Run only prevents a start; once running, cancellation comes from
        // ThrowIfCancellationRequested inside Walk.
        return System.Threading.Tasks.Task.Run(() =>
        {
            var aggregate = new StorageAnalysis();
            var state = new State
            {
                Progress = progress,
                SnapshotProgress = snapshotProgress,
                SnapshotInterval = snapshotInterval > System.TimeSpan.Zero
                    ? snapshotInterval
                    : System.TimeSpan.Zero,
                LastSnapshotUtc = System.DateTime.UtcNow,
                // Hold the live aggregate so we can copy it for snapshot emits.
                Result = aggregate,
                Token = ct,
            };
            // Walk swallows every exception, including OperationCanceledException, so a cancelled
            // scan returns the partial aggregate instead of faulting.
            Walk(rootPath, aggregate, state);
            // Final progress so the UI hits 100% cleanly. (No final snapshot
            // — the caller commits the completed analysis directly when the
            // returned task resolves.)
            state.ForceReport(rootPath);
            return aggregate;
        }, ct);
    }

    /// <summary>
    /// Recursive walker. Managed recursion is fine for any real folder;
    /// pathological depths would need an explicit queue.
    /// </summary>
    private static void Walk(string path, StorageAnalysis result, State state)
    {
        try
        {
            state.Token.ThrowIfCancellationRequested();

            System.IO.DirectoryInfo dir;
            try { dir = new System.IO.DirectoryInfo(path); }
            catch { return; }

            // EnumerateFileSystemInfos is the streaming API — fine for huge
            // directories without loading everything into memory at once.
            System.Collections.Generic.IEnumerable<System.IO.FileSystemInfo> entries;
            try { entries = dir.EnumerateFileSystemInfos(); }
            catch { return; }

            foreach (var entry in entries)
            {
                state.Token.ThrowIfCancellationRequested();

                // Reparse-point guard: a junction loop would keep this on the
                // stack forever. ReparsePoint flag covers junctions,
                // directory symlinks, AND mount points (where present).
                System.IO.FileAttributes attrs;
                try { attrs = entry.Attributes; }
                catch { continue; }
                // Reparse-point files are skipped too, so symlinked files add no bytes and are not
                // counted.
                if ((attrs & System.IO.FileAttributes.ReparsePoint) != 0) continue;

                if (entry is System.IO.DirectoryInfo)
                {
                    Walk(entry.FullName, result, state);
                }
                else if (entry is System.IO.FileInfo file)
                {
                    long len;
                    try { len = file.Length; }
                    catch { len = 0; }

                    var cat = StorageCategoryRules.For(file.Name);
                    // StorageCategoryRules.For must return a value in 0..7, or this index throws
                    // and the rest of the folder is abandoned by the outer catch.
                    result.BytesByCategory[(int)cat] += len;
                    result.TotalBytes += len;
                    result.FileCount++;
                    state.Bytes += len;
                    state.Files++;
                }

                // Counted per entry, directories included, so the cadence tracks entries visited
                // rather than files.
                state.MaybeReport(path);
                state.MaybeSnapshot();
            }
        }
        catch { /* per-folder access errors are non-fatal */ }
    }

    /// <summary>
    /// Mutable per-walk state passed by reference down the recursion so we
    /// don't have to thread file/byte counters through every parameter list.
    /// Internal — never leaks into the analyzer's public surface.
    /// </summary>
    private sealed class State
    {
        /// <summary>Detailed-progress channel (byte/file counters + current
        /// path). Throttled to every <see cref="ReportEvery"/> entries.</summary>
        public System.IProgress<StorageAnalysisProgress>? Progress;

        /// <summary>Snapshot channel for live UI updates — fires every
        /// <see cref="SnapshotInterval"/> with a fresh copy of the in-flight
        /// <see cref="Result"/>. Null in callers that don't need a live UI.</summary>
        public System.IProgress<StorageAnalysis>? SnapshotProgress;

        /// <summary>Wall-clock cadence between snapshot emits. Zero or negative
        /// disables snapshot emission.</summary>
        public System.TimeSpan SnapshotInterval;

        /// <summary>UTC stamp of the last snapshot emit. Compared each tick
        /// to decide whether a new snapshot is due.</summary>
        public System.DateTime LastSnapshotUtc;

        /// <summary>The aggregate being mutated by the walker. Read for on-
        /// demand snapshot copies.</summary>
        public StorageAnalysis? Result;

        /// <summary>Cancellation token from the caller. Polled at every
        /// entry iteration so navigation-away aborts the walk promptly.</summary>
        public System.Threading.CancellationToken Token;
        /// <summary>
        /// Duplicates Result's totals so progress reports don't need to read the aggregate.
        /// </summary>
        public long Bytes;
        public int Files;
        private int _sinceLastReport;

        // Report every N entries INSIDE a directory — not just at directory
        // boundaries — so huge flat directories still show progress before
        // the walk completes. N=1000 keeps dispatcher pressure low.
        public void MaybeReport(string current)
        {
            _sinceLastReport++;
            if (_sinceLastReport < ReportEvery) return;
            _sinceLastReport = 0;
            ForceReport(current);
        }

        /// <summary>Force a progress emit on the detailed channel. Used when
        /// the throttle fires and once at the end of the walk.</summary>
        public void ForceReport(string current)
        {
            Progress?.Report(new StorageAnalysisProgress(Bytes, Files, current));
        }

        /// <summary>
        /// Emit a snapshot of the in-flight <see cref="StorageAnalysis"/> if
        /// the wall-clock cadence has elapsed. Called from
        /// <see cref="Walk"/> at the same points as
        /// <see cref="MaybeReport"/>. Skipped when the snapshot channel is
        /// null, the interval is disabled, or there is no aggregate.
        /// </summary>
        public void MaybeSnapshot()
        {
            if (SnapshotProgress is null) return;
            if (SnapshotInterval <= System.TimeSpan.Zero) return;
            if (Result is null) return;

            var now = System.DateTime.UtcNow;
            // With a 500 ms interval, a tick 300 ms after the last emit returns here; the next
            // tick past 500 ms emits and resets the stamp.
            if (now - LastSnapshotUtc < SnapshotInterval) return;
            LastSnapshotUtc = now;

            // Copy the aggregate. The walker keeps mutating Result on the
            // worker thread; without this copy the UI handler would race
            // through the array and read torn values.
            var copy = new StorageAnalysis
            {
                TotalBytes = Result.TotalBytes,
                FileCount = Result.FileCount,
            };
            // Only safe because the copy runs on the walker thread between mutations; the
            // aggregate is never written concurrently here.
            System.Array.Copy(Result.BytesByCategory, copy.BytesByCategory,
                Result.BytesByCategory.Length);

            SnapshotProgress.Report(copy);
        }
    }

    /// <summary>Progress-emit cadence, in entries.</summary>
    private const int ReportEvery = 1000;
}
