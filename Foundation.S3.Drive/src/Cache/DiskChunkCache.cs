namespace Foundation.S3.Drive.Cache;

using System.Buffers;
using System.Collections.Concurrent;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Foundation.DocStore;
using Foundation.RemoteDrive.Cache;
using Microsoft.Extensions.Logging;

/// <summary>
/// Disk-backed <see cref="IChunkCache"/>. Bytes live under
/// <c>&lt;CacheRoot&gt;/chunks/&lt;sha256(key)&gt;/&lt;offset&gt;.bin</c>; metadata
/// (Etag, Length, LastAccessUtc) lives in the <c>S3Drive.Chunks</c> document store
/// under <c>&lt;CacheRoot&gt;</c>. <see cref="S3DriveOptions.ChunkSize"/>
/// defines the chunk granule for <see cref="ReadAsync"/> and <see cref="WarmAsync"/>.
///
/// Concurrency: per-<c>(Key, Offset)</c> in-flight fetch coalescing via
/// <see cref="SemaphoreSlim"/>. An ETag mismatch drops the stale chunk; the
/// fetch is made with <c>If-Match: &lt;currentEtag&gt;</c> and a 412 is rethrown
/// as <see cref="S3PreconditionFailedException"/>.
/// </summary>
public sealed class DiskChunkCache : IChunkCache, IAsyncDisposable, IDisposable
{
	private readonly S3DriveOptions _opts;
	private readonly S3Client _s3;
	private readonly ILogger<DiskChunkCache>? _log;
	private ChunkCatalog? _catalog;
	private string _chunksRoot = null!;
	private long _totalBytes;
	private readonly Dictionary<ChunkKey, SemaphoreSlim> _gates = new();
	private readonly Dictionary<ChunkKey, int> _gateRefs = new();
	private readonly object _gateLock = new();
	private int _disposed;
	private long _lastForegroundReadAtUtcTicks;

	/// <summary>
	/// Timestamp of the most recent foreground <see cref="ReadAsync"/>
	/// call, in UTC.
	/// </summary>
	public DateTime LastForegroundReadUtc
		=> new(Interlocked.Read(in _lastForegroundReadAtUtcTicks), DateTimeKind.Utc);

	public DiskChunkCache(S3DriveOptions opts, S3Client s3, ILogger<DiskChunkCache>? log = null)
	{
		_opts = opts;
		_s3 = s3;
		_log = log;
	}

	/// <summary>
	/// Open the chunk catalog under <c>&lt;CacheRoot&gt;</c> and total the
	/// existing on-disk size into the in-memory <c>_totalBytes</c>. Must
	/// be called once before any read or warm.
	/// </summary>
	/// <param name="ct">Cancellation for the totals scan.</param>
	public async Task InitializeAsync(CancellationToken ct = default)
	{
		_chunksRoot = Path.Combine(_opts.CacheRoot, "chunks");
		Directory.CreateDirectory(_chunksRoot);
		var factory = new IDBFactory(_opts.CacheRoot);
		var req = await factory.OpenAsync("S3Drive.Chunks", 1, async (db, _, _) =>
		{
			await Task.CompletedTask;
		}).ConfigureAwait(false);
		_catalog = new ChunkCatalog(req.Result);
		await _catalog.InitializeAsync().ConfigureAwait(false);
		_totalBytes = await _catalog.SumLengthsAsync(ct).ConfigureAwait(false);
		_log?.LogInformation("DiskChunkCache initialized at {Root}, {Bytes} bytes catalogued.",
			_chunksRoot, _totalBytes);
	}

