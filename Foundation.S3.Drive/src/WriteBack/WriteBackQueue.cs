using System.Collections.Concurrent;
using System.Globalization;
using System.Threading.Channels;
using Foundation.RemoteDrive.Cache;
using Foundation.S3.Drive.Internal;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Foundation.S3.Drive.WriteBack;

/// <summary>
/// Durable write-back queue: each enqueued write is persisted as a dirty row
/// in the metadata cache; a BackgroundService drains the queue by uploading
/// to S3, then marking the row complete and updating the inode cache with the
/// new ETag.
///
/// Dirty rows that were still outstanding when the process stopped are picked
/// up again on the next start and re-uploaded from their scratch file.
/// </summary>
public sealed class WriteBackQueue : BackgroundService
{
    private readonly S3DriveOptions _opts;
    private readonly S3Client _s3;
    private readonly IMetadataCache _meta;
    private readonly ILogger<WriteBackQueue> _log;
    /// <summary>
    /// The channel is unbounded, so WriteAsync completes without waiting for capacity, even while
    /// paused.
    /// </summary>
    private readonly Channel<DirtyWriteRecord> _channel = Channel.CreateUnbounded<DirtyWriteRecord>();

    /// <summary>
    /// AWS-fixed minimum for multipart uploads — every part except the last
    /// must be at least this large. Anything below triggers EntityTooSmall
    /// on UploadPartAsync. We therefore lower-bound the multipart part size
    /// here so a misconfigured ChunkSize cannot break the multipart upload.
    /// </summary>
    private const int MIN_MULTIPART_PART_SIZE = 5 * 1024 * 1024;

    private int _pendingCount;
    private int _inFlightCount;
    private int _failedCount;
    private volatile bool _paused;
    private readonly ManualResetEventSlim _resumeSignal = new(initialState: true);
    private readonly ConcurrentDictionary<object, byte> _queuedIds = new();
    private readonly ConcurrentDictionary<object, string> _uploadKeys = new();

    /// <summary>
    /// Raised when a record has been durably persisted (i.e.
    /// <c>EnqueueDirtyAsync</c> has returned) and queued for upload. Drive
    /// hosts subscribe and invalidate any cached UI dirty-list so the panel
    /// reflects state-change events instead of polling.
    /// </summary>
    public event Action<DirtyWriteRecord>? EntryEnqueued;

    /// <summary>
    /// Raised immediately before an upload attempt begins for a record.
    /// Subscribers use it to update the per-item status without polling.
    /// </summary>
    public event Action<DirtyWriteRecord>? EntryStarted;

    /// <summary>
    /// Raised after a record uploaded successfully and its dirty row was
    /// marked complete.
    /// </summary>
    public event Action<DirtyWriteRecord>? EntryCompleted;

    /// <summary>
    /// Raised after the retry budget for a record is exhausted and the row
    /// was marked failed. The exception is the last failure observed;
    /// subscribers can surface the message in the UI / toast.
    /// </summary>
    public event Action<DirtyWriteRecord, Exception>? EntryFailed;

    /// <summary>
    /// Raised when an upload is rerouted to a conflicted-copy
    /// <c>conflictKey</c> because S3's current ETag for the original key
    /// differs from the cached one. Subscribers (UI) can surface a
    /// "File conflicted: saved as &lt;conflictKey&gt;" toast without
    /// polling the dirty-list query.
    /// </summary>
    public event Action<DirtyWriteRecord, string>? ConflictDetected;

    public WriteBackQueue(S3DriveOptions opts, S3Client s3, IMetadataCache meta, ILogger<WriteBackQueue> log)
    {
        _opts = opts;
        _s3 = s3;
        _meta = meta;
        _log = log;
    }

    /// <summary>Returns a snapshot of the pending and in-flight counts.</summary>
    public (int pending, int inFlight) GetCountsSnapshot() =>
        (Volatile.Read(ref _pendingCount), Volatile.Read(ref _inFlightCount));

