/*
 * Serves byte-range reads of remote WebDAV files from chunk-aligned byte arrays held in memory,
 * fetching each missing chunk with one ranged GET. ReadAsync walks the chunks that overlap a
 * request and copies them into an unmanaged buffer. WarmAsync prefetches a single chunk without
 * touching the foreground-read timestamp, and InvalidateAsync drops the cached chunks of a key.
 * One global semaphore guards the chunk map, the byte total and the gate maps. A reference-counted
 * semaphore per chunk key makes concurrent misses on the same chunk wait for one fetch rather than
 * each issuing their own. Only the read path evicts, oldest access first, once the total exceeds
 * the configured budget.
 */
using System.Runtime.InteropServices;
using Foundation.RemoteDrive.Cache;
using Foundation.WebDAV.Client;
using Microsoft.Extensions.Logging;

namespace Foundation.WebDAV.Drive.Cache;

public sealed class WebDavInMemoryChunkCache : IChunkCache, IAsyncDisposable
{
    /// <summary>
    /// One cached chunk; LastAccessUtc is refreshed on every hit and is the order eviction uses.
    /// </summary>
    private sealed class CachedChunk
    {
        public byte[] Bytes { get; set; } = null!;
        public DateTime LastAccessUtc { get; set; }
    }

    private readonly WebDavDriveOptions _opts;
    private readonly WebDavClient _client;
    private readonly ILogger<WebDavInMemoryChunkCache>? _log;
    /// <summary>
    /// Guards _chunks, _gates, _gateRefs and every write to _totalBytes; it is held only for short
    /// map updates, never across a network fetch.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);
    private readonly Dictionary<ChunkKey, CachedChunk> _chunks = new();
    /// <summary>
    /// Per-chunk semaphores that serialize fetching one chunk; an entry exists only while some
    /// caller holds a reference counted in _gateRefs.
    /// </summary>
    private readonly Dictionary<ChunkKey, SemaphoreSlim> _gates = new();
    /// <summary>
    /// Number of callers that obtained the gate through GetGateAsync and have not yet passed it to
    /// ReleaseGate.
    /// </summary>
    private readonly Dictionary<ChunkKey, int> _gateRefs = new();
    private long _totalBytes = 0;
    /// <summary>
    /// Kept as ticks so it can be written and read atomically with Interlocked without taking
    /// _lock; only ReadAsync updates it.
    /// </summary>
    private long _lastForegroundReadAtUtcTicks;
    /// <summary>
    /// 0 until DisposeAsync first runs, then 1, so later disposals return at once.
    /// </summary>
    private int _disposed;

    public DateTime LastForegroundReadUtc =>
        new DateTime(Interlocked.Read(ref _lastForegroundReadAtUtcTicks), DateTimeKind.Utc);

    public WebDavInMemoryChunkCache(
        WebDavDriveOptions opts,
        WebDavClient client,
        ILogger<WebDavInMemoryChunkCache>? log = null)
    {
        _opts = opts;
        _client = client;
        _log = log;
    }

    public Task InitializeAsync(CancellationToken ct = default)
        => Task.CompletedTask;

