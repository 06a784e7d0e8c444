namespace Foundation.RemoteDrive.Cache;

/// <summary>
/// Outcome of a pre-fetch request issued by <see cref="IChunkCache.WarmAsync"/>.
/// Used for scheduled cache hydration.
/// </summary>
public enum WarmResult
{
    /// <summary>
    /// The requested byte range was successfully downloaded and persisted to the local chunk cache.
    /// </summary>
    Warmed,

    /// <summary>The requested byte range was already present in the local chunk cache.</summary>
    AlreadyCached,

    /// <summary>Warming would exceed the configured offline-cache quota.</summary>
    BudgetExceeded,

    /// <summary>The host is offline and cannot reach the remote store.</summary>
    Offline,

    /// <summary>The download failed; see diagnostic logs for the underlying cause.</summary>
    Failed,
}

/// <summary>
/// Byte-range chunk cache.
///
/// All methods are async-first and never block the caller, so the FUSE/WinFSP
/// callback threads return immediately.
/// </summary>
public interface IChunkCache : IAsyncDisposable
{
    /// <summary>
    /// One-shot warm-up of the cache state.
    /// Idempotent — calling more than once is harmless.
    /// </summary>
    Task InitializeAsync(CancellationToken ct = default);

    /// <summary>
    /// Returns bytes for the given range. If the cached
    /// etag doesn't match <paramref name="currentEtag"/>, the cache is invalidated
    /// and refetched. The supplied <paramref name="buffer"/> must address at least
    /// <paramref name="length"/> writable, pinned bytes for the duration of the call.
    /// </summary>
    Task<int> ReadAsync(
        string key, string? currentEtag,
        long offset, int length,
        nint buffer,
        CancellationToken ct = default);

    /// <summary>
    /// Pre-fetch a contiguous byte range into the cache.
    ///
    /// Callers may not request a warm that would push the on-disk footprint past
    /// the configured budget.
    /// </summary>
    /// <param name="key">Remote key/path.</param>
    /// <param name="currentEtag">Latest remote etag, or null to skip the etag pin check.</param>
    /// <param name="offset">Byte offset within the file.</param>
    /// <param name="length">Number of bytes to pre-fetch.</param>
    Task<WarmResult> WarmAsync(
        string key, string? currentEtag,
        long offset, int length,
        CancellationToken ct = default);

    /// <summary>
    /// Drop the cached state for a key. Marked async
    /// so the caller never has to <c>.GetAwaiter().GetResult()</c>.
    /// </summary>
    Task InvalidateAsync(string key, CancellationToken ct = default);

    /// <summary>
    /// Current cached byte total across the whole chunk cache.
    /// </summary>
    Task<long> GetSizeBytesAsync(CancellationToken ct = default);

    /// <summary>
    /// UTC timestamp of the most recent foreground user read served via
    /// <see cref="ReadAsync"/>; not updated by background warm-up traffic.
    /// </summary>
    DateTime LastForegroundReadUtc { get; }
}