	public async Task<int> ReadAsync(string key, string currentEtag, long offset, int length, nint buffer,
		CancellationToken ct = default)
	{
		// Recorded before the length check, so even zero-length reads count as foreground
		// activity.
		Interlocked.Exchange(ref _lastForegroundReadAtUtcTicks, DateTime.UtcNow.Ticks);

		if (length <= 0) return 0;
		int chunkSize = _opts.ChunkSize;
		int totalCopied = 0;
		// Pin the requested range to chunks and iterate one chunk at a time.
		long firstChunk = (offset / chunkSize) * chunkSize;
		long lastByteExclusive = offset + length;
		for (long chunkStart = firstChunk; chunkStart < lastByteExclusive; chunkStart += chunkSize)
		{
			byte[]? chunk = await GetOrFaultChunkAsync(key, currentEtag, chunkStart, ct).ConfigureAwait(false);
			// A null or empty chunk means end of object (a 416 comes back as empty), so the bytes
			// copied so far are returned as a short read.
			if (chunk is null || chunk.Length == 0) break;
			// Where in this chunk does our read start, and how long is the overlap?
			long chunkOffsetInFile = chunkStart;
			long chunkEnd = chunkStart + chunk.Length;
			long copyStart = Math.Max(offset, chunkOffsetInFile);
			// Overlap of the requested range with this chunk. Example: ChunkSize 4096, offset
			// 5000, length 100 gives chunkStart 4096, copyStart 5000, n 100, srcOff 904.
			int n = (int)(Math.Min(lastByteExclusive, chunkEnd) - copyStart);
			if (n <= 0) break;
			int srcOff = (int)(copyStart - chunkOffsetInFile);
			Marshal.Copy(chunk, srcOff, nint.Add(buffer, totalCopied), n);
			totalCopied += n;
			// A chunk shorter than ChunkSize is the object's last one, so later iterations would
			// only request bytes past the end.
			if (chunk.Length < chunkSize) break; // tail chunk; no more bytes
		}
		return totalCopied;
	}

