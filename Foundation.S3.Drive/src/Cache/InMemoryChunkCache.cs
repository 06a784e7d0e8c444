using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Foundation.RemoteDrive.Cache;
using Foundation.S3.Drive;
using Foundation.S3.Models;

namespace Foundation.S3.Drive.Cache;

/// <summary>
/// Byte-range chunk cache for S3 objects. Chunks are held as managed
/// byte arrays and copied straight into the caller's unmanaged buffer.
///
/// This is the v1 in-memory implementation: chunks live in-process for the
/// lifetime of the mount and are discarded on eviction or process exit. The
/// disk-backed implementation sits behind the same
/// <c>IChunkCache</c> interface.
/// </summary>
public sealed class InMemoryChunkCache : IChunkCache, IAsyncDisposable
{
    // Chunk-cache list mutation uses a per-(key,offset) SemaphoreSlim
    // gate. A single cache-wide gate would be
    // simpler but would serialize cache hits against miss-fetches in flight,
    // which is the most common access pattern. Per-chunk gates let parallel
    // reads of the same chunk hit-fan-out after the fetch completes.
    private readonly SemaphoreSlim _lock = new(1, 1);
    /// <summary>
    /// Keyed by object key, etag and chunk-aligned offset, so bytes fetched under one etag are
    /// never served for a request carrying another etag. Entries for the same key with older etags
    /// stay until eviction or InvalidateAsync.
    /// </summary>
    private readonly Dictionary<ChunkKey, CachedChunk> _chunks = new();
    /// <summary>
    /// One gate per chunk key, created on the first miss and dropped again once no holder is left.
    /// Both dictionaries are only touched while _lock is held.
    /// </summary>
    private readonly Dictionary<ChunkKey, SemaphoreSlim> _gates = new();
    private readonly S3DriveOptions _opts;
    private readonly S3Client _s3;
    private readonly ILogger<InMemoryChunkCache>? _log;
    /// <summary>
    /// Sum of the byte lengths of every chunk in _chunks. Every insert and remove changes it under
    /// _lock, so it always matches the dictionary's contents.
    /// </summary>
    private long _totalBytes;
    private long _lastForegroundReadAtUtcTicks;

    /// <summary>
    /// Wall-clock UTC time of the most recent
    /// <see cref="ReadAsync"/> call. The crawler reads this via
    /// <c>S3DriveService</c> to throttle warming when the user
    /// is actively reading. 0 (DateTime.MinValue) until the first
    /// foreground read of the mount.
    /// </summary>
    public DateTime LastForegroundReadUtc =>
        new(Interlocked.Read(ref _lastForegroundReadAtUtcTicks), DateTimeKind.Utc);

    public InMemoryChunkCache(S3DriveOptions opts, S3Client s3, ILogger<InMemoryChunkCache>? log = null)
    {
        _opts = opts;
        _s3 = s3;
        _log = log;
    }

    /// <summary>
    /// Nothing to load, because this cache starts empty on every mount.
    /// </summary>
    public Task InitializeAsync(CancellationToken ct = default) => Task.CompletedTask;

