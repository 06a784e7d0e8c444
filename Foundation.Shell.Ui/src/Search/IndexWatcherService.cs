using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Foundation.Shell.Ui.Search;

/// <summary>
/// Keeps the persistent index in step with the real file system by watching
/// each persisted scan root. Rapid system events (a save storm, a build
/// spamming writes, an explorer copy) are coalesced into a per-path debounce
/// buffer and flushed periodically, so a burst of hundreds of events costs
/// almost a single update per path instead of one per event.
/// </summary>
public sealed class IndexWatcherService : IDisposable
{
    /// <summary>
    /// Periodic drain cadence; a flush that leaves a backlog reschedules its next run after
    /// FlushOverflowMs instead.
    /// </summary>
    private const int FlushIntervalMs   = 1000;
    private const int FlushOverflowMs   = 250;
    /// <summary>
    /// A path is applied only once its latest event is at least this old, so each new event
    /// restarts its wait.
    /// </summary>
    private const int QuietPeriodMs     = 1500;
    /// <summary>
    /// Caps the work per flush so one tick stays short; the rest waits for the next tick.
    /// </summary>
    private const int MaxApplyPerFlush  = 32;
    private const int OfflineRetryMs    = 30000;

    private readonly SearchIndex _index;
    private readonly SearchIndexer _indexer;
    private readonly Timer _flushTimer;
    private readonly Timer _retryTimer;
    /// <summary>
    /// Keyed by full path, case-insensitively, so two events for the same file differing only in
    /// case merge into one entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, PendingChange> _pending
        = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// 1 while a flush runs. Timer callbacks can overlap, and this stops two flushes from draining
    /// the same entries at once.
    /// </summary>
    private int _flushBusy;
    private bool _disposed;
    private readonly Dictionary<string, WatcherEntry> _watchers
        = new(StringComparer.OrdinalIgnoreCase);
    private readonly object _lock = new();

    public IndexWatcherService(SearchIndex index, SearchIndexer indexer)
    {
        _index = index ?? throw new ArgumentNullException(nameof(index));
        _indexer = indexer ?? throw new ArgumentNullException(nameof(indexer));
        // Both timers start on construction, so flushes and retries run even before any root is
        // watched.
        _flushTimer = new Timer(FlushPending, null, FlushIntervalMs, FlushIntervalMs);
        _retryTimer = new Timer(RetryOffline, null, OfflineRetryMs, OfflineRetryMs);
    }

    public IReadOnlyList<WatchedRootStatus> WatchedRoots()
    {
        lock (_lock)
        {
            var list = new List<WatchedRootStatus>(_watchers.Count);
            foreach (var kv in _watchers)
            {
                // A root with no live watcher is still listed; it stays registered so the retry
                // loop can restart it.
                bool isPaused = kv.Value.Watcher == null;
                list.Add(new WatchedRootStatus(kv.Key, isPaused ? "Paused (offline)" : "Active", isPaused));
            }
            return list;
        }
    }

    public void StartWatching(string root)
    {
        if (string.IsNullOrEmpty(root))
            return;

        lock (_lock)
        {
            if (_disposed) return;

            // Watching an already-known root only tries to reactivate it, which keeps repeated
            // calls harmless.
            if (_watchers.ContainsKey(root))
            {
                EnsureActiveLocked(root);
                return;
            }

            var entry = new WatcherEntry();
            // The entry is registered before activation, so a root that is missing now is still
            // retried later.
            _watchers[root] = entry;
            EnsureActiveLocked(root);
        }
    }

    public void StopWatching(string root)
    {
        if (string.IsNullOrEmpty(root)) return;

        lock (_lock)
        {
            if (_watchers.TryGetValue(root, out var entry))
            {
                DisposeWatcherLocked(entry);
                _watchers.Remove(root);
            }
        }
    }

    public void StartFromPersistedRoots()
    {
        // Restore every root that was being watched in a previous session, so
        // updates keep arriving without the user re-running a full scan.
        foreach (var root in _index.GetWatchedRoots())
            StartWatching(root);
    }