	public async Task<WarmResult> WarmAsync(string key, string currentEtag, long offset, int length,
		CancellationToken ct = default)
	{
		if (_opts.Offline) return WarmResult.Offline;
		if (length <= 0) return WarmResult.AlreadyCached;
		int chunkSize = _opts.ChunkSize;
		// Warm at chunk granularity — the chunk holding the requested offset.
		long chunkStart = (offset / chunkSize) * chunkSize;
		// Fast path: already cached + etag-valid?
		var existing0 = await _catalog!.TryGetAsync(key, chunkStart, ct).ConfigureAwait(false);
		if (existing0 is not null)
		{
			// A null etag is stored as the empty string, so the comparison uses the same mapping.
			if (string.Equals(existing0.Etag, currentEtag ?? string.Empty, StringComparison.Ordinal) &&
				File.Exists(existing0.BlobPath))
				return WarmResult.AlreadyCached;
		}
		// Bail before paying for a fetch if we're already over cap.
		if (Interlocked.Read(in _totalBytes) + chunkSize > _opts.MaxChunkCacheBytes)
			return WarmResult.BudgetExceeded;
		// The gate key leaves out the etag, as the blob path does, so callers with different
		// etags for the same offset are serialized against each other.
		var ck = new ChunkKey(key, null, chunkStart);
		var gate = GetGate(ck);
		try { await gate.WaitAsync(ct).ConfigureAwait(false); }
		catch { ReleaseGate(ck); throw; }
		try
		{
			// Re-check after acquiring the gate.
			var existing1 = await _catalog!.TryGetAsync(key, chunkStart, ct).ConfigureAwait(false);
			if (existing1 is not null)
			{
				if (string.Equals(existing1.Etag, currentEtag ?? string.Empty, StringComparison.Ordinal) &&
					File.Exists(existing1.BlobPath))
					return WarmResult.AlreadyCached;
				try { if (File.Exists(existing1.BlobPath)) File.Delete(existing1.BlobPath); } catch { /* ignored */ }
				Interlocked.Add(ref _totalBytes, -existing1.Length);
				await _catalog!.DeleteAsync(existing1.Id, ct).ConfigureAwait(false);
			}
			// Checked again because another warm may have added bytes while this one waited on the
			// gate.
			if (Interlocked.Read(in _totalBytes) + chunkSize > _opts.MaxChunkCacheBytes)
				return WarmResult.BudgetExceeded;
			byte[]? bytes;
			try
			{
				bytes = await FetchChunkAsync(key, currentEtag, chunkStart, ct).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				_log?.LogDebug(ex, "WarmAsync fetch failed for {Key}@{Offset}", key, chunkStart);
				return WarmResult.Failed;
			}
			if (bytes is null) return WarmResult.Failed;
			// An empty fetch means the offset lies at or past the end of the object; nothing is
			// written and the warm still counts as done.
			if (bytes.Length == 0) return WarmResult.Warmed;
			var blobPath = BlobPathFor(key, chunkStart);
			Directory.CreateDirectory(Path.GetDirectoryName(blobPath)!);
			await File.WriteAllBytesAsync(blobPath, bytes, ct).ConfigureAwait(false);
			var row = new ChunkRecord
			{
				Key = key,
				Etag = currentEtag ?? string.Empty,
				Offset = chunkStart,
				Length = bytes.Length,
				BlobPath = blobPath,
				LastAccessUtc = DateTime.UtcNow,
			};
			await _catalog!.UpsertAsync(row, ct).ConfigureAwait(false);
			// Warming never evicts; the cap is enforced up front by returning BudgetExceeded
			// instead.
			Interlocked.Add(ref _totalBytes, bytes.Length);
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
		var rows = await _catalog!.ListByKeyAsync(key, ct).ConfigureAwait(false);
		foreach (var row in rows)
		{
			try { File.Delete(row.BlobPath); } catch { /* ignored */ }
			// The total is reduced even when the file delete fails, so the counter follows the
			// catalog rows and not what is actually on disk.
			Interlocked.Add(ref _totalBytes, -row.Length);
			await _catalog!.DeleteAsync(row.Id, ct).ConfigureAwait(false);
		}
	}

	public Task<long> GetSizeBytesAsync(CancellationToken ct = default)
		=> Task.FromResult(Interlocked.Read(in _totalBytes));

	private async Task<byte[]?> GetOrFaultChunkAsync(string key, string? etag, long chunkStart, CancellationToken ct)
	{
		var ck = new ChunkKey(key, null, chunkStart);

		// Fast path: catalog hit + on-disk file present + matching etag.
		var existing = await _catalog!.TryGetAsync(key, chunkStart, ct).ConfigureAwait(false);
		if (existing is not null)
		{
			// Served from disk only when the stored etag matches and the blob file still exists;
			// any other row is treated as stale.
			if (string.Equals(existing.Etag, etag ?? string.Empty, StringComparison.Ordinal) &&
				File.Exists(existing.BlobPath))
			{
				var bytes = await File.ReadAllBytesAsync(existing.BlobPath, ct).ConfigureAwait(false);
				existing.LastAccessUtc = DateTime.UtcNow;
				await _catalog!.UpsertAsync(existing, ct).ConfigureAwait(false);
				return bytes;
			}
		}

		// In-flight fetch coalescing per (Key, Offset).
		var gate = GetGate(ck);
		try { await gate.WaitAsync(ct).ConfigureAwait(false); }
		catch { ReleaseGate(ck); throw; }
		try
		{
			// Another waiter may have fetched while we were blocked.
			var again = await _catalog!.TryGetAsync(key, chunkStart, ct).ConfigureAwait(false);
			// Another waiter may have fetched while this one was blocked; its row is reused, but
			// its LastAccessUtc is left unchanged.
			if (again is not null &&
				string.Equals(again.Etag, etag ?? string.Empty, StringComparison.Ordinal) &&
				File.Exists(again.BlobPath))
			{
				return await File.ReadAllBytesAsync(again.BlobPath, ct).ConfigureAwait(false);
			}
			if (again is not null)
			{
				// Etag changed or file gone — drop the stale row, proceed.
				try { if (File.Exists(again.BlobPath)) File.Delete(again.BlobPath); } catch { /* ignored */ }
				// The stale row's bytes come off the total before the row is removed, so a refetch
				// added below is not counted twice.
				Interlocked.Add(ref _totalBytes, -again.Length);
				await _catalog!.DeleteAsync(again.Id, ct).ConfigureAwait(false);
			}

			byte[]? bytes = await FetchChunkAsync(key, etag, chunkStart, ct).ConfigureAwait(false);
			// A null fetch result is passed through as null, which ReadAsync treats as end of
			// data.
			if (bytes is null) return null;
			var blobPath = BlobPathFor(key, chunkStart);
			Directory.CreateDirectory(Path.GetDirectoryName(blobPath)!);
			await File.WriteAllBytesAsync(blobPath, bytes, ct).ConfigureAwait(false);
			var row = new ChunkRecord
			{
				Key = key,
				Etag = etag ?? string.Empty,
				Offset = chunkStart,
				Length = bytes.Length,
				BlobPath = blobPath,
				LastAccessUtc = DateTime.UtcNow,
			};
			await _catalog!.UpsertAsync(row, ct).ConfigureAwait(false);
			Interlocked.Add(ref _totalBytes, bytes.Length);
			// Eviction runs only after the new chunk is counted, so the chunk just fetched can
			// itself be picked as a victim if its LastAccessUtc is the oldest.
			if (Interlocked.Read(in _totalBytes) > _opts.MaxChunkCacheBytes)
				await EvictOldestAsync(ct).ConfigureAwait(false);
			return bytes;
		}
		finally
		{
			gate.Release();
			ReleaseGate(ck);
		}
	}

	private async Task<byte[]?> FetchChunkAsync(string key, string? etag, long chunkStart, CancellationToken ct)
	{
		if (_opts.Offline)
		{
			// Cold chunk while offline — refuse.
			throw new OfflineException($"Chunk miss for '{key}'@{chunkStart} while in offline mode.");
		}
		// The range end is inclusive. Example: chunkStart 8192 with ChunkSize 4096 gives bytes
		// 8192 through 12287.
		long rangeEnd = chunkStart + _opts.ChunkSize - 1;
		try
		{
			return await FetchRangeAsync(key, etag, chunkStart, rangeEnd, ct).ConfigureAwait(false);
		}
		catch (Foundation.S3.Models.S3Exception ex) when (ex.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
		{
			// EOF or beyond — return what we have (empty).
			return Array.Empty<byte>();
		}
		catch (S3PreconditionFailedException)
		{
			// Etag drift — rethrown so bytes of another version are never recorded under this etag.
			_log?.LogDebug("If-Match precondition failed for {Key}@{Offset}; the object changed since this etag was observed.",
				key, chunkStart);
			throw;
		}
	}

	private async Task<byte[]> FetchRangeAsync(string key, string? etag, long chunkStart, long rangeEnd, CancellationToken ct)
	{
		using var resp = await _s3.GetObjectAsync(_opts.Bucket, key,
			chunkStart,
			rangeEnd,
			string.IsNullOrEmpty(etag) ? null : etag,
			null,
			ct).ConfigureAwait(false);
		using var ms = new MemoryStream();
		// Chunk-fault path also honors the throttle.
		var throttleBps = _opts.MaxDownloadBytesPerSecond;
		// The throttle applies only when a positive limit is set; null or zero leaves the body
		// unthrottled.
		System.IO.Stream src = (throttleBps is { } cap && cap > 0)
			? new ThrottledStream(resp.Body, cap, true)
			: resp.Body;
		try
		{
			await src.CopyToAsync(ms, ct).ConfigureAwait(false);
		}
		finally
		{
			// Only the throttling wrapper is disposed here; the response body itself is released
			// when the response is disposed.
			if (src is ThrottledStream ts) ts.Dispose();
		}
		return ms.ToArray();
	}

	private async Task EvictOldestAsync(CancellationToken ct)
	{
		// Victims are loaded 32 at a time so the whole table is not deleted in a single pass.
		const int batch = 32;
		while (Interlocked.Read(in _totalBytes) > _opts.MaxChunkCacheBytes)
		{
			var victims = await _catalog!.OldestAsync(batch, ct).ConfigureAwait(false);
			// With no rows left, the loop stops even if the counter is still above the cap.
			if (victims.Count == 0) break;
			foreach (var v in victims)
			{
				try { if (File.Exists(v.BlobPath)) File.Delete(v.BlobPath); } catch { /* ignored */ }
				await _catalog!.DeleteAsync(v.Id, ct).ConfigureAwait(false);
				Interlocked.Add(ref _totalBytes, -v.Length);
				// Stops mid-batch as soon as the total is back under the cap, so no more chunks
				// are evicted than needed.
				if (Interlocked.Read(in _totalBytes) <= _opts.MaxChunkCacheBytes) break;
			}
		}
	}

	private string BlobPathFor(string key, long chunkStart)
	{
		// Hashing the key gives a fixed-length directory name, whatever characters or length the
		// object key has.
		var keyHash = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
		return Path.Combine(_chunksRoot, keyHash, chunkStart.ToString() + ".bin");
	}

	private SemaphoreSlim GetGate(ChunkKey ck)
	{
		lock (_gateLock)
		{
			if (!_gates.TryGetValue(ck, out var s))
			{
				s = new SemaphoreSlim(1, 1);
				_gates[ck] = s;
			}
			_gateRefs[ck] = _gateRefs.TryGetValue(ck, out var n) ? n + 1 : 1;
			return s;
		}
	}

	private void ReleaseGate(ChunkKey ck)
	{
		// Cleanup: drop the dictionary entry once no caller still uses it.
		lock (_gateLock)
		{
			// Each GetGate call counts as a user. The entry is removed only when the last user
			// leaves, so a caller that has taken the gate but not yet waited keeps it shared.
			if (_gateRefs.TryGetValue(ck, out var n) && n > 1)
				_gateRefs[ck] = n - 1;
			else
			{
				_gateRefs.Remove(ck);
				_gates.Remove(ck);
			}
		}
	}

	public void Dispose()
	{
		// Makes Dispose run only once, even when it is called again or from several threads.
		if (Interlocked.Exchange(ref _disposed, 1) == 1) return;
		try { _catalog?.Dispose(); }
		catch (Exception ex) { _log?.LogDebug(ex, "DiskChunkCache: catalog dispose threw."); }
		_catalog = null;
		lock (_gateLock)
		{
			foreach (var s in _gates.Values)
			{
				try { s.Dispose(); } catch { /* ignored */ }
			}
			_gates.Clear();
			_gateRefs.Clear();
		}
	}

	public ValueTask DisposeAsync()
	{
		Dispose();
		return ValueTask.CompletedTask;
	}

	private readonly record struct ChunkKey(string Key, string? Etag, long Offset);

	private sealed class ChunkCatalog : DocStoreDatabase
	{
		public DocStoreTable<ChunkRecord, long> Chunks { get; private set; } = null!;

		public ChunkCatalog(IDBDatabase db) : base(db) { }

		public async Task InitializeAsync()
		{
			await Version(1).DefineStores(new Dictionary<string, string>
			{
				["chunks"] = "++Id, Key, LastAccessUtc",
			});
			Chunks = Table<ChunkRecord, long>("chunks");
		}

		public async Task<ChunkRecord?> TryGetAsync(string key, long offset, CancellationToken ct)
		{
			// The lookup uses the Key index and then filters by offset in memory, so the cost
			// grows with the number of chunks cached for that key.
			var rows = await Chunks.Where(c => c.Key).Equals(key).ToArray();
			return rows.FirstOrDefault(r => r.Offset == offset);
		}

		public async Task<List<ChunkRecord>> ListByKeyAsync(string key, CancellationToken ct)
		{
			var rows = await Chunks.Where(c => c.Key).Equals(key).ToArray();
			return rows.ToList();
		}

		public async Task<List<ChunkRecord>> OldestAsync(int n, CancellationToken ct)
		{
			var rows = await Chunks.ToListAsync();
			// This loads every row and sorts in memory, using the oldest LastAccessUtc as least
			// recently used.
			return rows.OrderBy(r => r.LastAccessUtc).Take(n).ToList();
		}

		public async Task<long> SumLengthsAsync(CancellationToken ct)
		{
			var rows = await Chunks.ToListAsync();
			long total = 0;
			foreach (var r in rows) total += r.Length;
			return total;
		}

		public async Task UpsertAsync(ChunkRecord row, CancellationToken ct)
		{
			// An Id of 0 marks a new row, so it is added and the store assigns the auto-increment
			// Id; any other Id is overwritten in place.
			if (row.Id == 0)
				await Chunks.AddAsync(row);
			else
				await Chunks.PutAsync(row);
		}

		public Task DeleteAsync(long id, CancellationToken ct) => Chunks.DeleteAsync(id);
	}
}
