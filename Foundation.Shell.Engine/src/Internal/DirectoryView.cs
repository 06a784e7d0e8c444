using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Logging;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Directories;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using FileAttributes = Foundation.Shell.Contracts.V1.Common.FileAttributes;

namespace Foundation.Shell.Engine.Internal;

/// <summary>
/// Per-directory in-memory view that <see cref="DirectoriesHandlers"/> aggregates
/// across subscribers. Owns a <see cref="FileSystemWatcher"/> for the path
/// (started lazily via <see cref="StartWatching"/>) plus the canonical entry snapshot.
/// Disposed when the last subscriber releases — the watcher is torn down and the
/// view removed from the registry.
/// <para>
/// Thread-safety: all mutations of <see cref="_snapshot"/> and
/// <see cref="_subscribers"/> go through <see cref="_lock"/>. Event pushes happen
/// outside the lock so a slow subscriber cannot block the watcher thread.
/// </para>
/// </summary>
internal sealed class DirectoryView : IDisposable
{
    private readonly string _path;
    private readonly FileSystemWatcher _watcher;
    private readonly ILogger _log;
    private readonly Action<DirectoryView> _onWatcherError;
    private int _disposed;
    private bool _watcherStarted;

    private readonly MountManagerService? _mounts;

    private readonly IMountInstance? _mount;


    private readonly Action? _stateChangedHandler;


    // Canonical snapshot keyed by normalized absolute path (case-insensitive).
    private readonly Dictionary<string, FileEntry> _snapshot = new(StringComparer.OrdinalIgnoreCase);
    private readonly object _lock = new();
    private readonly List<DirectoryViewSubscriber> _subscribers = new();
    private readonly CancellationTokenSource _lifetime = new();
    // Latest pending create/change per normalized path; a handler whose generation is no longer
    // current, or whose path was deleted meanwhile, leaves the snapshot alone.
    private readonly Dictionary<string, long> _pendingGenerations = new(StringComparer.OrdinalIgnoreCase);
    private long _generationCounter;
    /// <summary>
    /// Continuations run asynchronously, so MarkReady does not run awaiting code on the caller's
    /// thread.
    /// </summary>
    private readonly TaskCompletionSource _ready =
        new(TaskCreationOptions.RunContinuationsAsynchronously);

    public DirectoryView(string path, MountManagerService? mounts, Action<DirectoryView> onWatcherError, ILogger log)
    {
        _path = path;
        _mounts = mounts;
        // Resolved once; a mount that becomes active later is not picked up by this view.
        _mount = mounts?.FindActiveMountForPath(path);
        _onWatcherError = onWatcherError;
        _log = log ?? NullLogger.Instance;
        _watcher = new FileSystemWatcher(path)
        {
            IncludeSubdirectories = false,
            NotifyFilter = NotifyFilters.FileName
                         | NotifyFilters.DirectoryName
                         | NotifyFilters.Attributes
                         | NotifyFilters.Size
                         | NotifyFilters.LastWrite,
            InternalBufferSize = 65536, // 64 KB — guards against overflow under burst
        };
        _watcher.Created += OnCreated;
        _watcher.Deleted += OnDeleted;
        _watcher.Changed += OnChanged;
        _watcher.Renamed += OnRenamed;
        _watcher.Error += OnWatcherError;

        if (_mount is not null)
        {
            _stateChangedHandler = OnMountStateChanged;
            _mount.StateChanged += _stateChangedHandler;
        }
    }

    public string Path => _path;

    public bool IsCloudMount => _mount is not null;

    public CancellationToken LifetimeToken => _lifetime.Token;

    public bool IsDisposed => Volatile.Read(ref _disposed) != 0;

    /// <summary>Number of subscribers attached. Diagnostic only — may race.</summary>
    public int SubscriberCount
    {
        get { lock (_lock) { return _subscribers.Count; } }
    }

    /// <summary>Number of entries currently in the snapshot. Diagnostic only.</summary>
    public int SnapshotEntryCount
    {
        get { lock (_lock) { return _snapshot.Count; } }
    }