    // --- watcher lifecycle ---------------------------------------------------

    private void EnsureActiveLocked(string root)
    {
        if (!_watchers.TryGetValue(root, out var entry))
            return;

        if (entry.Watcher != null)
            return; // already active

        // Constructing a watcher on a missing folder would throw; skipping here leaves the entry
        // paused for the retry timer.
        if (!Directory.Exists(root))
            return; // folder missing right now — try again on a later retry

        try
        {
            // Events stay off until every handler is attached, so no event is raised before its
            // handler is in place.
            var w = new FileSystemWatcher(root)
            {
                IncludeSubdirectories = true,
                NotifyFilter = NotifyFilters.FileName
                             | NotifyFilters.DirectoryName
                             | NotifyFilters.Size
                             | NotifyFilters.LastWrite,
                InternalBufferSize = 65536,
                EnableRaisingEvents = false,
            };
            w.Created += OnCreatedOrChanged;
            w.Changed += OnCreatedOrChanged;
            w.Deleted += OnDeleted;
            w.Renamed += OnRenamed;
            // The root is captured so the error handler can find its own entry.
            w.Error += (_, args) => OnWatcherError(root, args);

            try
            {
                w.EnableRaisingEvents = true;
            }
            catch
            {
                // Could not start — keep going in a paused state. The retry loop
                // will attempt this root again later.
                w.Dispose();
                return;
            }
            // The watcher is stored only after it has started, so a non-null Watcher always means
            // an active one.
            entry.Watcher = w;
        }
        catch
        {
            return;
        }
    }

    private void DisposeWatcherLocked(WatcherEntry e)
    {
        var w = e.Watcher;
        // The field is cleared first, so a failure below still leaves the entry paused and
        // retryable.
        e.Watcher = null;
        if (w == null) return;
        try
        {
            w.EnableRaisingEvents = false;
        }
        catch
        {
        }
        try
        {
            w.Dispose();
        }
        catch
        {
        }
    }

    private void OnWatcherError(string root, ErrorEventArgs args)
    {
        // The buffer overflowed, or the watcher hit an I/O error (a removable
        // drive went away, network share dropped, etc.). Drop the now-broken watcher; the
        // retry timer will start it again when the folder is back.
        lock (_lock)
        {
            if (!_watchers.TryGetValue(root, out var entry)) return;
            bool exists = false;
            try
            {
                exists = Directory.Exists(root);
            }
            catch
            {
            }
            // If the folder still exists, the watcher is kept running even though events may have
            // been lost.
            if (!exists)
            {
                DisposeWatcherLocked(entry);
            }
        }
    }

    private void RetryOffline(object? state)
    {
        // Read outside the lock. A tick racing Dispose finds the watchers cleared under the lock
        // anyway.
        if (_disposed) return;
        lock (_lock)
        {
            // Iterates over a copy of the keys, so the dictionary can change during the walk
            // without breaking the enumeration.
            foreach (var root in new List<string>(_watchers.Keys))
            {
                if (_watchers.TryGetValue(root, out var entry) && entry.Watcher == null)
                    EnsureActiveLocked(root);
            }
        }
    }

    // --- change handlers -----------------------------------------------------

    private void OnCreatedOrChanged(object sender, FileSystemEventArgs e)
    {
        // A folder is queued only when it appears, so the files it brings are indexed.
        try
        {
            // A folder's own change events carry no file to index.
            if (e.ChangeType != WatcherChangeTypes.Created && Directory.Exists(e.FullPath)) return;
        }
        catch
        {
            // path vanished between event and check — still queue
        }
        Enqueue(e.FullPath, ChangeAction.Update);
    }

    private void OnDeleted(object sender, FileSystemEventArgs e)
    {
        Enqueue(e.FullPath, ChangeAction.Delete);
    }

    private void OnRenamed(object sender, RenamedEventArgs e)
    {
        // A rename becomes a delete of the old path plus an update of the new one, so no separate
        // rename step exists.
        Enqueue(e.OldFullPath, ChangeAction.Delete);
        Enqueue(e.FullPath, ChangeAction.Update);
    }