    /// <summary>
    /// Total uploads whose retry budget was exhausted this session. Drive
    /// hosts can poll this on shutdown (or surface in their UI) so the
    /// user knows files are sitting in the scratch dir un-uploaded.
    /// </summary>
    public int FailedCount => Volatile.Read(ref _failedCount);

    /// <summary>
    /// True when the queue has anything pending, in-flight, or failed —
    /// i.e. the local working directory still holds data that is not yet
    /// confirmed on S3. Hosts call this (with <see cref="GetCountsSnapshot"/>
    /// and <see cref="FailedCount"/>) to warn the user before shutdown
    /// that data may be unflushed.
    /// </summary>
    public bool HasOutstandingWork
    {
        get
        {
            int p = Volatile.Read(ref _pendingCount);
            int i = Volatile.Read(ref _inFlightCount);
            int f = Volatile.Read(ref _failedCount);
            // A failed upload keeps this true for the rest of the session, even once nothing is
            // pending or in flight.
            return (p + i + f) > 0;
        }
    }

    /// <summary>
    /// True when the drain loop is currently paused. UI surfaces this so the
    /// context-menu "Pause"/"Resume" toggle reflects the live state.
    /// </summary>
    public bool IsPaused => _paused;

    /// <summary>
    /// Suspend (true) or resume (false) draining. New work continues to
    /// enqueue and dirty rows continue to be persisted, but the background
    /// loop blocks before picking up the next item until resumed. Already
    /// in-flight uploads complete normally.
    /// </summary>
    public void SetPaused(bool paused)
    {
        // Repeating the current state is a no-op, so the signal is not reset or set again.
        if (_paused == paused) return;
        _paused = paused;
        if (paused)
        {
            // _paused is set before the signal is reset. The loop checks the flag first and waits
            // only when the flag is set.
            _resumeSignal.Reset();
        }
        else
        {
            _resumeSignal.Set();
        }
    }