    public async Task<int> ReadAsync(
        string key,
        string currentEtag,
        long offset,
        int length,
        IntPtr buffer,
        CancellationToken ct = default)
    {
        // Stamped before the length check, so even a zero-length read counts as foreground
        // activity.
        Interlocked.Exchange(ref _lastForegroundReadAtUtcTicks, DateTime.UtcNow.Ticks);

        if (length <= 0) return 0;

        int chunkSize = _opts.ChunkSize;
        int totalCopied = 0;
        long lastByteExclusive = offset + length;

        // Iterate chunks that overlap [offset, offset+length).
        for (long chunkStart = (offset / chunkSize) * chunkSize;
             chunkStart < lastByteExclusive;
             chunkStart += chunkSize)
        {
            // Chunk starts are aligned down to a multiple of ChunkSize. With ChunkSize 100, offset
            // 250 and length 120, the loop visits chunk 200 and chunk 300. The first gives bytes
            // 250..299: 50 bytes, taken from offset 50 in the chunk. The second gives bytes
            // 300..369: 70 bytes, written at buffer offset 50. The call returns 120.
            byte[]? chunk = await GetOrFaultChunkAsync(key, currentEtag, chunkStart, ct).ConfigureAwait(false);
            // A null chunk (etag mismatch during the fetch) or an empty one (range past end of
            // file) ends the read, and only the bytes already copied are counted.
            if (chunk is null || chunk.Length == 0)
            {
                break;
            }

            // Compute overlap [chunkStart, chunkStart+chunk.Length) ∩ [offset, offset+length)
            long overlapStart = Math.Max(offset, chunkStart);
            long overlapEnd = Math.Min(lastByteExclusive, chunkStart + chunk.Length);
            int overlapLen = (int)(overlapEnd - overlapStart);

            // Overlap is zero or negative when a short last chunk ends before offset, e.g. a
            // 30-byte chunk at 300 with offset 340.
            if (overlapLen <= 0) break;

            int offsetInChunk = (int)(overlapStart - chunkStart);
            int offsetInBuffer = totalCopied;

            // Copies straight into the caller's unmanaged memory, which must have room for at
            // least length bytes.
            Marshal.Copy(chunk, offsetInChunk, buffer + offsetInBuffer, overlapLen);
            totalCopied += overlapLen;

            // If we hit a partial chunk (last chunk of file), stop.
            if (chunk.Length < chunkSize) break;
        }

        // A short count means end of file: for a 330-byte file the example read gets 30 bytes from
        // chunk 300, stops on the partial chunk and returns 80.
        return totalCopied;
    }

    public async Task<WarmResult> WarmAsync(
        string key,
        string currentEtag,
        long offset,
        int length,
        CancellationToken ct = default)
    {
        // Zero or negative lengths report AlreadyCached so the warmer does nothing.
        if (length <= 0) return WarmResult.AlreadyCached;

        int chunkSize = _opts.ChunkSize;
        long chunkStart = (offset / chunkSize) * chunkSize;

        // Only the chunk containing offset is warmed; length matters only in being positive, so
        // one call warms at most one chunk.
        var ck = new ChunkKey(key, currentEtag, chunkStart);

        // Fast path: already cached.
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Checked before any gate is created, so an already-cached chunk costs one lock round
            // trip.
            if (_chunks.ContainsKey(ck)) return WarmResult.AlreadyCached;
            // Budget is checked against a full chunk because the real size is unknown before
            // fetching; the warm path does not evict, so it declines instead of making room.
            if (_totalBytes + chunkSize > _opts.MaxChunkCacheBytes)
            {
                return WarmResult.BudgetExceeded;
            }
        }
        finally
        {
            _lock.Release();
        }

        // The reference taken here must go back through ReleaseGate exactly once: in the catch if
        // waiting throws (e.g. on cancellation), otherwise in the outer finally.
        var gate = await GetGateAsync(ck, ct).ConfigureAwait(false);
        try { await gate.WaitAsync(ct).ConfigureAwait(false); }
        catch { ReleaseGate(ck); throw; }
        try
        {
            await _lock.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                // Repeated after the gate is held because a concurrent reader or warmer may have
                // stored the chunk while this call waited.
                if (_chunks.ContainsKey(ck)) return WarmResult.AlreadyCached;
                if (_totalBytes + chunkSize > _opts.MaxChunkCacheBytes)
                {
                    return WarmResult.BudgetExceeded;
                }
            }
            finally
            {
                _lock.Release();
            }

            byte[]? bytes;
            try
            {
                bytes = await FetchChunkAsync(key, currentEtag, chunkStart, ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Fetch errors are swallowed and reported as Failed here, whereas ReadAsync lets
                // them propagate.
                _log?.LogDebug(ex, "WarmAsync fetch failed for {Key}@{Offset}", key, chunkStart);
                return WarmResult.Failed;
            }

            // null means the server rejected the request on an etag mismatch.
            if (bytes is null) return WarmResult.Failed;
            // An empty body means the offset is at or past end of file. Nothing is cached, and the
            // result is reported as Warmed.
            if (bytes.Length == 0) return WarmResult.Warmed;

            await _lock.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                // Stored without calling EvictIfOverBudget_NoLock; on this path the earlier budget
                // checks are the only limit.
                _chunks[ck] = new CachedChunk { Bytes = bytes, LastAccessUtc = DateTime.UtcNow };
                _totalBytes += bytes.Length;
            }
            finally
            {
                _lock.Release();
            }