    /// <summary>
    /// Task that completes when the view has finished its initial readdir.
    /// Completed via <see cref="MarkReady"/> or faulted via <see cref="MarkFailed"/>.
    /// </summary>
    public Task ReadyTask => _ready.Task;

    /// <summary>Mark the view as ready (initial readdir complete). Idempotent.</summary>
    public void MarkReady()
    {
        // TrySetResult makes repeat calls, or a call after MarkFailed, a no-op.
        _ready.TrySetResult();
    }

    /// <summary>Fail the view (initial readdir threw). Awaiters will observe the exception.</summary>
    public void MarkFailed(Exception ex)
    {
        _ready.TrySetException(ex);
    }

    /// <summary>
    /// Enumerate the directory at <see cref="Path"/> and build the initial pages
    /// for a subscriber. Sets the canonical snapshot map as a side effect.
    /// </summary>
    public List<SnapshotPage> BuildInitialPages(int pageSize, CancellationToken ct)
    {
        var entries = new List<FileEntry>();

        var info = new DirectoryInfo(_path);
        foreach (var entry in info.EnumerateFileSystemInfos())
        {
            ct.ThrowIfCancellationRequested();
            var built = TryBuildFromInfo(entry);
            if (built is not null)
            {
                entries.Add(built);
            }
        }

        // Sorted before it is stored and paged, so first pages and later SnapshotPages share one
        // order.
        SortEntries(entries);

        // Replace previous map wholesale so removals during the readdir window
        // aren't sticky.
        lock (_lock)
        {
            _snapshot.Clear();
            foreach (var e in entries)
            {
                _snapshot[NormalizePath(e.Path)] = e;
            }
        }

        return Paginate(entries, pageSize);
    }

    /// <summary>Read the current snapshot under lock and return immutable pages.</summary>
    public List<SnapshotPage> SnapshotPages(int pageSize)
    {
        List<FileEntry> entries;
        lock (_lock)
        {
            entries = new List<FileEntry>(_snapshot.Values);
        }
        // Sorting happens outside the lock, on a copy, so watcher handlers are not held up by it.
        SortEntries(entries);
        return Paginate(entries, pageSize);
    }

    private static void SortEntries(List<FileEntry> entries)
    {
        // Directories first, then case-insensitive name.
        entries.Sort(static (a, b) =>
        {
            if (a.IsDirectory != b.IsDirectory) return a.IsDirectory ? -1 : 1;
            return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
        });
    }

    /// <summary>
    /// Always returns at least one page. Only the last page has hasMore false and carries the
    /// total. With 5 entries and pageSize 2 this gives pages 0, 1 and 2 holding 2, 2 and 1 entries,
    /// and only page 2 reports total 5.
    /// </summary>
    private static List<SnapshotPage> Paginate(List<FileEntry> entries, int pageSize)
    {
        var pages = new List<SnapshotPage>();
        var total = entries.Count;
        // An empty folder still yields one empty final page, so a subscriber always gets a page
        // with a total.
        if (total == 0)
        {
            pages.Add(new SnapshotPage(0, Array.Empty<FileEntry>(), false, 0));
            return pages;
        }
        int index = 0;
        int page = 0;
        while (index < total)
        {
            var take = Math.Min(pageSize, total - index);
            var chunk = new FileEntry[take];
            entries.CopyTo(index, chunk, 0, take);
            var hasMore = index + take < total;
            pages.Add(new SnapshotPage(page, chunk, hasMore, hasMore ? null : total));
            index += pageSize;
            page++;
        }
        return pages;
    }

    /// <summary>Add a subscriber under the lock. Returns false if disposed concurrently.</summary>
    public bool Attach(DirectoryViewSubscriber subscriber)
    {
        lock (_lock)
        {
            // Checked under the lock, so a subscriber is never added to a view whose disposal has
            // begun.
            if (Volatile.Read(ref _disposed) != 0) return false;
            _subscribers.Add(subscriber);
            return true;
        }
    }

