using Foundation.RemoteDrive.Cache;

namespace Foundation.S3.Drive.WriteBack;

/// <summary>
/// Wraps an inner <see cref="IMetadataCache"/> and routes the four
/// DirtyWrite* operations to the host-owned <see cref="FileDirtyWriteQueue"/>.
/// Everything else passes through.
///
/// EnqueueDirtyAsync hands the record to the queue synchronously BEFORE
/// it returns, so the caller's WriteFile is only acknowledged once the
/// queue has the dirty record.
/// </summary>
public sealed class PersistentDirtyQueueMetadataCache : IMetadataCache, IAsyncDisposable
{
    private readonly IMetadataCache _inner;
    private readonly FileDirtyWriteQueue _queue;

    /// <param name="inner">Underlying metadata cache; every metadata/negative-cache op other than the four queue ops is delegated to it verbatim.</param>
    /// <param name="queue">Host-owned persistent dirty queue that backs <see cref="EnqueueDirtyAsync"/>/<see cref="ListDirtyAsync"/>/<see cref="MarkDirtyCompleteAsync"/>/<see cref="MarkDirtyFailedAsync"/>.</param>
    public PersistentDirtyQueueMetadataCache(IMetadataCache inner, FileDirtyWriteQueue queue)
    {
        _inner = inner ?? throw new ArgumentNullException(nameof(inner));
        _queue = queue ?? throw new ArgumentNullException(nameof(queue));
    }

    /// <summary>Delegates to the inner cache's initialization.</summary>
    public Task InitializeAsync(CancellationToken ct = default) => _inner.InitializeAsync(ct);

    /// <summary>Delegates to the inner cache's metadata read.</summary>
    public Task<InodeRecord?> TryGetAsync(string key, CancellationToken ct = default)
        => _inner.TryGetAsync(key, ct);

    /// <summary>Delegates to the inner cache's metadata upsert.</summary>
    public Task UpsertAsync(InodeRecord inode, CancellationToken ct = default)
        => _inner.UpsertAsync(inode, ct);

    /// <summary>Delegates to the inner cache's metadata delete.</summary>
    public Task DeleteAsync(string key, CancellationToken ct = default)
        => _inner.DeleteAsync(key, ct);

    /// <summary>Delegates to the inner cache's child-listing read.</summary>
    public Task<IReadOnlyList<InodeRecord>> ListChildrenAsync(string parentPrefix, CancellationToken ct = default)
        => _inner.ListChildrenAsync(parentPrefix, ct);

    /// <summary>Delegates to the inner cache's negative-cache read.</summary>
    public Task<bool> IsNegativelyCachedAsync(string key, CancellationToken ct = default)
        => _inner.IsNegativelyCachedAsync(key, ct);

    /// <summary>Delegates to the inner cache's negative-cache write.</summary>
    public Task MarkNegativeAsync(string key, CancellationToken ct = default)
        => _inner.MarkNegativeAsync(key, ct);

    /// <summary>Delegates to the inner cache's negative-cache clear.</summary>
    public Task ClearNegativeAsync(string key, CancellationToken ct = default)
        => _inner.ClearNegativeAsync(key, ct);

    /// <summary>
    /// Hands the record synchronously to the host-owned queue BEFORE
    /// returning. The inner cache is intentionally not consulted here.
    /// </summary>
    public Task EnqueueDirtyAsync(DirtyWriteRecord record, CancellationToken ct = default)
    {
        // Enqueue synchronously — the host's WriteFile must return
        // "committed to the queue" before the caller sees success.
        _queue.Enqueue(record);
        // The record is already in the queue at this point, so the returned task is complete. Any
        // exception from Enqueue is thrown synchronously to the caller instead of being carried by
        // the task.
        return Task.CompletedTask;
    }

    /// <summary>Snapshot of the dirty records held by the host-owned queue.</summary>
    public Task<IReadOnlyList<DirtyWriteRecord>> ListDirtyAsync(CancellationToken ct = default)
        => Task.FromResult(_queue.List());

    /// <summary>Marks a dirty record complete in the host-owned queue.</summary>
    public Task MarkDirtyCompleteAsync(long id, CancellationToken ct = default)
    {
        // This completes synchronously and ignores the token. The inner cache is not told, so its
        // dirty state, if any, is never updated by this wrapper.
        _queue.MarkComplete(id);
        return Task.CompletedTask;
    }

    /// <summary>Records a failed-drain reason on a dirty record in the host-owned queue.</summary>
    public Task MarkDirtyFailedAsync(long id, string error, CancellationToken ct = default)
    {
        // The error text goes to the queue as given. Whether the record is kept or retried is
        // decided by the queue.
        _queue.MarkFailed(id, error);
        return Task.CompletedTask;
    }

    /// <summary>Disposes the host-owned queue first, then the inner cache.</summary>
    public async ValueTask DisposeAsync()
    {
        // The queue is disposed before the inner cache, so no queue operation can still be running
        // against a disposed inner cache. The cast requires the inner cache to implement
        // IAsyncDisposable; this wrapper also disposes the queue, even though the host created it.
        _queue.Dispose();
        await ((IAsyncDisposable)_inner).DisposeAsync().ConfigureAwait(false);
    }
}