            return WarmResult.Warmed;
        }
        finally
        {
            gate.Release();
            ReleaseGate(ck);
        }
    }

    public async Task InvalidateAsync(string key, CancellationToken ct = default)
    {
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Matches on the path alone, so chunks for every etag and offset of the key go; the
            // keys are copied to a list first because the dictionary cannot change while it is
            // enumerated.
            var keysToRemove = _chunks.Keys.Where(k => k.Key == key).ToList();
            foreach (var k in keysToRemove)
            {
                _totalBytes -= _chunks[k].Bytes.Length;
                _chunks.Remove(k);
            }
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// Read atomically without taking _lock, so an insert or eviction running at the same moment
    /// may or may not be reflected.
    /// </summary>
    public Task<long> GetSizeBytesAsync(CancellationToken ct = default)
        => Task.FromResult(Interlocked.Read(ref _totalBytes));

    // ----------------------------------------------------------------
    // Internal helpers
    // ----------------------------------------------------------------

    /// <summary>
    /// Returns the chunk bytes if cached (touching LastAccessUtc). On miss,
    /// serializes the fetch via the per-chunk gate so concurrent readers for
    /// the same chunk collapse to one HTTP GET.
    /// </summary>
    private async Task<byte[]?> GetOrFaultChunkAsync(
        string key, string etag, long chunkStart, CancellationToken ct)
    {
        // The etag is part of the key, so once a file's etag changes its old chunks are never hit
        // again; they stay until InvalidateAsync or eviction removes them.
        var ck = new ChunkKey(key, etag, chunkStart);

        // Fast path: cache hit
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            if (_chunks.TryGetValue(ck, out var hit))
            {
                hit.LastAccessUtc = DateTime.UtcNow;
                return hit.Bytes;
            }
        }
        finally
        {
            _lock.Release();
        }

        // Slow path: fetch under per-chunk gate.
        var gate = await GetGateAsync(ck, ct).ConfigureAwait(false);
        try { await gate.WaitAsync(ct).ConfigureAwait(false); }
        catch { ReleaseGate(ck); throw; }
        try
        {
            // Re-check after gate acquired (another caller may have filled it).
            await _lock.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                if (_chunks.TryGetValue(ck, out var hit))
                {
                    hit.LastAccessUtc = DateTime.UtcNow;
                    return hit.Bytes;
                }
            }
            finally
            {
                _lock.Release();
            }

            // Actually fetch.
            byte[]? bytes = await FetchChunkAsync(key, etag, chunkStart, ct).ConfigureAwait(false);
            // A null result is not cached, so the next read asks the server again.
            if (bytes is null) return null;

            await _lock.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                _chunks[ck] = new CachedChunk { Bytes = bytes, LastAccessUtc = DateTime.UtcNow };
                _totalBytes += bytes.Length;
                // Eviction runs in the same lock section as the insert; the array returned to this
                // caller stays usable even if eviction removes its entry.
                EvictIfOverBudget_NoLock();
            }
            finally
            {
                _lock.Release();
            }

            return bytes;
        }
        finally
        {
            // The gate is released before ReleaseGate runs, and the last caller holding a
            // reference to it removes it from the map.
            gate.Release();
            ReleaseGate(ck);
        }
    }

    /// <summary>
    /// Issues an HTTP range-GET for the chunk and reads the full body into memory.
    /// </summary>
    private async Task<byte[]?> FetchChunkAsync(
        string key, string etag, long chunkStart, CancellationToken ct)
    {
        // The range end is inclusive: with ChunkSize 100 the chunk at 200 requests bytes 200..299,
        // and the server may return fewer for a file's last chunk.
        long end = chunkStart + _opts.ChunkSize - 1L;

        try
        {
            // An empty etag is passed to the client as null.
            using var response = await _client.GetAsync(
                key,
                chunkStart,
                end,
                string.IsNullOrEmpty(etag) ? null : etag,
                ct)
                .ConfigureAwait(false);

            using var stream = await response.Content.ReadAsStreamAsync(ct).ConfigureAwait(false);
            using var ms = new MemoryStream();
            await stream.CopyToAsync(ms, ct).ConfigureAwait(false);
            // The whole body is buffered, so a chunk occupies as many bytes as the server
            // returned.
            return ms.ToArray();
        }
        catch (WebDavException ex) when (ex.StatusCode == System.Net.HttpStatusCode.RequestedRangeNotSatisfiable)
        {
            // Requesting past EOF — return empty.
            return Array.Empty<byte>();
        }
        catch (WebDavPreconditionFailedException)
        {
            // Etag mismatch — server changed mid-chunk-fetch; treat as stale.
            _log?.LogDebug("Etag mismatch on chunk fetch for {Key}@{Offset}", key, chunkStart);
            return null;
        }
    }

    /// <summary>
    /// Creates the gate on first use and counts one more reference; both maps change under _lock,
    /// so a gate cannot be removed between lookup and increment.
    /// </summary>
    private async Task<SemaphoreSlim> GetGateAsync(ChunkKey ck, CancellationToken ct)
    {
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            if (!_gates.TryGetValue(ck, out var gate))
            {
                gate = new SemaphoreSlim(1, 1);
                _gates[ck] = gate;
            }
            _gateRefs[ck] = _gateRefs.TryGetValue(ck, out var refs) ? refs + 1 : 1;
            return gate;
        }
        finally
        {
            _lock.Release();
        }
    }

    private void ReleaseGate(ChunkKey ck)
    {
        _lock.Wait();
        try
        {
            // If the gate has no other users, remove it from the dict to avoid leaks.
            if (_gateRefs.TryGetValue(ck, out var refs) && refs > 1)
            {
                _gateRefs[ck] = refs - 1;
            }
            else
            {
                // Reached when the count is 1 or absent; with three holders the count goes 3, 2, 1
                // and the third call removes the gate and its count.
                _gates.Remove(ck);
                _gateRefs.Remove(ck);
            }
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>LRU eviction. Called only inside GetOrFaultChunkAsync
    /// after inserting a newly-fetched chunk via the cold path.
    /// Must be called with _lock held.</summary>
    private void EvictIfOverBudget_NoLock()
    {
        // With a budget of 250 and three 100-byte chunks the total is 300, so only the least
        // recently accessed chunk is removed, leaving 200.
        if (_totalBytes <= _opts.MaxChunkCacheBytes) return;

        // A snapshot list is taken because entries are removed from _chunks inside the loop.
        var sorted = _chunks
            .OrderBy(kv => kv.Value.LastAccessUtc)
            .ToList();

        for (int i = 0; _totalBytes > _opts.MaxChunkCacheBytes && i < sorted.Count; i++)
        {
            var key = sorted[i].Key;
            _totalBytes -= sorted[i].Value.Bytes.Length;
            _chunks.Remove(key);
        }
    }

    /// <summary>
    /// Value equality over path, etag and chunk start is what the three dictionaries key on.
    /// </summary>
    private readonly record struct ChunkKey(string Key, string Etag, long Offset);

    // ----------------------------------------------------------------
    // Dispose
    // ----------------------------------------------------------------

    public ValueTask DisposeAsync()
    {
        // Only the first call gets past this exchange.
        if (Interlocked.Exchange(ref _disposed, 1) == 1)
            return ValueTask.CompletedTask;

        // Exceptions are ignored so one failing semaphore does not stop the others being disposed;
        // cached chunk arrays are left in _chunks.
        try { _lock.Dispose(); } catch { }
        foreach (var gate in _gates.Values)
        {
            try { gate.Dispose(); } catch { }
        }
        _gates.Clear();
        return ValueTask.CompletedTask;
    }
}