    /// <summary>
    /// Remove a subscriber. Returns true if no subscribers remain and the view is
    /// now eligible for disposal.
    /// </summary>
    public bool Detach(DirectoryViewSubscriber subscriber)
    {
        lock (_lock)
        {
            _subscribers.Remove(subscriber);
            // True only tells the caller the view may be disposed; Detach itself never disposes
            // it.
            return _subscribers.Count == 0;
        }
    }

    /// <summary>Enable raising of watcher events. Idempotent.</summary>
    public void StartWatching()
    {
        // A disposed view never starts its watcher, even if StartWatching comes late.
        if (Volatile.Read(ref _disposed) != 0) return;
        if (_watcherStarted) return;
        _watcherStarted = true;
        try
        {
            // No watcher events arrive before this, so the initial readdir and the first events
            // cannot race on the snapshot before a subscriber is attached.
            _watcher.EnableRaisingEvents = true;
        }
        catch
        {
            // Directory may have been deleted between Attach and StartWatching;
            // disposal path will clean up.
        }
    }

    // --- Watcher / refresh event handlers ---

    private void OnCreated(object sender, FileSystemEventArgs e)
    {
        // Build the entry cheaply on the watcher thread; do not await anything
        // that could block the watcher. Fire-and-forget the cloud-state refresh.
        var entry = TryBuildEntry(e.FullPath);
        if (entry is null) return;
        _ = HandleCreatedAsync(e.FullPath, entry);
    }

    /// <summary>
    /// Runs off the watcher thread, so the cloud lookup can take its time; the disposed check under
    /// the lock stops a late lookup from writing into a torn-down view.
    /// </summary>
    private async Task HandleCreatedAsync(string fullPath, FileEntry entry)
    {
        var generation = NextGeneration(NormalizePath(fullPath));
        entry = await EnrichWithCloudStateAsync(entry).ConfigureAwait(false);
        List<DirectoryViewSubscriber>? snapshotSubs;
        lock (_lock)
        {
            // Disposal can finish while the cloud lookup is awaited, so the check must repeat here
            // rather than only at entry.
            if (Volatile.Read(ref _disposed) != 0) return;
            if (!TakeGeneration(NormalizePath(fullPath), generation)) return;
            _snapshot[NormalizePath(fullPath)] = entry;
            // Subscribers are copied under the lock and pushed to outside it, so a slow push never
            // holds the lock and Attach/Detach during a push cannot change the list being walked.
            snapshotSubs = _subscribers.Count == 0 ? null : new List<DirectoryViewSubscriber>(_subscribers);
        }
        if (snapshotSubs is null) return;
        foreach (var s in snapshotSubs)
        {
            _ = s.Ctx.PushEventAsync(
                "directories.entryAdded",
                new DirectoryEntryAddedEvent(s.Handle, entry),
                s.Ctx.ClosedToken);
        }
    }

    private void OnDeleted(object sender, FileSystemEventArgs e)
    {
        var fullPath = e.FullPath;
        List<DirectoryViewSubscriber>? snapshotSubs;
        lock (_lock)
        {
            if (Volatile.Read(ref _disposed) != 0) return;
            _snapshot.Remove(NormalizePath(fullPath));
            _pendingGenerations.Remove(NormalizePath(fullPath));
            snapshotSubs = _subscribers.Count == 0 ? null : new List<DirectoryViewSubscriber>(_subscribers);
        }
        if (snapshotSubs is null) return;
        foreach (var s in snapshotSubs)
        {
            _ = s.Ctx.PushEventAsync(
                "directories.entryRemoved",
                new DirectoryEntryRemovedEvent(s.Handle, fullPath),
                s.Ctx.ClosedToken);
        }
    }

    private void OnChanged(object sender, FileSystemEventArgs e)
    {
        var entry = TryBuildEntry(e.FullPath);
        if (entry is null) return;
        _ = HandleChangedAsync(e.FullPath, entry);
    }