    /// <summary>
    /// Persist the record and enqueue it for write-back. Returns once the
    /// row has been persisted; the upload itself happens asynchronously.
    /// </summary>
    public async Task EnqueueAsync(DirtyWriteRecord record, CancellationToken ct)
    {
        // The row is persisted before the record reaches the channel. If the process dies between
        // the two steps, the startup scan in ExecuteAsync still finds the row and re-queues it.
        await _meta.EnqueueDirtyAsync(record, ct).ConfigureAwait(false);
        // The startup scan may already have queued this row.
        if (!_queuedIds.TryAdd(record.Id, 0)) return;
        await _channel.Writer.WriteAsync(record, ct).ConfigureAwait(false);
        // The counter goes up only after the channel write succeeds, so a cancelled WriteAsync
        // leaves the pending count unchanged.
        Interlocked.Increment(ref _pendingCount);
        // Subscriber exceptions are swallowed so a faulty handler cannot make the caller think the
        // enqueue failed after the row was already persisted and queued.
        try { EntryEnqueued?.Invoke(record); } catch { /* swallow */ }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // In offline mode dirty rows remain persisted and unprocessed until a later online start.
        if (_opts.Offline)
        {
            _log?.LogInformation("WriteBackQueue: offline mode — drain loop disabled.");
            return;
        }

        // Pick up any rows that were dirty before this process started
        // (e.g. app was killed mid-upload).
        var existing = await _meta.ListDirtyAsync(stoppingToken).ConfigureAwait(false);
        // Startup rows go through the same counting and event path as new enqueues.
        foreach (var rec in existing)
        {
            if (!_queuedIds.TryAdd(rec.Id, 0)) continue;
            await _channel.Writer.WriteAsync(rec, stoppingToken).ConfigureAwait(false);
            Interlocked.Increment(ref _pendingCount);
            try { EntryEnqueued?.Invoke(rec); } catch { /* swallow */ }
        }

        try
        {
            await foreach (var rec in _channel.Reader.ReadAllAsync(stoppingToken).ConfigureAwait(false))
            {
                // Block here while paused. Already-in-flight uploads finish
                // out-of-band; new work accumulates in the channel until the
                // user resumes (or shutdown).
                if (_paused)
                {
                    // This is a blocking wait on the loop's thread, not an await. On shutdown it
                    // throws OperationCanceledException, which the outer handler treats as a
                    // normal exit.
                    _resumeSignal.Wait(stoppingToken);
                }
                // Pending is decremented only after the pause gate, so items waiting while paused
                // still count as pending and keep HasOutstandingWork true.
                Interlocked.Decrement(ref _pendingCount);
                _queuedIds.TryRemove(rec.Id, out _);
                Interlocked.Increment(ref _inFlightCount);
                try { EntryStarted?.Invoke(rec); } catch { /* swallow */ }

                try
                {
                    // Each retry re-runs FlushOneAsync from the start, including the conflict HEAD
                    // and a fresh read of the scratch file.
                    await S3TransientRetry.RunAsync(
                        c => FlushOneAsync(rec, c),
                        $"write-back '{rec.Key}'",
                        _log,
                        stoppingToken,
                        5).ConfigureAwait(false);

                    Interlocked.Decrement(ref _inFlightCount);
                    try { EntryCompleted?.Invoke(rec); } catch { /* swallow */ }
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    // On shutdown the row is not marked failed. It stays dirty and is picked up
                    // again by the startup scan.
                    Interlocked.Decrement(ref _inFlightCount);
                    throw;
                }
                catch (Exception ex)
                {
                    Interlocked.Increment(ref _failedCount);
                    _log?.LogError(ex,
                        "Write-back FAILED after retries for '{Key}' — file is NOT on S3 yet; will retry on next launch. Total failed this session: {Failed}.",
                        LogScrubber.Key(rec.Key), Volatile.Read(ref _failedCount));
                    // Mark failed so the next startup scan can retry.
                    _uploadKeys.TryRemove(rec.Id, out _);
                    await _meta.MarkDirtyFailedAsync(rec.Id, ex.Message, stoppingToken).ConfigureAwait(false);
                    // In-flight is decremented only after MarkDirtyFailedAsync returns, so the
                    // record is never absent from both in-flight and failed while its row is being
                    // updated.
                    Interlocked.Decrement(ref _inFlightCount);
                    try { EntryFailed?.Invoke(rec, ex); } catch { /* swallow */ }
                }
            }
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
            // The counts logged here are whatever remained when cancellation arrived. Those rows
            // remain in the metadata cache for the next start.
            int failed = Volatile.Read(ref _failedCount);
            if (failed > 0)
                _log?.LogError(
                    "WriteBackQueue: drain loop exiting on shutdown with {Failed} FAILED upload(s) this session ({Pending} pending, {InFlight} in-flight). Those files are NOT on S3 yet and will retry on next launch.",
                    failed, _pendingCount, _inFlightCount);
            else
                _log?.LogInformation("WriteBackQueue: drain loop exiting on shutdown ({Pending} pending, {InFlight} in-flight rows persisted for next start).", _pendingCount, _inFlightCount);
        }
    }

