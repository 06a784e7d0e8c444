using Foundation.WebDAV.Client;
using Foundation.RemoteDrive.Cache;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Foundation.WebDAV.Drive.WriteBack;

/// <summary>
/// Single-consumer queue that flushes <see cref="IMetadataCache.ListDirtyAsync"/> rows to
/// the WebDAV server with <c>PUT</c>. Crash-safe: the cache is the durable
/// queue. On startup, pending rows are re-enqueued from the cache.
/// </summary>
public sealed class WebDavWriteBackQueue : BackgroundService
{
    private readonly WebDavDriveOptions _opts;
    private readonly WebDavClient _client;
    private readonly IMetadataCache _meta;
    private readonly ILogger<WebDavWriteBackQueue>? _log;

    // Count mirrors visible to the diagnostics dump side without touching cache row state.
    // Pending is incremented on EnqueueAsync / startup replay and decremented when the
    // worker picks a record up; in-flight is decremented when a record is flushed or fails.
    private int _pendingCount;
    private int _inFlightCount;

    // Ids queued by startup replay or by an EnqueueAsync call that overlapped it, so the same row
    // is written to the channel once.
    private readonly System.Collections.Concurrent.ConcurrentDictionary<object, byte> _replayIds = new();
    private bool _replayDone;

    /// <summary>Fires on every <see cref="EnqueueAsync"/> call and for each startup-replay row. May be null.</summary>
    public event Action<DirtyWriteRecord>? EntryEnqueued;

    /// <summary>Fires when the worker begins processing a record. May be null.</summary>
    public event Action<DirtyWriteRecord>? EntryStarted;

    /// <summary>Fires after a record has been successfully PUT and removed from the cache. May be null.</summary>
    public event Action<DirtyWriteRecord>? EntryCompleted;

    /// <summary>Fires when a record's flush attempt threw. May be null.</summary>
    public event Action<DirtyWriteRecord, Exception>? EntryFailed;

    /// <summary>
    /// Constructs the queue. Dependencies are resolved by DI in production; unit tests
    /// construct queues directly with in-memory fakes.
    /// </summary>
    public WebDavWriteBackQueue(
        WebDavDriveOptions opts,
        WebDavClient client,
        IMetadataCache meta,
        ILogger<WebDavWriteBackQueue>? log)
    {
        _opts = opts;
        _client = client;
        _meta = meta;
        _log = log;
    }

    /// <summary>
    /// Snapshot of the queue's bookkeeping counters for the diagnostics dump. Reading
    /// these requires no lock and does NOT touch the cache.
    /// </summary>
    public (int Pending, int InFlight) GetCountsSnapshot()
        => (Volatile.Read(in _pendingCount), Volatile.Read(in _inFlightCount));

    /// <summary>
    /// Unbounded, so WriteAsync never waits for space; the durable copy of each record lives in the
    /// metadata cache, not the channel.
    /// </summary>
    private readonly System.Threading.Channels.Channel<DirtyWriteRecord> _channel =
        System.Threading.Channels.Channel.CreateUnbounded<DirtyWriteRecord>();

    /// <summary>Append a dirty row and fire one unit of work.</summary>
    public async Task EnqueueAsync(DirtyWriteRecord record, CancellationToken ct)
    {
        // The durable row is written before the in-memory signal, so a crash between the two still
        // leaves the record for startup replay.
        await _meta.EnqueueDirtyAsync(record, ct).ConfigureAwait(false);
        // A row already queued by startup replay is not queued a second time.
        if (!_replayIds.TryAdd(record.Id, 0)) { _replayIds.TryRemove(record.Id, out _); return; }
        if (Volatile.Read(ref _replayDone)) _replayIds.TryRemove(record.Id, out _);
        await _channel.Writer.WriteAsync(record, ct).ConfigureAwait(false);
        Interlocked.Increment(ref _pendingCount);
        // Events are raised after the record is queued, and subscriber exceptions are swallowed so
        // a failing handler cannot make a persisted enqueue look failed.
        try { EntryEnqueued?.Invoke(record); }
        catch { /* subscriber must not break enqueue */ }
    }

    /// <summary>
    /// One consumer loop processes records strictly in channel order, so two PUTs are never in
    /// flight at once.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Re-enqueue rows left pending by a previous run so the worker picks them up.
        IReadOnlyList<DirtyWriteRecord> pending = await _meta.ListDirtyAsync(stoppingToken).ConfigureAwait(false);
        // Startup replay goes through the same channel, so replayed rows are processed before
        // anything enqueued afterwards is read.
        foreach (DirtyWriteRecord rec in pending)
        {
            if (!_replayIds.TryAdd(rec.Id, 0)) { _replayIds.TryRemove(rec.Id, out _); continue; }
            await _channel.Writer.WriteAsync(rec, stoppingToken).ConfigureAwait(false);
            Interlocked.Increment(ref _pendingCount);
            try { EntryEnqueued?.Invoke(rec); }
            catch { /* ignore */ }
        }
        Volatile.Write(ref _replayDone, true);