    private async Task HandleChangedAsync(string fullPath, FileEntry entry)
    {
        var generation = NextGeneration(NormalizePath(fullPath));
        entry = await EnrichWithCloudStateAsync(entry).ConfigureAwait(false);
        List<DirectoryViewSubscriber>? snapshotSubs;
        bool added;
        lock (_lock)
        {
            if (Volatile.Read(ref _disposed) != 0) return;
            var normalized = NormalizePath(fullPath);
            if (!TakeGeneration(normalized, generation)) return;
            // Watchers often fire Changed several times for one write; comparing the whole record
            // drops repeats that altered nothing. An entry not yet in the snapshot (its create
            // handler was superseded by this change) is stored and reported as an add.
            added = !_snapshot.TryGetValue(normalized, out var prev);
            if (!added && EntriesEqual(prev!, entry))
            {
                // No change — suppress redundant emit.
                return;
            }
            _snapshot[normalized] = entry;
            snapshotSubs = _subscribers.Count == 0 ? null : new List<DirectoryViewSubscriber>(_subscribers);
        }
        if (snapshotSubs is null) return;
        foreach (var s in snapshotSubs)
        {
            if (added)
            {
                _ = s.Ctx.PushEventAsync(
                    "directories.entryAdded",
                    new DirectoryEntryAddedEvent(s.Handle, entry),
                    s.Ctx.ClosedToken);
                continue;
            }
            _ = s.Ctx.PushEventAsync(
                "directories.entryChanged",
                new DirectoryEntryChangedEvent(s.Handle, entry),
                s.Ctx.ClosedToken);
        }
    }

    private long NextGeneration(string key)
    {
        lock (_lock)
        {
            var generation = ++_generationCounter;
            _pendingGenerations[key] = generation;
            return generation;
        }
    }

    // Caller holds _lock. True when the generation is still the latest for the key.
    private bool TakeGeneration(string key, long generation)
    {
        if (!_pendingGenerations.TryGetValue(key, out var latest) || latest != generation) return false;
        _pendingGenerations.Remove(key);
        return true;
    }

    private void OnRenamed(object sender, RenamedEventArgs e)
    {
        // Built from the new path; if it cannot be read, only the old name is dropped and
        // subscribers get a removal, not a rename.
        var entry = TryBuildEntry(e.FullPath);
        if (entry is null)
        {
            // New name is gone or unreadable — propagate as a removal only.
            List<DirectoryViewSubscriber>? oldOnly;
            lock (_lock)
            {
                if (Volatile.Read(ref _disposed) != 0) return;
                _snapshot.Remove(NormalizePath(e.OldFullPath));
                oldOnly = _subscribers.Count == 0 ? null : new List<DirectoryViewSubscriber>(_subscribers);
            }
            if (oldOnly is null) return;
            foreach (var s in oldOnly)
            {
                _ = s.Ctx.PushEventAsync(
                    "directories.entryRemoved",
                    new DirectoryEntryRemovedEvent(s.Handle, e.OldFullPath),
                    s.Ctx.ClosedToken);
            }
            return;
        }
        _ = HandleRenamedAsync(e.OldFullPath, e.FullPath, entry);
    }

    private async Task HandleRenamedAsync(string oldPath, string newPath, FileEntry entry)
    {
        entry = await EnrichWithCloudStateAsync(entry).ConfigureAwait(false);
        List<DirectoryViewSubscriber>? snapshotSubs;
        lock (_lock)
        {
            if (Volatile.Read(ref _disposed) != 0) return;
            // Old key is removed before the new one is set, so a rename that only changes case,
            // and thus maps to the same key, still leaves the entry in place.
            _snapshot.Remove(NormalizePath(oldPath));
            _snapshot[NormalizePath(newPath)] = entry;
            snapshotSubs = _subscribers.Count == 0 ? null : new List<DirectoryViewSubscriber>(_subscribers);
        }
        if (snapshotSubs is null) return;
        foreach (var s in snapshotSubs)
        {
            _ = s.Ctx.PushEventAsync(
                "directories.entryRenamed",
                new DirectoryEntryRenamedEvent(s.Handle, oldPath, entry),
                s.Ctx.ClosedToken);
        }
    }

