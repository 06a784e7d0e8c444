using System.Collections.Concurrent;

namespace Foundation.RemoteDrive.Cache;

/// <summary>
/// Zero-touch, thread-safe, in-memory <see cref="IMetadataCache"/> backend.
///
/// Every operation is O(1) (or O(children) for the prefix listing) with no disk IO
/// and no <c>.GetAwaiter().GetResult()</c>, so the WinFSP/FUSE callback threat-model
/// notes are trivially satisfied. State lives only for the lifetime of the process,
/// so <see cref="InitializeAsync"/> is a no-op and there is nothing to dispose.
///
/// Use it for tests, the dev harness, or a headless tray-less host where persistence
/// is unnecessary.
/// </summary>
public sealed class InMemoryMetadataCache : IMetadataCache
{
    /// <summary>
    /// Lifetime added to DateTime.UtcNow when a key is marked negative; zero or negative makes
    /// every mark expire at once.
    /// </summary>
    private readonly TimeSpan _negativeTtl;

    /// <summary>
    /// Incremented before use, so the first assigned id is 1 and 0 stays free to mean "not yet
    /// assigned".
    /// </summary>
    private long _nextInodeId;
    private long _nextDirtyId;

    private readonly ConcurrentDictionary<string, InodeRecord> _byKey =
        new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, DateTime> _negatives =
        new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<long, DirtyWriteRecord> _dirty = new();

    public InMemoryMetadataCache(TimeSpan negativeTtl)
    {
        _negativeTtl = negativeTtl;
    }

    public Task InitializeAsync(CancellationToken ct = default) => Task.CompletedTask;

    public Task<InodeRecord?> TryGetAsync(string key, CancellationToken ct = default)
    {
        // A null key maps to the empty-string slot, the same slot every other method uses for
        // null.
        _byKey.TryGetValue(key ?? string.Empty, out var record);
        return Task.FromResult(record);
    }

    public Task UpsertAsync(InodeRecord inode, CancellationToken ct = default)
    {
        if (inode is null) throw new ArgumentNullException(nameof(inode));

        // Only records without an id get one; re-upserting a stored record keeps its id.
        if (inode.Id == 0)
            inode.Id = Interlocked.Increment(ref _nextInodeId);

        // Stores the caller's instance by reference, so later edits to that object show up in the
        // cache.
        _byKey[inode.Key ?? string.Empty] = inode;

        // A successful upsert supersedes any prior negative entry.
        _negatives.TryRemove(inode.Key ?? string.Empty, out _);
        return Task.CompletedTask;
    }

    public Task DeleteAsync(string key, CancellationToken ct = default)
    {
        _byKey.TryRemove(key ?? string.Empty, out _);
        return Task.CompletedTask;
    }

    public Task<IReadOnlyList<InodeRecord>> ListChildrenAsync(
        string parentPrefix, CancellationToken ct = default)
    {
        var prefix = parentPrefix ?? string.Empty;

        // Full scan filter by ParentPrefix. O(n) over the cache, which is acceptable
        // for an in-memory backend and keeps the data model trivially inspectable.
        var children = _byKey.Values
            .Where(i => string.Equals(i.ParentPrefix, prefix, StringComparison.Ordinal))
            .ToList();

        return Task.FromResult<IReadOnlyList<InodeRecord>>(children);
    }

    public Task<bool> IsNegativelyCachedAsync(string key, CancellationToken ct = default)
    {
        var k = key ?? string.Empty;
        if (!_negatives.TryGetValue(k, out var expires))
            return Task.FromResult(false);

        // An expired entry is removed lazily here on read; entries never read again stay in the
        // dictionary.
        if (expires <= DateTime.UtcNow)
        {
            _negatives.TryRemove(new KeyValuePair<string, DateTime>(k, expires));
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }

    public Task MarkNegativeAsync(string key, CancellationToken ct = default)
    {
        // Re-marking an existing key pushes its expiry forward rather than keeping the first
        // deadline.
        _negatives[key ?? string.Empty] = DateTime.UtcNow + _negativeTtl;
        return Task.CompletedTask;
    }

    public Task ClearNegativeAsync(string key, CancellationToken ct = default)
    {
        _negatives.TryRemove(key ?? string.Empty, out _);
        return Task.CompletedTask;
    }

    public Task EnqueueDirtyAsync(DirtyWriteRecord record, CancellationToken ct = default)
    {
        if (record is null) throw new ArgumentNullException(nameof(record));

        // Any id the caller set is overwritten, so re-enqueuing the same object gives it a fresh
        // id and can leave the old entry in place.
        record.Id = Interlocked.Increment(ref _nextDirtyId);
        _dirty[record.Id] = record;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Ordered by <see cref="DirtyWriteRecord.EnqueuedUtc"/> ascending so the drain
    /// prioritises the oldest pending writes.
    /// </summary>
    public Task<IReadOnlyList<DirtyWriteRecord>> ListDirtyAsync(
        CancellationToken ct = default)
    {
        // Sorts a snapshot of the values; writes enqueued during the sort may be missing from the
        // list.
        var ordered = _dirty.Values
            .OrderBy(d => d.EnqueuedUtc)
            .ToList();
        return Task.FromResult<IReadOnlyList<DirtyWriteRecord>>(ordered);
    }

    public Task MarkDirtyCompleteAsync(long id, CancellationToken ct = default)
    {
        _dirty.TryRemove(id, out _);
        return Task.CompletedTask;
    }

    public Task MarkDirtyFailedAsync(long id, string error, CancellationToken ct = default)
    {
        // Unknown or already-completed ids are ignored without error.
        if (_dirty.TryGetValue(id, out var record))
        {
            record.Attempts++;
            record.LastError = error;
        }
        return Task.CompletedTask;
    }

    public ValueTask DisposeAsync() => ValueTask.CompletedTask;
}
