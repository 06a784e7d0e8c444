namespace Foundation.RemoteDrive.Cache;

/// <summary>
/// Asynchronous metadata cache (inode cache + negative/dirty queues),
/// so enumerations hit memory/disk rather than the network. All callers in the
/// file-system classes must use the async variants — the synchronous FileSystemBase
/// methods may not block on network round-trips or call .GetAwaiter().GetResult().
/// </summary>
public interface IMetadataCache : IAsyncDisposable
{
    /// <summary>
    /// Prepare the backing store. Idempotent.
    /// </summary>
    Task InitializeAsync(CancellationToken ct = default);

    /// <summary>Return the cached entry for <paramref name="key"/>, or null.</summary>
    Task<InodeRecord?> TryGetAsync(string key, CancellationToken ct = default);

    /// <summary>Insert or update a cached entry.</summary>
    Task UpsertAsync(InodeRecord inode, CancellationToken ct = default);

    /// <summary>Delete the cached entry for <paramref name="key"/>.</summary>
    Task DeleteAsync(string key, CancellationToken ct = default);

    /// <summary>
    /// Enumerate all the cached entries in <paramref name="parentPrefix"/>.
    /// </summary>
    Task<IReadOnlyList<InodeRecord>> ListChildrenAsync(
        string parentPrefix, CancellationToken ct = default);

    /// <summary>Returns true if the key is known non-existent (hot 404).</summary>
    Task<bool> IsNegativelyCachedAsync(string key, CancellationToken ct = default);

    /// <summary>Mark <paramref name="key"/> as definitely non-existent.</summary>
    Task MarkNegativeAsync(string key, CancellationToken ct = default);

    /// <summary>Clear a negative-cache entry (key now exists).</summary>
    Task ClearNegativeAsync(string key, CancellationToken ct = default);

    /// <summary>Enqueue a pending write for offline drain.</summary>
    Task EnqueueDirtyAsync(DirtyWriteRecord record, CancellationToken ct = default);

    /// <summary>List pending dirty writes, oldest first.</summary>
    Task<IReadOnlyList<DirtyWriteRecord>> ListDirtyAsync(CancellationToken ct = default);

    /// <summary>Mark a dirty record complete (success).</summary>
    Task MarkDirtyCompleteAsync(long id, CancellationToken ct = default);

    /// <summary>Increment failure count and record last error.</summary>
    Task MarkDirtyFailedAsync(long id, string error, CancellationToken ct = default);
}