        // ReadAllAsync ends when stoppingToken is cancelled; records still in the channel are not
        // lost because their rows remain in the cache.
        await foreach (DirtyWriteRecord rec in _channel.Reader.ReadAllAsync(stoppingToken).ConfigureAwait(false))
        {
            // Pending drops as soon as the record is read, before work starts, so Pending plus
            // InFlight counts each record once.
            Interlocked.Decrement(ref _pendingCount);
            Interlocked.Increment(ref _inFlightCount);
            try { EntryStarted?.Invoke(rec); }
            catch { /* ignore */ }
            try
            {
                await FlushOneAsync(rec, stoppingToken).ConfigureAwait(false);
                Interlocked.Decrement(ref _inFlightCount);
                try { EntryCompleted?.Invoke(rec); }
                catch { /* ignore */ }
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
            {
                // Shutdown: the row stays dirty in the cache and is replayed on the next start.
                Interlocked.Decrement(ref _inFlightCount);
                break;
            }
            catch (Exception ex)
            {
                _log?.LogWarning(ex, "Write-back failed for {Key}", rec.Key);
                // Failed rows are marked rather than re-queued, so this loop makes no further
                // attempt on them.
                try { await _meta.MarkDirtyFailedAsync(rec.Id, ex.Message, stoppingToken).ConfigureAwait(false); }
                catch (Exception markEx) { _log?.LogWarning(markEx, "Could not mark write-back failure for {Key}", rec.Key); }
                Interlocked.Decrement(ref _inFlightCount);
                try { EntryFailed?.Invoke(rec, ex); }
                catch { /* ignore */ }
            }
        }
    }

    /// <summary>PUT the scratched body, capture the new ETag, update cache, clear dirty row.</summary>
    public async Task FlushOneAsync(DirtyWriteRecord rec, CancellationToken ct)
    {
        // Length is captured once and used for both Content-Length and the cached Size, so both
        // agree even if the scratch file grows during the upload.
        System.IO.FileInfo info = new(rec.ScratchPath);
        string? newEtag;
        // FileShare.ReadWrite lets the upload read the scratch while an open Dokan handle keeps
        // writing to it.
        using (System.IO.FileStream fs = new(
            rec.ScratchPath,
            System.IO.FileMode.Open, System.IO.FileAccess.Read,
            System.IO.FileShare.ReadWrite, 4096, useAsync: true))
        {
            // ifMatch is null, so the PUT overwrites whatever is on the server without a
            // conditional check.
            newEtag = await _client.PutAsync(
                rec.Key, fs, contentLength: info.Length,
                ifMatchEtag: null, contentType: null, ct: ct).ConfigureAwait(false);
        }

        // Server may not return ETag on PUT (RFC 9110 says SHOULD, not MUST). If missing,
        // re-stat so the cache row reflects the truth.
        if (string.IsNullOrEmpty(newEtag))
        {
            try
            {
                var stat = await _client.StatAsync(rec.Key, ct).ConfigureAwait(false);
                newEtag = stat?.ETag;
            }
            catch { /* best-effort */ }
        }

        // Update inode cache so subsequent reads don't see stale state.
        InodeRecord? cur = await _meta.TryGetAsync(rec.Key, ct).ConfigureAwait(false);
        if (cur is not null)
        {
            // Quotes are trimmed so the stored ETag is bare; a missing ETag is stored as empty.
            cur.Etag = (newEtag ?? string.Empty).Trim('"');
            cur.Size = info.Length;
            cur.LastModifiedUtc = DateTime.UtcNow;
            cur.LastSyncedUtc = DateTime.UtcNow;
            cur.Dirty = false;
            await _meta.UpsertAsync(cur, ct).ConfigureAwait(false);
        }

        // The dirty row is cleared only after the inode update, so a failure in between leaves the
        // row for retry.
        await _meta.MarkDirtyCompleteAsync(rec.Id, ct).ConfigureAwait(false);

        // Deletion is best-effort; a scratch still held open elsewhere is left behind without
        // failing the flush.
        try { System.IO.File.Delete(rec.ScratchPath); } catch { /* ignore */ }
    }
}