    private void OnWatcherError(object sender, ErrorEventArgs e)
    {
        _log.LogWarning(e.GetException(), "DirectoryView watcher error at {Path}; invalidating", _path);
        // The callback gets the view so the registry can drop or rebuild it; a throw from it must
        // not escape onto the watcher thread.
        try { _onWatcherError?.Invoke(this); } catch { /* swallow */ }
    }

    /// <summary>
    /// Asynchronously refresh the cloud state of every entry under this view by
    /// querying its mount adapter (if any). Errors are logged and never crash the
    /// caller's loop.
    /// </summary>
    public async Task ApplyCloudStatesAsync(CancellationToken ct)
    {
        if (_mount is null) return;

        List<FileEntry> snapshot;
        lock (_lock)
        {
            if (Volatile.Read(ref _disposed) != 0) return;
            snapshot = new List<FileEntry>(_snapshot.Values);
        }

        var paths = new List<string>(snapshot.Count);
        foreach (var e in snapshot)
        {
            // The ".." row is never sent to the mount for a state lookup.
            if (string.Equals(e.Name, "..", StringComparison.Ordinal)) continue;
            paths.Add(e.Path);
        }
        if (paths.Count == 0) return;

        IReadOnlyDictionary<string, CloudFileState> states;
        try
        {
            // A failed query leaves all rows as they were; only a log line records it.
            states = await _mount.GetCloudStatesAsync(paths, ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log.LogWarning(ex, "ApplyCloudStatesAsync failed at {Path}; rows remain without cloud state", _path);
            return;
        }

        EmitCloudStateUpdates(states);
    }

    /// <summary>
    /// Apply a fresh CloudFileState to a single entry by querying the active
    /// cloud mount. Used for event-time refresh
    /// (HandleCreatedAsync/HandleChangedAsync/HandleRenamedAsync).
    /// Leaves the entry unchanged when no cloud mount is active or the lookup
    /// yields nothing. Errors are swallowed to keep the caller alive.
    /// </summary>
    private async Task<FileEntry> EnrichWithCloudStateAsync(FileEntry? entry)
    {
        // With no mount the entry comes back as is; callers only pass non-null entries.
        if (entry is null || _mount is null) return entry!;
        if (string.Equals(entry.Name, "..", StringComparison.Ordinal)) return entry;
        try
        {
            // Uses the view lifetime token, so a lookup still running when the view is disposed is
            // cancelled.
            var states = await _mount.GetCloudStatesAsync(new[] { entry.Path }, _lifetime.Token).ConfigureAwait(false);
            if (states.TryGetValue(entry.Path, out var state))
            {
                return entry with { CloudState = state };
            }
        }
        catch
        {
            // Lookup failures are non-fatal; the row will keep whatever tier it was built with.
        }
        return entry;
    }

    /// <summary>
    /// Refresh snapshot entries in response to a state change from the bound
    /// mount. Only this view's own paths are re-queried, so the cost is bounded
    /// by this view's snapshot size.
    /// </summary>
    private async void OnMountStateChanged()
    {
        // Raised by the mount on its own thread; the view may already be disposed by then.
        if (Volatile.Read(ref _disposed) != 0) return;
        if (_mount is null) return;

        List<FileEntry> snapshot;
        lock (_lock)
        {
            snapshot = new List<FileEntry>(_snapshot.Values);
        }

        var paths = new List<string>(snapshot.Count);
        foreach (var e in snapshot)
        {
            if (string.Equals(e.Name, "..", StringComparison.Ordinal)) continue;
            paths.Add(e.Path);
        }
        if (paths.Count == 0) return;

        IReadOnlyDictionary<string, CloudFileState> states;
        try
        {
            // Failures are dropped quietly; rows keep their last known cloud state.
            states = await _mount.GetCloudStatesAsync(paths, _lifetime.Token).ConfigureAwait(false);
        }
        catch
        {
            return;
        }

        EmitCloudStateUpdates(states);
    }

    private void EmitCloudStateUpdates(IReadOnlyDictionary<string, CloudFileState> states)
    {
        var emit = new List<FileEntry>();
        List<DirectoryViewSubscriber>? subs;
        lock (_lock)
        {
            // Keys in the snapshot are normalized paths, but states are looked up by each entry's
            // own Path, the same string sent to GetCloudStatesAsync.
            if (Volatile.Read(ref _disposed) != 0) return;

            // Identify entries whose cloud state changed.
            foreach (var kvp in _snapshot)
            {
                var old = kvp.Value;
                if (string.Equals(old.Name, "..", StringComparison.Ordinal)) continue;
                if (!states.TryGetValue(old.Path, out var st)) continue;

                // Only entries whose state differs get a new record and an event, so a refresh
                // that finds no change emits nothing.
                if (!CloudStateEquals(old.CloudState, st))
                {
                    var updated = old with { CloudState = st };
                    // Replacing a value for an existing key while walking the dictionary leaves
                    // the enumeration valid in .NET; adding or removing keys here would throw.
                    _snapshot[kvp.Key] = updated;
                    emit.Add(updated);
                }
            }

            if (emit.Count == 0) return;
            subs = _subscribers.Count == 0 ? null : new List<DirectoryViewSubscriber>(_subscribers);
        }

        if (subs is null) return;
        foreach (var e in emit)
        {
            // Disposal between batches stops the rest of the pushes; the snapshot has already been
            // updated.
            if (Volatile.Read(ref _disposed) != 0) return;
            foreach (var s in subs)
            {
                _ = s.Ctx.PushEventAsync(
                    "directories.entryChanged",
                    new DirectoryEntryChangedEvent(s.Handle, e),
                    s.Ctx.ClosedToken);
            }
        }
    }

    // --- Helpers shared with DirectoriesHandlers ---

    internal static FileEntry? TryBuildEntryStatic(string path) => TryBuildEntry(path);

    /// <summary>
    /// GetFullPath makes relative and absolute forms of one path share a key. A bare root such as
    /// "/" trims to an empty string.
    /// </summary>
    private static string NormalizePath(string p)
    {
        // Resolve to absolute and trim trailing separator so 'C:\foo' and 'C:\foo\'
        // alias to the same snapshot key. Comparison is case-insensitive (OrdinalIgnoreCase
        // above), so 'c:\FOO' also aliases for watcher-rename consistency.
        return System.IO.Path.GetFullPath(p).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
    }

    /// <summary>
    /// Public canonical-key normaliser for subscribers that need to address
    /// snapshot rows by absolute path without re-implementing the trim
    /// rules. Wraps <see cref="NormalizePath"/>.
    /// </summary>
    public static string CanonicalKey(string p) => NormalizePath(p);

    private static FileEntry? TryBuildFromInfo(FileSystemInfo info)
    {
        try
        {
            var isDir = info is DirectoryInfo;
            // Directories report size 0; only a FileInfo has a Length.
            var size = isDir ? 0L : ((FileInfo)info).Length;
            return new FileEntry(
                info.FullName,
                info.Name,
                isDir,
                size,
                info.CreationTimeUtc,
                info.LastWriteTimeUtc,
                info.LastAccessTimeUtc,
                MapAttributes(info.Attributes),
                VolumeIdFromPath(info.FullName),
                null);
        }
        catch
        {
            // An entry that vanished or cannot be read during enumeration is left out rather than
            // failing the whole listing.
            return null;
        }
    }

    private static FileEntry? TryBuildEntry(string path)
    {
        try
        {
            // Directory is checked before file; a path that is neither, gone by now, yields null
            // and the event is ignored.
            if (Directory.Exists(path))
            {
                var d = new DirectoryInfo(path);
                return new FileEntry(
                    d.FullName,
                    d.Name,
                    true,
                    0,
                    d.CreationTimeUtc,
                    d.LastWriteTimeUtc,
                    d.LastAccessTimeUtc,
                    MapAttributes(d.Attributes),
                    VolumeIdFromPath(d.FullName),
                    null);
            }
            if (File.Exists(path))
            {
                var fi = new FileInfo(path);
                return new FileEntry(
                    fi.FullName,
                    fi.Name,
                    false,
                    fi.Length,
                    fi.CreationTimeUtc,
                    fi.LastWriteTimeUtc,
                    fi.LastAccessTimeUtc,
                    MapAttributes(fi.Attributes),
                    VolumeIdFromPath(fi.FullName),
                    null);
            }
        }
        catch
        {
            // Race with delete/rename — caller will see the OnDeleted event instead.
        }
        return null;
    }

    /// <summary>
    /// Only these seven flags are carried across; any other System.IO attribute is dropped.
    /// </summary>
    private static FileAttributes MapAttributes(System.IO.FileAttributes a)
    {
        var result = FileAttributes.None;
        if ((a & System.IO.FileAttributes.ReadOnly) != 0)        result |= FileAttributes.ReadOnly;
        if ((a & System.IO.FileAttributes.Hidden) != 0)          result |= FileAttributes.Hidden;
        if ((a & System.IO.FileAttributes.System) != 0)          result |= FileAttributes.System;
        if ((a & System.IO.FileAttributes.Archive) != 0)         result |= FileAttributes.Archive;
        if ((a & System.IO.FileAttributes.Compressed) != 0)      result |= FileAttributes.Compressed;
        if ((a & System.IO.FileAttributes.Encrypted) != 0)       result |= FileAttributes.Encrypted;
        if ((a & System.IO.FileAttributes.ReparsePoint) != 0)    result |= FileAttributes.ReparsePoint;
        return result;
    }

    /// <summary>
    /// "C:\" becomes "C:", then "C_", giving "local-C_". "/" trims to nothing and gives
    /// "local-root". A path with no root gives "unknown".
    /// </summary>
    private static VolumeId VolumeIdFromPath(string path)
    {
        // Best-effort: derive volume from drive root for local files. Falls back to a
        // sentinel when no rooted path can be computed (paths without a volume prefix).
        string? root;
        try { root = System.IO.Path.GetPathRoot(path); }
        catch { root = null; }
        if (string.IsNullOrEmpty(root)) return new VolumeId("unknown");

        var normalized = root.TrimEnd('\\').TrimEnd('/');
        var slug = normalized.Replace('\\', '_').Replace('/', '_').Replace(':', '_');
        if (string.IsNullOrEmpty(slug)) return new VolumeId("local-root");
        return new VolumeId($"local-{slug}");
    }

    private static bool EntriesEqual(FileEntry a, FileEntry b)
    {
        // FileEntry is a record; its equality catches watcher firings that changed nothing.
        return Equals(a, b);
    }

    /// <summary>
    /// Field by field, so two distinct state objects with equal values count as unchanged. A null
    /// against a non-null state is always a change.
    /// </summary>
    private static bool CloudStateEquals(CloudFileState? a, CloudFileState? b)
    {
        if (ReferenceEquals(a, b)) return true;
        if (a is null || b is null) return false;
        return a.IsCached == b.IsCached
            && a.IsDirty == b.IsDirty
            && a.IsUploading == b.IsUploading
            && string.Equals(a.Tier, b.Tier, StringComparison.Ordinal)
            && string.Equals(a.LastError, b.LastError, StringComparison.Ordinal);
    }

    public void Dispose()
    {
        // Interlocked makes Dispose run its body once, even with concurrent callers.
        if (Interlocked.Exchange(ref _disposed, 1) != 0) return;
        // Cancelled first so in-flight cloud lookups stop before the mount handler and the watcher
        // are released.
        try { _lifetime.Cancel(); } catch { /* swallow */ }
        if (_mount is not null && _stateChangedHandler is not null)
        {
            // Unhooking the handler lets the mount stop holding this view alive after disposal.
            try { _mount.StateChanged -= _stateChangedHandler; } catch { /* swallow */ }
        }
        try { _watcher.EnableRaisingEvents = false; } catch { /* swallow */ }
        try { _watcher.Dispose(); } catch { /* swallow */ }
        // Disposed last, after every part that reads its token has been shut down.
        try { _lifetime.Dispose(); } catch { /* swallow */ }
    }
}