    public async Task<int> ReadAsync(string key, string currentEtag, long offset, int length, nint buffer, CancellationToken ct = default)
    {
        // Stamp the timestamp before doing the read. This call's
        // request order then has atomic-ordering relative to the
        // crawler's reader thread.
        Interlocked.Exchange(ref _lastForegroundReadAtUtcTicks, DateTime.UtcNow.Ticks);

        if (length <= 0) return 0;

        int chunkSize = _opts.ChunkSize;
        int totalCopied = 0;
        // Rounds the offset down to a chunk boundary. With ChunkSize 4096 and offset 10000, the
        // first chunk starts at 8192 and the copy begins at byte 1808 of that chunk.
        long firstChunkStart = (offset / chunkSize) * chunkSize;
        long lastByteExclusive = offset + length;

        // A read that straddles boundaries touches several chunks. Offset 4000 with length 200 and
        // ChunkSize 4096 reads chunk 0 for 96 bytes, then chunk 4096 for 104 bytes.
        for (long chunkStart = firstChunkStart; chunkStart < lastByteExclusive; chunkStart += chunkSize)
        {
            byte[]? chunkBytes = await GetOrFaultChunkAsync(key, currentEtag, chunkStart, ct).ConfigureAwait(false);
            if (chunkBytes is null || chunkBytes.Length == 0)
            {
                // Chunk fetch returned an empty-on-416 sentinel (caller's
                // offset is past EOF). Stop with whatever we have copied — for
                // the first chunk this means totalCopied == 0 and the shim
                // maps that to STATUS_END_OF_FILE.
                break;
            }

            // Compute the slice of this chunk we want, clipped to the
            // request's [offset, offset+length) range.
            long sliceStart = Math.Max(offset, chunkStart);
            // Clipping to the chunk's real length, not to ChunkSize, keeps a short final chunk
            // from being read past its end.
            long sliceEnd = Math.Min(lastByteExclusive, chunkStart + chunkBytes.Length);
            int sliceLen = (int)(sliceEnd - sliceStart);
            if (sliceLen <= 0) break;

            int indexInChunk = (int)(sliceStart - chunkStart);
            // totalCopied is the write position in the caller's buffer, so each slice follows the
            // previous one with no gap. The buffer must hold at least length bytes.
            Marshal.Copy(chunkBytes, indexInChunk, IntPtr.Add(buffer, totalCopied), sliceLen);
            totalCopied += sliceLen;

            // If the chunk we just consumed didn't reach chunkSize, we've
            // hit the object's EOF — nothing further to read.
            if (chunkBytes.Length < chunkSize) break;
        }

        return totalCopied;
    }

    public async Task<WarmResult> WarmAsync(string key, string currentEtag, long offset, int length, CancellationToken ct = default)
    {
        if (_opts.Offline) return WarmResult.Offline; // offline gate
        // A non-positive length counts as nothing to do, so no fetch is issued.
        if (length <= 0) return WarmResult.AlreadyCached;

        int chunkSize = _opts.ChunkSize;
        // Only the single chunk that contains offset is warmed, whatever length asks for.
        long chunkStart = (offset / chunkSize) * chunkSize;
        var ck = new ChunkKey(key, currentEtag, chunkStart);

        // Fast path: already cached. No network, no allocation beyond
        // entering the lock: if the chunk is already
        // in cache, WarmAsync returns 'already cached' without
        // network.
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            if (_chunks.ContainsKey(ck)) return WarmResult.AlreadyCached;

            // Cap-pause check for the background warmer — this
            // is the same cap an on-demand read would eventually
            // trigger eviction against; the warmer just refuses to
            // grow the cache over the line.
            if (_totalBytes + chunkSize > _opts.MaxChunkCacheBytes)
                return WarmResult.BudgetExceeded;
        }
        finally
        {
            _lock.Release();
        }

