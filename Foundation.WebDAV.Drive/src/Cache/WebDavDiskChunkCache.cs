using Foundation.DocStore;
using Foundation.WebDAV.Client;
using Foundation.RemoteDrive.Cache;
using Microsoft.Extensions.Logging;

namespace Foundation.WebDAV.Drive.Cache;

/// <summary>
/// Per-drive chunk cache for the WebDav backend. Backs the
/// Foundation.RemoteDrive.Cache shared IChunkCache port from a DocStore
/// metadata catalog and per-chunk blob files
/// under {CacheRoot}/chunks/{sha256(path)}/{offset}.bin.
/// </summary>
public sealed partial class WebDavDiskChunkCache : IChunkCache, IAsyncDisposable
{
    private readonly WebDavDriveOptions _opts;
    private readonly WebDavClient _client;
    private readonly ILogger<WebDavDiskChunkCache>? _log;

    private ChunkCatalog _catalog = null!;
    private string _chunksRoot = null!;
    private long _totalBytes;                                  // updated via Interlocked
    /// <summary>
    /// Zero ticks maps to 0001-01-01 UTC, so before the first read the prefetcher sees the last
    /// foreground activity as long ago.
    /// </summary>
    private long _lastForegroundReadAtUtcTicks;                // 0 == never; updated via Interlocked
    private int _disposed;

    /// <summary>
    /// UTC time of the most recent foreground chunk read. Initial value
    /// is far in the past so the prefetcher proceeds before the user
    /// has done anything.
    /// </summary>
    public DateTime LastForegroundReadUtc => new(Interlocked.Read(ref _lastForegroundReadAtUtcTicks), DateTimeKind.Utc);

    public WebDavDiskChunkCache(
        WebDavDriveOptions opts, WebDavClient client, ILogger<WebDavDiskChunkCache>? log = null)
    {
        _opts = opts;
        _client = client;
        _log = log;
    }

    /// <summary>Initializes the catalog and computes the initial size.</summary>
    public async Task InitializeAsync(CancellationToken ct = default)
    {
        // Must run before any read, warm or invalidate. Until then _catalog and _chunksRoot are
        // null.
        _chunksRoot = Path.Combine(_opts.CacheRoot, "chunks");
        Directory.CreateDirectory(_chunksRoot);

        var factory = new IDBFactory(_opts.CacheRoot);
        var open = await factory.OpenAsync(
            "WebDavDrive.Chunks",
            version: 1,
            upgrade: async (db, oldVer, newVer) =>
            {
                // The schema is defined by ChunkCatalog.InitializeAsync, so the version-1 upgrade
                // callback has nothing to do.
                await Task.CompletedTask;
            }).ConfigureAwait(false);

        _catalog = new ChunkCatalog(open.Result);
        await _catalog.InitializeAsync().ConfigureAwait(false);

        long total = await _catalog.SumLengthsAsync(ct).ConfigureAwait(false);
        // Rebuilds the byte budget from catalog rows on every start, because the counter is only
        // kept in memory.
        _totalBytes = total;
        _log?.LogInformation("WebDavDiskChunkCache initialized at {Root}, {Bytes} bytes catalogued.",
            _chunksRoot, _totalBytes);
    }

    /// <summary>Tear down the catalog. Safe to call multiple times.</summary>
    public ValueTask DisposeAsync()
    {
        // The exchange makes disposal run once even when several callers race to dispose.
        if (Interlocked.Exchange(ref _disposed, 1) == 1) return ValueTask.CompletedTask;
        try { _catalog?.Dispose(); }
        catch (Exception ex) { _log?.LogDebug(ex, "WebDavDiskChunkCache: catalog dispose threw."); }
        _catalog = null!;

        // Drain any per-(key, offset) gate semaphores still cached — they
        // hold native handles (SemaphoreSlim wait handles) that the GC
        // finalizer will release if missed, but in deterministic-cleanup
        // contexts we'd rather close them here.
        lock (_gateLock)
        {
            foreach (var gate in _gates.Values)
            {
                try { gate.Dispose(); } catch { /* tolerate */ }
            }
            _gates.Clear();
            _gateRefs.Clear();
        }

        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Leaves out the etag, so fetches of different versions of the same offset, which share one
    /// blob path, share a gate.
    /// </summary>
    private readonly record struct ChunkKey(string Key, long Offset);

    private readonly Dictionary<ChunkKey, SemaphoreSlim> _gates = new();
    private readonly Dictionary<ChunkKey, int> _gateRefs = new();
    private readonly object _gateLock = new();
}
