/*
 * Serves byte-range reads of remote WebDAV resources by splitting each request into fixed-size
 * chunks. Each chunk is stored as a file on disk, with a catalog row recording its etag, length,
 * path and last access time. ReadAsync walks the chunks and calls GetOrFaultChunkAsync, which
 * returns the cached blob when the etag matches and the file exists; otherwise it fetches the
 * chunk under a per-(key, offset) gate and stores it. WarmAsync fills one chunk ahead of need and
 * refuses when the budget would be exceeded, rather than evicting. _totalBytes is shared by every
 * path and adjusted with Interlocked on each add, replace and delete, and EvictOldestAsync trims
 * it back to MaxChunkCacheBytes.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Foundation.DocStore;
using Foundation.WebDAV.Client;
using Microsoft.Extensions.Logging;
using Foundation.RemoteDrive.Cache;

namespace Foundation.WebDAV.Drive.Cache;

/// <summary>
/// Disk-backed byte-range cache for the read-side. Each cached chunk is a
/// per-chunk file under {CacheRoot}/chunks/{keyHash}/{offset}.bin plus a
/// catalog row keyed by (Key, Offset) with the chunk's LastAccessUtc for
/// LRU eviction.
/// </summary>
public sealed partial class WebDavDiskChunkCache
{
    /// <summary>
    /// Copies up to length bytes starting at offset into the unmanaged buffer and returns the count
    /// copied. The count is short at end of file or when a chunk comes back null. Example with
    /// ChunkSize 4096, offset 5000 and length 6000: the loop visits chunks 4096 and 8192. From the
    /// first it copies 3192 bytes starting 904 bytes in, and from the second 2808 bytes starting at
    /// 0, for 6000 in total.
    /// </summary>
    public async Task<int> ReadAsync(
        string              key,
        string              currentEtag,
        long                offset,
        int                 length,
        nint                buffer,
        CancellationToken ct = default)
    {
        // Stamped before the length check, so even an empty read counts as foreground activity in
        // LastForegroundReadUtc.
        Interlocked.Exchange(ref _lastForegroundReadAtUtcTicks, DateTime.UtcNow.Ticks);

        if (length <= 0) return 0;

        int chunkSize = _opts.ChunkSize;
        int totalCopied = 0;

        // Read in chunk-sized boundaries.
        long firstChunkStart = (offset / chunkSize) * chunkSize;
        long lastByteExclusive = offset + length;

        for (long chunkStart = firstChunkStart;
             chunkStart < lastByteExclusive;
             chunkStart += chunkSize)
        {
            byte[] chunk = await GetOrFaultChunkAsync(key, currentEtag, chunkStart, ct).ConfigureAwait(false);
            // Null means the server rejected the etag and empty means the range lies past end of
            // file; either stops the loop and keeps what was already copied.
            if (chunk is null || chunk.Length == 0) break;

            long sliceStartInDest = Math.Max(offset, chunkStart);
            long sliceEndInDest   = Math.Min(lastByteExclusive, chunkStart + chunk.Length);
            int  copyLen          = (int)(sliceEndInDest - sliceStartInDest);
            // A short chunk that ends at or before offset gives a non-positive length here, so
            // nothing is copied.
            if (copyLen <= 0) break;

            int bufOffsetInChunk = (int)(sliceStartInDest - chunkStart);
            System.Runtime.InteropServices.Marshal.Copy(
                chunk, bufOffsetInChunk, nint.Add(buffer, totalCopied), copyLen);
            totalCopied += copyLen;

            // If this chunk was shorter than chunkSize, we've hit EOF.
            if (chunk.Length < chunkSize) break;
        }

        return totalCopied;
    }

    /// <summary>
    /// Warms only the single chunk containing offset; length matters only when it is zero or
    /// negative. The catalog and the budget are checked both before and after taking the gate, and
    /// this path never evicts.
    /// </summary>
    public async Task<WarmResult> WarmAsync(
        string key, string currentEtag, long offset, int length, CancellationToken ct = default)
    {
        if (length <= 0) return WarmResult.AlreadyCached;

        int chunkSize = _opts.ChunkSize;
        long chunkStart = (offset / chunkSize) * chunkSize;
        // The gate leaves out the etag, as the blob path does, so fetches of different versions
        // of one chunk do not write the same blob at once.
        var ck = new ChunkKey(key, chunkStart);

        var existing = await _catalog.TryGetAsync(key, chunkStart, ct).ConfigureAwait(false);
        if (existing is not null &&
            string.Equals(existing.Etag, currentEtag ?? string.Empty, StringComparison.Ordinal) &&
            File.Exists(existing.BlobPath))
        {
            return WarmResult.AlreadyCached;
        }

        // Budget gate before we acquire the gate or hit the network.
        long currentTotal = Interlocked.Read(ref _totalBytes);
        // The full ChunkSize is assumed because the real chunk length is unknown until it is
        // fetched.
        if (currentTotal + chunkSize > _opts.MaxChunkCacheBytes)
        {
            return WarmResult.BudgetExceeded;
        }

        var gate = GetGate(ck);
        // If the wait is cancelled, the finally below is never reached, so the reference taken by
        // GetGate is returned here.
        try { await gate.WaitAsync(ct).ConfigureAwait(false); }
        catch { ReleaseGate(ck); throw; }
        try
        {
            // Re-check after acquiring the gate — a foreground read may have filled it in while
            // we were waiting.
            existing = await _catalog.TryGetAsync(key, chunkStart, ct).ConfigureAwait(false);
            if (existing is not null &&
                string.Equals(existing.Etag, currentEtag ?? string.Empty, StringComparison.Ordinal) &&
                File.Exists(existing.BlobPath))
            {
                return WarmResult.AlreadyCached;
            }

            currentTotal = Interlocked.Read(ref _totalBytes);
            if (currentTotal + chunkSize > _opts.MaxChunkCacheBytes)
            {
                return WarmResult.BudgetExceeded;
            }

            byte[] bytes;
            try
            {
                // Failures other than a 416 response or a failed precondition reach the catch
                // below and become Failed instead of propagating.
                bytes = await FetchChunkAsync(key, currentEtag, chunkStart, ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log?.LogDebug(ex, "WarmAsync fetch failed for {Key}@{Offset}", key, chunkStart);
                return WarmResult.Failed;
            }

            // Null means the If-Match precondition failed, so nothing is stored.
            if (bytes is null) return WarmResult.Failed;
            // An empty body means the offset is past end of file; nothing is written, but the warm
            // still counts as done.
            if (bytes.Length == 0) return WarmResult.Warmed;

            string blobPath = BlobPathFor(key, chunkStart);
            Directory.CreateDirectory(Path.GetDirectoryName(blobPath)!);
            await File.WriteAllBytesAsync(blobPath, bytes, ct).ConfigureAwait(false);

            // Reusing the existing Id makes UpsertAsync replace the stale row instead of adding a
            // second row for the same key and offset.
            var record = new ChunkRecord
            {
                Id = existing?.Id ?? 0,
                Key = key,
                Etag = currentEtag ?? string.Empty,
                Offset = chunkStart,
                Length = bytes.Length,
                BlobPath = blobPath,
                LastAccessUtc = DateTime.UtcNow,
            };
            await _catalog.UpsertAsync(record, ct).ConfigureAwait(false);
            // Adjusts by the difference between the two lengths: replacing a 4096-byte row with
            // 1000 bytes subtracts 3096.
            Interlocked.Add(ref _totalBytes, (long)bytes.Length - (existing?.Length ?? 0));
            return WarmResult.Warmed;
        }
        finally
        {
            // The semaphore is released before the reference is dropped, so a queued waiter is
            // woken before the gate can leave the dictionary.
            gate.Release();
            ReleaseGate(ck);
        }
    }

    /// <summary>
    /// Removes every catalogued chunk for the key whatever its etag; blob deletion errors are
    /// ignored, but the row and its length are still removed.
    /// </summary>
    public async Task InvalidateAsync(string key, CancellationToken ct = default)
    {
        var rows = await _catalog.ListByKeyAsync(key, ct).ConfigureAwait(false);
        foreach (var row in rows)
        {
            try { File.Delete(row.BlobPath); } catch { /* tolerate */ }
            Interlocked.Add(ref _totalBytes, -row.Length);
            await _catalog.DeleteAsync(row.Id, ct).ConfigureAwait(false);
        }
    }

    public Task<long> GetSizeBytesAsync(CancellationToken ct = default)
        => Task.FromResult(Interlocked.Read(ref _totalBytes));

    /// <summary>
    /// Returns a chunk's bytes, null on an etag mismatch at the server, or an empty array past end
    /// of file. A fast-path hit also refreshes LastAccessUtc so that eviction order follows reads.
    /// </summary>
    private async Task<byte[]?> GetOrFaultChunkAsync(
        string key, string etag, long chunkStart, CancellationToken ct)
    {
        var ck = new ChunkKey(key, chunkStart);

        // Fast path: catalog hit + ETag matches + blob still on disk.
        var row = await _catalog.TryGetAsync(key, chunkStart, ct).ConfigureAwait(false);
        if (row is not null &&
            string.Equals(row.Etag, etag ?? string.Empty, StringComparison.Ordinal) &&
            File.Exists(row.BlobPath))
        {
            byte[] hit = await File.ReadAllBytesAsync(row.BlobPath, ct).ConfigureAwait(false);
            row.LastAccessUtc = DateTime.UtcNow;
            await _catalog.UpsertAsync(row, ct).ConfigureAwait(false);
            return hit;
        }
        // The gate is keyed by (key, offset), so concurrent misses for the same chunk
        // serialize and only the first fetches. The rest pick up its row on the re-check.
        var gate = GetGate(ck);
        try { await gate.WaitAsync(ct).ConfigureAwait(false); }
        catch { ReleaseGate(ck); throw; }
        try
        {
            // Re-check after gate (another caller may have populated).
            row = await _catalog.TryGetAsync(key, chunkStart, ct).ConfigureAwait(false);
            if (row is not null &&
                string.Equals(row.Etag, etag ?? string.Empty, StringComparison.Ordinal) &&
                File.Exists(row.BlobPath))
            {
                return await File.ReadAllBytesAsync(row.BlobPath, ct).ConfigureAwait(false);
            }
            // The stale row is deleted and its length subtracted before fetching, so the new
            // record gets Id 0 and is added as a fresh row.
            if (row is not null)
            {
                // ETag mismatch or missing blob — drop the stale row.
                try
                {
                    if (File.Exists(row.BlobPath)) File.Delete(row.BlobPath);
                }
                catch { /* tolerate */ }
                Interlocked.Add(ref _totalBytes, -(long)row.Length);
                await _catalog.DeleteAsync(row.Id, ct).ConfigureAwait(false);
            }

            byte[]? fetched = await FetchChunkAsync(key, etag, chunkStart, ct).ConfigureAwait(false);
            // Nothing is stored on a precondition failure; any stale row is already gone by this
            // point.
            if (fetched is null) return null;

            string blobPath = BlobPathFor(key, chunkStart);
            Directory.CreateDirectory(Path.GetDirectoryName(blobPath)!);
            await File.WriteAllBytesAsync(blobPath, fetched, ct).ConfigureAwait(false);

            var record = new ChunkRecord
            {
                Key = key,
                Etag = etag ?? string.Empty,
                Offset = chunkStart,
                Length = fetched.Length,
                BlobPath = blobPath,
                LastAccessUtc = DateTime.UtcNow,
            };
            await _catalog.UpsertAsync(record, ct).ConfigureAwait(false);
            // Eviction runs while this chunk's gate is still held. The row just stored carries the
            // latest access time, so it sorts last among eviction candidates.
            Interlocked.Add(ref _totalBytes, fetched.Length);

            // If we overflowed, evict until under budget.
            if (Interlocked.Read(ref _totalBytes) > _opts.MaxChunkCacheBytes)
            {
                await EvictOldestAsync(ct).ConfigureAwait(false);
            }

            return fetched;
        }
        finally
        {
            gate.Release();
            ReleaseGate(ck);
        }
    }

    private async Task<byte[]?> FetchChunkAsync(
        string key, string etag, long chunkStart, CancellationToken ct)
    {
        // The range end is inclusive: chunkStart 8192 with ChunkSize 4096 requests bytes
        // 8192–12287. A response near end of file may hold fewer bytes.
        long end = chunkStart + _opts.ChunkSize - 1;
        try
        {
            // If-Match is sent only for a non-empty etag; without one, any version of the resource
            // is accepted.
            using var resp = await _client.GetAsync(
                key,
                rangeStart: chunkStart,
                rangeEnd: end,
                ifMatchEtag: string.IsNullOrEmpty(etag) ? null : etag,
                ct: ct).ConfigureAwait(false);

            using var stream = await resp.Content.ReadAsStreamAsync(ct).ConfigureAwait(false);
            using var ms = new MemoryStream();
            await stream.CopyToAsync(ms, ct).ConfigureAwait(false);
            return ms.ToArray();
        }
        catch (WebDavException ex) when (ex.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
        {
            // Past EOF — return a zero-length chunk.
            return [];
        }
        catch (WebDavPreconditionFailedException)
        {
            _log?.LogDebug("Etag mismatch on chunk fetch for {Key}@{Offset}", key, chunkStart);
            return null;
        }
    }

    /// <summary>
    /// Each pass reloads the 32 least recently accessed rows and deletes them until the total is at
    /// or below the budget. If the catalog is empty while the total is still over budget, the loop
    /// stops.
    /// </summary>
    private async Task EvictOldestAsync(CancellationToken ct)
    {
        // Evict in batches until under budget.
        const int batch = 32;
        while (Interlocked.Read(ref _totalBytes) > _opts.MaxChunkCacheBytes)
        {
            var victims = await _catalog.OldestAsync(batch, ct).ConfigureAwait(false);
            if (victims.Count == 0) break;

            foreach (var v in victims)
            {
                try { if (File.Exists(v.BlobPath)) File.Delete(v.BlobPath); }
                catch { /* tolerate */ }
                await _catalog.DeleteAsync(v.Id, ct).ConfigureAwait(false);
                Interlocked.Add(ref _totalBytes, -(long)v.Length);
                if (Interlocked.Read(ref _totalBytes) <= _opts.MaxChunkCacheBytes) break;
            }
        }
    }

    /// <summary>
    /// Hashing the UTF-8 key with SHA-256 gives a 64-character lowercase hex directory name
    /// whatever characters the key contains. The decimal offset names the file. The etag is not
    /// part of the path, so different versions of one chunk write the same file.
    /// </summary>
    private string BlobPathFor(string key, long chunkStart)
    {
        string keyHex = Convert.ToHexStringLower(
            SHA256.HashData(Encoding.UTF8.GetBytes(key)));
        return Path.Combine(_chunksRoot, keyHex, chunkStart.ToString() + ".bin");
    }
}