        // Auto-create the gate OUTSIDE the cache-wide lock window —
        // acquiring the per-chunk gate requires reentry into _lock
        // and we want lock-free reads right after the fetch.
        var gate = await GetGateAsync(ck, ct).ConfigureAwait(false);
        await gate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Double-checked under the cache lock — two warmers in flight
            // on the same key might both miss the fast-path above; the
            // second one wakes up here and finds the chunk the first one
            // just inserted, so it returns without re-fetching.
            await _lock.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                if (_chunks.ContainsKey(ck)) return WarmResult.AlreadyCached;
                // The cap is checked again because other writers may have grown the cache while
                // this call waited on the gate.
                if (_totalBytes + chunkSize > _opts.MaxChunkCacheBytes) return WarmResult.BudgetExceeded;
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
                _log?.LogDebug(ex, "WarmAsync fetch failed for {Key}@{Offset}", key, chunkStart);
                // The error is swallowed so that a background warm failure never surfaces as an
                // exception to the crawler.
                return WarmResult.Failed;
            }

            if (bytes is null) return WarmResult.Failed;
            // An empty array is FetchChunkAsync's past-EOF sentinel, and it is not stored.
            if (bytes.Length == 0) return WarmResult.Warmed; // 416 — past EOF, nothing to warm

            await _lock.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                // Unlike the foreground path, no eviction runs here. The cap checks above are what
                // keep warming within MaxChunkCacheBytes.
                if (_chunks.TryGetValue(ck, out var existing)) _totalBytes -= existing.Bytes.Length;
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
            // Must come after gate.Release, since ReleaseGate only removes a gate whose count is
            // back to 1.
            ReleaseGate(ck);
        }
    }

    public async Task InvalidateAsync(string key, CancellationToken ct = default)
    {
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Drop all chunks with this key regardless of etag.
            var stale = _chunks.Keys.Where(k => k.Key == key).ToList();
            foreach (var k in stale)
            {
                // Adjusts the byte total before the remove so the two stay in step.
                _totalBytes -= _chunks[k].Bytes.Length;
                _chunks.Remove(k);
            }
        }
        finally
        {
            _lock.Release();
        }
    }

    public Task<long> GetSizeBytesAsync(CancellationToken ct = default)
        => Task.FromResult(Interlocked.Read(ref _totalBytes));

    /* --- internals ------------------------------------------------------ */

    /// <summary>
    /// Returns the chunk's bytes if cached (touches LRU), otherwise fetches
    /// from S3 and installs the result. Concurrent misses on the same chunk
    /// collapse via the per-(key,offset) gate so we issue at most one GET.
    /// </summary>
    private async Task<byte[]?> GetOrFaultChunkAsync(string key, string etag, long chunkStart, CancellationToken ct)
    {
        var ck = new ChunkKey(key, etag, chunkStart);

        // Fast path.
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            if (_chunks.TryGetValue(ck, out var hit))
            {
                // Refreshes the timestamp that eviction orders by, so chunks that are read often
                // survive longer.
                hit.LastAccessUtc = DateTime.UtcNow;
                return hit.Bytes;
            }
        }
        finally
        {
            _lock.Release();
        }

        // Miss — take the per-chunk gate so a second concurrent reader
        // waits rather than issuing a duplicate GET.
        var gate = await GetGateAsync(ck, ct).ConfigureAwait(false);
        await gate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Double-checked locking: another reader may have filled the
            // chunk while we waited on the gate.
            await _lock.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                if (_chunks.TryGetValue(ck, out var raced))
                {
                    raced.LastAccessUtc = DateTime.UtcNow;
                    return raced.Bytes;
                }
            }
            finally
            {
                _lock.Release();
            }

            byte[]? bytes = await FetchChunkAsync(key, etag, chunkStart, ct).ConfigureAwait(false);
            // A null result is returned without being cached, so the next read retries the fetch.
            if (bytes is null) return null;

            await _lock.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                if (_chunks.TryGetValue(ck, out var existing)) _totalBytes -= existing.Bytes.Length;
                _chunks[ck] = new CachedChunk { Bytes = bytes, LastAccessUtc = DateTime.UtcNow };
                _totalBytes += bytes.Length;
                // Runs right after the insert, while _lock is still held. Being the newest entry,
                // the chunk just added is the last candidate for removal.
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
            gate.Release();
            // Opportunistic cleanup: remove the gate if no one else is
            // waiting on it. Cheap — bounded by chunks-fetched-in-flight.
            ReleaseGate(ck);
        }
    }

    /// <summary>
    /// Issues the GET-with-range call and copies the body into a
    /// right-sized byte[]. The body's length tells us how big it actually
    /// was — short by exactly the remainder of the object when we hit the
    /// last chunk.
    ///
    /// <para>
    /// When a newer version was pushed to S3, our cached etag is stale.
    /// The fetch passes <c>currentEtag</c> as an If-Match
    /// precondition; on 412, the precondition failure is rethrown so bytes
    /// of another version are never cached under this etag.
    /// </para>
    /// </summary>
    private async Task<byte[]?> FetchChunkAsync(string key, string etag, long chunkStart, CancellationToken ct)
    {
        // S3 ranges are inclusive. Chunk 8192 with ChunkSize 4096 requests bytes 8192 through
        // 12287.
        long rangeEnd = chunkStart + _opts.ChunkSize - 1; // inclusive

        // When the cache has a candidate etag from a prior reconcile, send it
        // as If-Match. On 412, rethrow so the caller can reconcile the new
        // etag. When the candidate is empty (cold-cache read with no
        // prior observation) skip the precondition entirely.
        try
        {
            return await FetchRangeAsync(key, etag, chunkStart, rangeEnd, ct).ConfigureAwait(false);
        }
        catch (S3Exception ex) when (ex.StatusCode == System.Net.HttpStatusCode.RequestedRangeNotSatisfiable)
        {
            // 416: range starts at or past EOF. Empty-sentinel return —
            // ReadAsync stops copying and returns totalCopied (maybe 0),
            // which the shim maps to "no more data."
            return Array.Empty<byte>();
        }
        catch (S3PreconditionFailedException)
        {
            _log?.LogDebug("If-Match precondition failed for {Key}@{Offset}; the object changed since this etag was observed.", key, chunkStart);
            throw;
        }
    }

    private async Task<byte[]> FetchRangeAsync(string key, string? etag, long chunkStart, long rangeEnd, CancellationToken ct)
    {
        // An empty etag is sent as null, so a cold read without a known etag carries no
        // precondition.
        using var resp = await _s3.GetObjectAsync(_opts.Bucket, key, chunkStart, rangeEnd, string.IsNullOrEmpty(etag) ? null : etag, null, ct)
            .ConfigureAwait(false);
        using var ms = new MemoryStream();

        // Optional: throttle the download body through a token-
        // bucket so a single big file doesn't saturate the user's
        // uplink. <c>MaxDownloadBytesPerSecond</c> nullable so the
        // default of "no throttling" is preserved for callers that
        // don't opt in.
        Stream src = _opts.MaxDownloadBytesPerSecond is { } bps && bps > 0
            ? new ThrottledStream(resp.Body, bps, true)
            : resp.Body;
        try
        {
            await src.CopyToAsync(ms, ct).ConfigureAwait(false);
        }
        finally
        {
            if (src is ThrottledStream ts) ts.Dispose();
        }
        // ToArray returns an array exactly as long as the body. That is how a short final chunk
        // shows up as a length below ChunkSize.
        return ms.ToArray();
    }

    private async Task<SemaphoreSlim> GetGateAsync(ChunkKey ck, CancellationToken ct)
    {
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            if (!_gates.TryGetValue(ck, out var gate))
            {
                gate = new SemaphoreSlim(1, 1);
                // Created under _lock, so two racing misses on the same key always receive the
                // same semaphore.
                _gates[ck] = gate;
            }
            return gate;
        }
        finally
        {
            _lock.Release();
        }
    }

    private void ReleaseGate(ChunkKey ck)
    {
        // Removing the gate is safe: any in-flight holder already incremented
        // its own reference to the SemaphoreSlim, so releasing here doesn't
        // affect them — only future arrivals will create a fresh gate.
        _lock.Wait();
        try
        {
            // CurrentCount 1 means no one holds the gate right now. A waiter that already obtained
            // this instance can still proceed on it after removal.
            if (_gates.TryGetValue(ck, out var gate) && gate.CurrentCount == 1)
            {
                _gates.Remove(ck);
            }
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>Caller holds <c>_lock</c>.</summary>
    private void EvictIfOverBudget_NoLock()
    {
        // Only called after an insert, so the loop below removes the oldest chunks first until the
        // total is back under the cap.
        if (_totalBytes <= _opts.MaxChunkCacheBytes) return;
        // LRU: collect (key, last-access) for every chunk and drop until
        // back under the cap. O(N log N) per eviction event; N is small
        // in v1. If this becomes a measurable hotspot the disk impl
        // moves to a ConcurrentLRU.
        var ordered = _chunks.OrderBy(kv => kv.Value.LastAccessUtc).ToList();
        // The bound on i stops the loop once every chunk is gone, even if the total is still above
        // the cap.
        for (int i = 0; _totalBytes > _opts.MaxChunkCacheBytes && i < ordered.Count; i++)
        {
            var k = ordered[i].Key;
            _totalBytes -= ordered[i].Value.Bytes.Length;
            _chunks.Remove(k);
        }
    }

    public ValueTask DisposeAsync()
    {
        // Dispose all in-memory state. Chunks live in the managed heap;
        // the GC will reclaim them at next collection — no unsafe memory
        // to free.
        try { _lock.Dispose(); } catch { /* ignore double-dispose */ }
        // Guards with a lock on _gates itself, not _lock, because _lock has already been disposed
        // above.
        lock (_gates)
        {
            foreach (var g in _gates.Values)
            {
                try { g.Dispose(); } catch { /* ignore */ }
            }
            _gates.Clear();
        }
        return ValueTask.CompletedTask;
    }

    private readonly record struct ChunkKey(string Key, string Etag, long Offset);

    private sealed class CachedChunk
    {
        public required byte[] Bytes { get; set; }
        public DateTime LastAccessUtc { get; set; }
    }
}
