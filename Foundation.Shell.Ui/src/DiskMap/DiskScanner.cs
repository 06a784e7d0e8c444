using System.IO;

namespace Foundation.Shell.Ui.DiskMap;

/// <summary>
/// Recursive disk scanner powering the WinDirStat-style treemap. Walks the volume
/// in a background task, accumulates per-directory byte totals, and skips reparse
/// points + protected subtrees the running user can't read (System Volume
/// Information, $Recycle.Bin) so we don't blow up trying to enumerate them.
///
/// Progress is throttled to one report per <c>ReportEvery</c> entries so big
/// scans don't flood the UI thread with updates.
/// </summary>
public static class DiskScanner
{
    /// <summary>
    /// One progress report per 1000 entries visited, counting files and folders alike; the count
    /// carries across directories.
    /// </summary>
    private const int ReportEvery = 1000;

    /// <summary>
    /// The returned root is sorted by size, largest first, at every level. Cancellation surfaces as
    /// a faulted or cancelled task rather than a partial tree. A zero or negative snapshot interval
    /// turns live snapshots off.
    /// </summary>
    public static Task<DiskNode> ScanAsync(
        string rootPath,
        IProgress<ScanProgress> progress,
        CancellationToken ct,
        IProgress<DiskNode>? snapshotProgress = null,
        TimeSpan snapshotInterval = default)
    {
        return Task.Run(() =>
        {
            var state = new ScanState
            {
                Progress = progress,
                SnapshotProgress = snapshotProgress,
                SnapshotInterval = snapshotInterval > TimeSpan.Zero ? snapshotInterval : TimeSpan.Zero,
                LastSnapshotUtc = DateTime.UtcNow,
                Token = ct,
            };
            var root = new DiskNode { Path = rootPath, Name = SafeLeafName(rootPath), IsDirectory = true };
            state.Root = root;
            // Folder totals are only complete once this returns; each directory's size is added to
            // its parent after its own recursion finishes.
            ScanInto(rootPath, root, state);
            SortDescending(root);
            // Final report so the last partial batch of fewer than ReportEvery entries is not
            // lost.
            state.ForceReport(rootPath);
            return root;
        }, ct);
    }

    /// <summary>
    /// Mutated only by the single scan worker thread, so the counters need no locking.
    /// </summary>
    private sealed class ScanState
    {
        public IProgress<ScanProgress>? Progress;
        public IProgress<DiskNode>? SnapshotProgress;
        public TimeSpan SnapshotInterval;
        public DateTime LastSnapshotUtc;
        public DiskNode? Root;
        public CancellationToken Token;
        public long Bytes;
        public int Files;
        public int Folders;
        private int _sinceLastReport;

        public void MaybeReport(string current)
        {
            _sinceLastReport++;
            if (_sinceLastReport < ReportEvery) return;
            _sinceLastReport = 0;
            ForceReport(current);
        }

        public void ForceReport(string current) =>
            Progress?.Report(new ScanProgress(Bytes, Files, Folders, current));

        public void MaybeSnapshot()
        {
            if (SnapshotProgress is null) return;
            if (SnapshotInterval <= TimeSpan.Zero) return;
            if (Root is null) return;
            var now = DateTime.UtcNow;
            if (now - LastSnapshotUtc < SnapshotInterval) return;
            LastSnapshotUtc = now;
            // Clone+sort on THIS thread, hand off the cloned snapshot to the UI.
            DiskNode snap = DiskScanner.CloneAndSort(Root);
            SnapshotProgress.Report(snap);
        }
    }

    private static void ScanInto(string path, DiskNode node, ScanState state)
    {
        // Checked once per directory and again per entry, so cancellation takes effect even inside
        // a very large folder.
        state.Token.ThrowIfCancellationRequested();

        IEnumerable<FileSystemInfo> entries;
        try { entries = new DirectoryInfo(path).EnumerateFileSystemInfos(); }
        catch { state.Folders++; return; } // protected dir — treat as opaque

        try
        {
            foreach (var fsi in entries)
            {
                state.Token.ThrowIfCancellationRequested();

                FileAttributes attrs;
                // Reading attributes can fail for a single entry; that entry is skipped without
                // stopping the folder.
                try { attrs = fsi.Attributes; }
                catch { continue; }

                // Reparse points (junctions, symlinks, OneDrive cloud placeholders)
                // would loop or charge against the wrong filesystem — skip them.
                if ((attrs & FileAttributes.ReparsePoint) != 0) continue;

                if (fsi is DirectoryInfo)
                {
                    var child = new DiskNode { Path = fsi.FullName, Name = fsi.Name, IsDirectory = true };
                    node.Children.Add(child);
                    ScanInto(fsi.FullName, child, state);
                    // Runs after the recursion so the child's total is final when added.
                    node.SizeBytes += child.SizeBytes;
                }
                else if (fsi is FileInfo fi)
                {
                    long len = SafeLength(fi);
                    var child = new DiskNode { Path = fi.FullName, Name = fi.Name, IsDirectory = false, SizeBytes = len };
                    node.Children.Add(child);
                    node.SizeBytes += len;
                    state.Files++;
                    state.Bytes += len;
                }

                state.MaybeReport(path);
                state.MaybeSnapshot();
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException) { /* tolerate partial reads */ }

        // Counted even for unreadable or partly read directories, and including the root.
        state.Folders++;
    }

    /// <summary>
    /// Deep-clones a node tree and applies size-descending sort on every level.
    /// Called on the scan worker thread when emitting a live snapshot, so the
    /// UI can safely consume the result while the scan keeps mutating the
    /// original graph. Mid-scan orderings produced here can flicker between
    /// updates as bigger subtrees complete; that's accepted for incremental UX.
    /// </summary>
    private static DiskNode CloneAndSort(DiskNode src)
    {
        var copy = new DiskNode
        {
            Path = src.Path,
            Name = src.Name,
            IsDirectory = src.IsDirectory,
            SizeBytes = src.SizeBytes,
        };
        // Take a snapshot of children first via ToArray, then clone each one.
        DiskNode[] snapshotChildren;
        // Copying to an array first means the clone works from a fixed list even if the child list
        // grows meanwhile. If the copy throws, the node is returned without children.
        try { snapshotChildren = src.Children.ToArray(); }
        catch { return copy; }
        for (int i = 0; i < snapshotChildren.Length; i++)
        {
            DiskNode? c = snapshotChildren[i];
            if (c is null) continue;
            copy.Children.Add(DiskScanner.CloneAndSort(c));
        }
        copy.Children.Sort((a, b) => b.SizeBytes.CompareTo(a.SizeBytes));
        return copy;
    }

    private static long SafeLength(FileInfo f)
    {
        // Files that vanish or deny access count as zero bytes.
        try { return f.Length; }
        catch { return 0; }
    }

    private static string SafeLeafName(string path)
    {
        try
        {
            var leaf = Path.GetFileName(path);
            // For a drive root such as "C:\" the leaf is empty, so the full path is used as the
            // name.
            return string.IsNullOrEmpty(leaf) ? path : leaf;
        }
        catch { return path ?? string.Empty; }
    }

    private static void SortDescending(DiskNode node)
    {
        // Files have no children, so the recursion stops here.
        if (!node.IsDirectory) return;
        node.Children.Sort((a, b) => b.SizeBytes.CompareTo(a.SizeBytes));
        foreach (var c in node.Children) SortDescending(c);
    }
}