    public override void Dispose()
    {
        // The signal is disposed here; base.Dispose follows it.
        _resumeSignal.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// The order is: conflict check, upload, inode cache update, dirty row marked complete, then
    /// scratch deleted. If an earlier step throws, the later ones are skipped and the scratch file
    /// stays for a retry.
    /// </summary>
    public async Task FlushOneAsync(DirtyWriteRecord rec, CancellationToken ct)
    {
        // Conflict check: HEAD current S3 etag for the ORIGINAL key. If it
        // differs from what we cached locally (i.e. someone else modified the
        // remote since we cached it), upload to a conflicted-copy key instead
        // so neither version is silently overwritten.
        //
        // Best-effort: if HEAD fails we proceed with the original upload.
        string uploadKey = rec.Key;
        // A repeated attempt for the same record reuses the key chosen by its first attempt,
        // so its own earlier upload is not taken for a remote change.
        bool resolved = _uploadKeys.TryGetValue(rec.Id, out var priorKey);
        if (resolved) uploadKey = priorKey!;
        var cached = await _meta.TryGetAsync(rec.Key, ct).ConfigureAwait(false);

        // Carry forward the cached creation time onto the uploaded object
        // as metadata, rather than bumping it on every upload.
        var preserveMetadata = (IDictionary<string, string>?)null;
        if (cached?.CreationTimeUtc != null)
        {
            preserveMetadata = new Dictionary<string, string>
            {
                ["foundation-created"] =
                    cached.CreationTimeUtc.Value.ToUniversalTime()
                          .ToString("O", System.Globalization.CultureInfo.InvariantCulture),
            };
        }
        // Quotes are trimmed on both sides so a quoted and an unquoted form of the same ETag
        // compare equal.
        var cachedEtag = (cached?.Etag ?? string.Empty).Trim('"');
        // With no cached ETag there is nothing to compare against, so no HEAD is sent and the
        // upload always uses the original key.
        if (!resolved && !string.IsNullOrEmpty(cachedEtag))
        {
            try
            {
                var head = await _s3.HeadObjectAsync(_opts.Bucket, rec.Key, ct).ConfigureAwait(false);
                if (head.Exists)
                {
                    var remote = (head.ETag ?? string.Empty).Trim('"');
                    // An empty remote ETag is not treated as a conflict.
                    if (!string.IsNullOrEmpty(remote) &&
                        !string.Equals(remote, cachedEtag, StringComparison.Ordinal))
                    {
                        // For example, "docs/report.pdf" becomes "docs/report (Conflicted copy
                        // from {machine} yyyyMMdd HHmmss).pdf" in the same folder.
                        uploadKey = BuildConflictedCopyKey(rec.Key, Environment.MachineName, DateTime.UtcNow);
                        _log?.LogWarning(
                            "WriteBackQueue: conflict on '{Key}' — S3 etag {S3Etag} != cached {CachedEtag}; rerouting to '{ConflictKey}'.",
                            LogScrubber.Key(rec.Key), LogScrubber.Mask(remote, 2), LogScrubber.Mask(cachedEtag, 2), LogScrubber.Key(uploadKey));
                    }
                }
            }
            catch (Exception ex)
            {
                _log?.LogWarning(ex, "WriteBackQueue: HEAD for conflict check on '{Key}' failed; proceeding with original key.", LogScrubber.Key(rec.Key));
            }
        }

        _uploadKeys[rec.Id] = uploadKey;
        var fi = new FileInfo(rec.ScratchPath);

        string? etag;
        // Optional upload-bandwidth throttle; a non-positive value disables it.
        var partSize = Math.Max(_opts.ChunkSize, MIN_MULTIPART_PART_SIZE);
        long? maxBps = _opts.MaxUploadBytesPerSecond;
        // FileShare.ReadWrite lets other writers keep the scratch file open while it is read for
        // upload.
        using var inner = new FileStream(rec.ScratchPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, bufferSize: 4096, useAsync: true);
        Stream stream = (maxBps is { } b && b > 0) ? new ThrottledStream(inner, b, true) : inner;
        try
        {
            // The length is taken when fi is created. A file exactly partSize long still goes
            // through the single PutObject path.
            if (fi.Length <= partSize)
            {
                // Small file: skip the multipart bookkeeping entirely and
                // upload in a single PutObject.
                var bytes = new byte[fi.Length];
                int offset = 0;
                while (offset < bytes.Length)
                {
                    int n = await stream.ReadAsync(bytes.AsMemory(offset, bytes.Length - offset), ct).ConfigureAwait(false);
                    // If the file shrinks after fi was read, the loop stops early and the unread
                    // tail of the buffer stays zero-filled.
                    if (n == 0) break;
                    offset += n;
                }
                var putResp = await _s3.PutObjectAsync(_opts.Bucket, uploadKey, bytes, contentType: null, preserveMetadata, ct).ConfigureAwait(false);
                etag = putResp.ETag;
            }
            else
            {
                var mp = await _s3.UploadStreamMultipartAsync(
                    bucket: _opts.Bucket,
                    key: uploadKey,
                    source: stream,
                    contentType: null,
                    partSize: partSize,
                    metadata: preserveMetadata,
                    ct: ct).ConfigureAwait(false);
                etag = mp.ETag;
            }
        }
        finally
        {
            // Only the wrapper is disposed here; the inner FileStream is released by its using
            // declaration.
            if (stream is ThrottledStream th) th.Dispose();
        }

        var sameKey = string.Equals(uploadKey, rec.Key, StringComparison.Ordinal);
        // For the original key, an existing cache row is updated in place. If there is no row for
        // that key, no row is created.
        var updated = await _meta.TryGetAsync(uploadKey, ct).ConfigureAwait(false);
        // The conflicted-copy key has no row in the cache yet; create one from
        // the upload result so the next listing/GetFileInfo already sees it.
        if (updated is null && !sameKey)
        {
            updated = new InodeRecord
            {
                Key = uploadKey,
                CreationTimeUtc = cached?.CreationTimeUtc,
            };
        }
        if (updated is not null)
        {
            // The stored ETag is trimmed of quotes so the next conflict check compares like with
            // like.
            updated.Etag = (etag ?? string.Empty).Trim('"');
            updated.Size = fi.Length;
            updated.LastModifiedUtc = DateTime.UtcNow;
            updated.LastSyncedUtc = DateTime.UtcNow;
            updated.Dirty = false;
            await _meta.UpsertAsync(updated, ct).ConfigureAwait(false);
        }

        // Mark the dirty row complete and clean up scratch file.
        await _meta.MarkDirtyCompleteAsync(rec.Id, ct).ConfigureAwait(false);
        _uploadKeys.TryRemove(rec.Id, out _);
        // The scratch file is deleted only after the row is marked complete, so a failure in
        // marking leaves the data available for another attempt.
        try { File.Delete(rec.ScratchPath); } catch { /* scratch may already be gone */ }

        if (!sameKey)
        {
            // The conflict is reported only after the copy is uploaded and recorded, so
            // subscribers never see a conflict key that does not exist yet.
            try { ConflictDetected?.Invoke(rec, uploadKey); } catch { /* swallow */ }
        }
    }

    /// <summary>
    /// Build a conflicted-copy key by inserting " (Conflicted copy from
    /// {machine} {timestamp})" before the file extension. No extension →
    /// just appended at the end.
    /// </summary>
    internal static string BuildConflictedCopyKey(string originalKey, string machineName, DateTime utcNow)
    {
        // An empty key cannot yield a usable leaf name, so it is rejected.
        if (string.IsNullOrEmpty(originalKey)) throw new ArgumentException("Original key required.", nameof(originalKey));

        // Split off any directory prefix so we only modify the leaf name.
        int slash = originalKey.LastIndexOf('/');
        // For "a/b/c.txt" the prefix is "a/b/" and the leaf is "c.txt"; a key with no slash has an
        // empty prefix.
        var dirPrefix = slash >= 0 ? originalKey.Substring(0, slash + 1) : string.Empty;
        var leaf = slash >= 0 ? originalKey.Substring(slash + 1) : originalKey;

        string stem, ext;
        int dot = leaf.LastIndexOf('.');
        // A dot at position 0 does not count as an extension, so ".env" becomes ".env (Conflicted
        // copy from …)". For "x.tar.gz" only ".gz" is kept as the extension.
        if (dot > 0) { stem = leaf.Substring(0, dot); ext = leaf.Substring(dot); }
        else { stem = leaf; ext = string.Empty; }

        var ts = utcNow.ToString("yyyyMMdd HHmmss", CultureInfo.InvariantCulture);
        // A blank machine name falls back to "unknown" so the suffix never contains an empty slot.
        var machine = string.IsNullOrWhiteSpace(machineName) ? "unknown" : machineName;
        return $"{dirPrefix}{stem} (Conflicted copy from {machine} {ts}){ext}";
    }
}