    private void Enqueue(string path, ChangeAction action)
    {
        var now = DateTime.UtcNow;
        _pending.AddOrUpdate(
            path,
            _ => new PendingChange(action, now),
            (_, existing) => new PendingChange(
                // The latest event's action wins, and any event refreshes the stamp.
                action,
                now));
    }

    /// <summary>
    /// async void, because a timer callback cannot be awaited. Every failure has to be caught here,
    /// since nothing else observes it.
    /// </summary>
    private async void FlushPending(object? state)
    {
        if (Interlocked.Exchange(ref _flushBusy, 1) == 1)
            return; // a flush is already running

        try
        {
            var cutoff = DateTime.UtcNow.AddMilliseconds(-QuietPeriodMs);

            // Drain events that have settled (no new writes for QuietPeriodMs) — this is the
            // debounce that stops a single save storm from hammering the index.
            var ready = new List<KeyValuePair<string, PendingChange>>();
            // Enumerating a ConcurrentDictionary while Enqueue writes is allowed. TryRemove hands
            // back the value current at removal, which may be newer than kv.Value.
            foreach (var kv in _pending)
            {
                if (ready.Count >= MaxApplyPerFlush)
                    break;
                // An entry refreshed after the cutoff check but before removal is taken anyway,
                // together with its newer action.
                if (kv.Value.Stamp <= cutoff && _pending.TryRemove(kv.Key, out var removed))
                    ready.Add(new KeyValuePair<string, PendingChange>(kv.Key, removed));
            }

            foreach (var kv in ready)
            {
                if (_disposed) return;

                try
                {
                    if (kv.Value.Action == ChangeAction.Delete)
                    {
                        await _indexer.RemoveAsync(kv.Key, CancellationToken.None);
                        // A removed folder also takes the files indexed under it.
                        _index.DeleteUnder(kv.Key);
                    }
                    else if (Directory.Exists(kv.Key))
                        await _indexer.IndexFolderAsync(kv.Key, null, CancellationToken.None);
                    // ProcessFileAsync reports failure by its result rather than by throwing; a
                    // file that still exists is queued again unless a newer event replaced it.
                    else if (await _indexer.ProcessFileAsync(kv.Key, CancellationToken.None) == SearchIndexer.FileOutcome.Failed
                             && File.Exists(kv.Key))
                        _pending.TryAdd(kv.Key, new PendingChange(kv.Value.Action, DateTime.UtcNow));
                }
                catch
                {
                    // A single file's hiccup must not stop the rest of the batch.
                    // The change is queued again unless a newer event has already replaced it.
                    _pending.TryAdd(kv.Key, new PendingChange(kv.Value.Action, DateTime.UtcNow));
                }
            }

            // Come back sooner while a backlog is still waiting.
            int due = _pending.IsEmpty ? FlushIntervalMs : FlushOverflowMs;
            try
            {
                // Setting due to 250 ms drains a 100-entry backlog in about four fast ticks, at 32
                // entries per tick.
                _flushTimer.Change(due, FlushIntervalMs);
            }
            catch
            {
                // Timer already disposed.
            }
        }
        finally
        {
            Interlocked.Exchange(ref _flushBusy, 0);
        }
    }

    public void Dispose()
    {
        // Set before the timers are disposed, so an in-flight flush stops at its next file.
        _disposed = true;
        try
        {
            _flushTimer?.Dispose();
        }
        catch
        {
        }
        try
        {
            _retryTimer?.Dispose();
        }
        catch
        {
        }
        lock (_lock)
        {
            foreach (var entry in _watchers.Values)
                DisposeWatcherLocked(entry);
            _watchers.Clear();
        }
    }

    private readonly record struct PendingChange(ChangeAction Action, DateTime Stamp);

    private sealed class WatcherEntry
    {
        public FileSystemWatcher? Watcher { get; set; }
    }

    public sealed record WatchedRootStatus(string Path, string State, bool IsPaused);

    private enum ChangeAction
    {
        Update = 0,
        Delete = 1,
    }
}
