using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Foundation.RemoteDrive;
using Foundation.RemoteDrive.Cache;
using Foundation.S3.Drive.Cache;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Foundation.S3.Drive
{
    /// <summary>
    /// Hosted background service that keeps the local cache fresh and -- in
    /// <see cref="CacheSyncMode.FullSync"/> mode -- warms it with
    /// object content.
    ///
    /// Responsibilities:
    ///
    /// <list type="bullet">
    /// <item><description><b>Metadata enumeration.</b> A BFS over the bucket
    /// tree from <see cref="S3DriveOptions.RootPrefix"/>, seeding every
    /// directory through the <see cref="BucketSeeder"/> and reading its
    /// children back with <see cref="IMetadataCache.ListChildrenAsync"/> to
    /// find the sub-directories.</description></item>
    /// <item><description><b>Content warm pass (FullSync only).</b> After the
    /// metadata pass, list all files in BFS order, sort by
    /// <see cref="InodeRecord.LastModifiedUtc"/> descending, and chunk-walk
    /// each one through <see cref="IChunkCache.WarmAsync"/>. Throttled by a
    /// wall-clock byte budget and idles when foreground reads are recent.</description></item>
    /// </list>
    ///
    /// Triggers:
    /// <list type="bullet">
    /// <item><description>Timer -- initial burst runs on start, then every
    /// <see cref="S3DriveOptions.SyncReListInterval"/>.</description></item>
    /// <item><description>Foreground quiet period -- the warm loop waits until
    /// <see cref="S3DriveOptions.ForegroundQuietPeriod"/> has passed since the
    /// last foreground read.</description></item>
    /// <item><description>Metered connection -- the warm loop pauses while the
    /// connection is metered.</description></item>
    /// </list>
    ///
    /// Cancellation: respects the host-supplied
    /// <see cref="CancellationToken"/> at every batch boundary and between
    /// per-prefix / per-chunk loops.
    /// </summary>
    public sealed class BucketCrawler : BackgroundService
    {
        private readonly S3DriveOptions _opts;
        private readonly BucketSeeder _seeder;
        private readonly IMetadataCache _meta;
        private readonly IChunkCache _chunks;
        private readonly ILogger<BucketCrawler> _log;

        // Live progress counters read by the tray UI. All are Interlocked-
        // accessed; access from the UI thread is just a snapshot read.
        private long _keysSeen;        // metadata-indexed file count
        private long _keysWarmed;       // full-sync: files warmed
        private long _bytesWarmed;      // full-sync: bytes downloaded
        private long _bytesEstimatedTotal; // full-sync: sum of file sizes seen this pass
        /// <summary>
        /// Stays 0 until the first metadata crawl finishes, so the snapshot can report null instead
        /// of year 1.
        /// </summary>
        private long _lastListedAtUtcTicks; // 0 = never; else UtcNow.Ticks of last complete pass
        /// <summary>
        /// Stored as int because Interlocked has no overload for the enum type; SetPhase writes it
        /// and GetProgressSnapshot reads it back.
        /// </summary>
        private int  _phase;            // (int) CrawlerPhase

        public BucketCrawler(
            S3DriveOptions opts,
            BucketSeeder seeder,
            IMetadataCache meta,
            IChunkCache chunks,
            ILogger<BucketCrawler>? log = null)
        {
            _opts = opts;
            _seeder = seeder;
            _meta = meta;
            _chunks = chunks;
            // The logger may be null here despite the null-forgiving operator, so every call site
            // uses ?. to avoid a NullReferenceException.
            _log = log!;
        }

        /// <summary>
        /// Raised after each metadata crawl of an iteration, before optional
        /// content warming.
        /// </summary>
        public event Action? MetadataCrawlComplete;

        /// <summary>
        /// Live snapshot of crawler state for the tray UI. Cheap to call from
        /// any thread; values are interlocked-read so the caller never needs
        /// to lock.
        /// </summary>
        public CrawlerProgressSnapshot GetProgressSnapshot()
        {
            long ticks = System.Threading.Interlocked.Read(in _lastListedAtUtcTicks);
            // Compare-exchanging 0 with 0 never changes the value; it only gives an atomic read of
            // the int.
            int phaseInt = System.Threading.Interlocked.CompareExchange(ref _phase, 0, 0);
            return new CrawlerProgressSnapshot(
                (CrawlerPhase)phaseInt,
                System.Threading.Interlocked.Read(in _keysSeen),
                System.Threading.Interlocked.Read(in _keysWarmed),
                System.Threading.Interlocked.Read(in _bytesWarmed),
                System.Threading.Interlocked.Read(in _bytesEstimatedTotal),
                ticks == 0 ? null : new DateTime(ticks, DateTimeKind.Utc));
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Both disabled modes return before the loop, so a hosted crawler in these modes never
            // touches the cache or the bucket.
            if (_opts.SyncMode == CacheSyncMode.OnDemand)
            {
                _log?.LogInformation("BucketCrawler: OnDemand mode — crawler disabled.");
                return;
            }
            if (_opts.Offline)
            {
                _log?.LogInformation("BucketCrawler: Offline mode — crawler disabled.");
                return;
            }

            _log?.LogSystemOrInfo(
                $"BucketCrawler starting: mode={_opts.SyncMode}, reListInterval={_opts.SyncReListInterval}, " +
                (_opts.SyncMode == CacheSyncMode.FullSync
                    ? $"rateLimit={_opts.FullSyncMaxBytesPerSecond}B/s, quietPeriod={_opts.ForegroundQuietPeriod}"
                    : "(metadata only)"));

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    await DoMetadataCrawlAsync(stoppingToken).ConfigureAwait(false);
                    // Guarded separately so a throwing subscriber cannot skip the warm pass or be
                    // counted as a failed iteration.
                    try { MetadataCrawlComplete?.Invoke(); }
                    catch (Exception ex) { _log?.LogWarning(ex, "BucketCrawler: MetadataCrawlComplete handler threw; continuing."); }

                    if (_opts.SyncMode == CacheSyncMode.FullSync)
                        await DoContentWarmPassAsync(stoppingToken).ConfigureAwait(false);

                    SetPhase(CrawlerPhase.Idle);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation can arrive from any await in the iteration; leaving the loop
                    // here avoids logging shutdown as a failure.
                    break;
                }
                catch (Exception ex)
                {
                    // Any other error ends only this iteration. The phase is reset so the UI does
                    // not stay stuck on IndexingMetadata or WarmingContent.
                    _log?.LogWarning(ex, "BucketCrawler iteration failed; will retry after interval.");
                    SetPhase(CrawlerPhase.Idle);
                }

                try
                {
                    // The interval is measured from the end of an iteration, so a long warm pass
                    // pushes the next crawl back by its own length.
                    await Task.Delay(_opts.SyncReListInterval, stoppingToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }

            _log?.LogInformation("BucketCrawler stopped.");
        }

        // ----- metadata crawl --------------------------------------------

        private async Task DoMetadataCrawlAsync(CancellationToken ct)
        {
            SetPhase(CrawlerPhase.IndexingMetadata);

            string root = NormalizeRootPrefix(_opts.RootPrefix);

            // BFS over the directory tree, level by level.
            var queue = new Queue<string>();
            queue.Enqueue(root);
            long visited = 0;

            while (queue.Count > 0)
            {
                ct.ThrowIfCancellationRequested();

                string prefix = queue.Dequeue();
                try
                {
                    // The directory has to be seeded before its children are read back, because
                    // the sub-directories are discovered only from the cache.
                    await _seeder.SeedDirectoryAsync(prefix, ct).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _log?.LogWarning(ex,
                        "BucketCrawler: seed failed for prefix '{Prefix}'", prefix);
                    // A failed prefix is skipped along with its whole subtree for this pass. The
                    // crawl carries on and the timestamp is still updated.
                    continue;
                }

                // Walk back what we just seeded to find the sub-directories.
                IReadOnlyList<InodeRecord> children = await _meta
                    .ListChildrenAsync(prefix, ct)
                    .ConfigureAwait(false);

                foreach (InodeRecord child in children)
                {
                    if (!child.IsDirectory) continue;
                    // Keys are treated as prefixes, so a trailing slash is ensured. Example:
                    // "photos" is queued as "photos/".
                    string subPrefix = child.Key.EndsWith("/", StringComparison.Ordinal)
                        ? child.Key
                        : child.Key + "/";
                    queue.Enqueue(subPrefix);
                }

                visited++;
            }

            // Written only after the queue drains. A cancelled or throwing crawl leaves the
            // previous timestamp in place.
            Interlocked.Exchange(ref _lastListedAtUtcTicks, DateTime.UtcNow.Ticks);
            _log?.LogInformation(
                $"BucketCrawler: metadata crawl complete ({visited} prefix(es) visited).");
        }

        // ----- content warm pass (FullSync) ------------------------------

        /// <summary>
        /// FullSync content pass: after the metadata crawl populates the
        /// inode cache, walk all files in BFS order, sort by
        /// <see cref="InodeRecord.LastModifiedUtc"/> descending, and chunk-walk
        /// each one through <see cref="IChunkCache.WarmAsync"/>. Throttled via
        /// a wall-clock budget; idles between chunks when foreground reads are
        /// recent.
        /// </summary>
        private async Task DoContentWarmPassAsync(CancellationToken ct)
        {
            SetPhase(CrawlerPhase.WarmingContent);

            // Step 1: gather all files after the metadata crawl has
            // primed the cache.
            List<InodeRecord> files = await CollectAllFilesAsync(ct).ConfigureAwait(false);

            // Step 2: descending LastModifiedUtc -- recently-touched files
            // come first.
            files.Sort((a, b) => b.LastModifiedUtc.CompareTo(a.LastModifiedUtc));

            long totalBytesToWarm = 0;
            foreach (InodeRecord f in files)
                totalBytesToWarm += Math.Max(0, f.Size);
            // KeysSeen is set by the warm pass, not the metadata crawl, so it stays 0 in
            // metadata-only mode.
            Interlocked.Exchange(ref _keysSeen, (long)files.Count);
            Interlocked.Exchange(ref _bytesEstimatedTotal, totalBytesToWarm);

            long bytesWarmedThisPass = 0;
            long keysWarmedThisPass = 0;

            var sw = Stopwatch.StartNew();
            // The minimum of 1 prevents division by zero below when the option is 0 or negative.
            long rateLimit = Math.Max(1, _opts.FullSyncMaxBytesPerSecond);
            bool budgetHit = false;

            foreach (InodeRecord inode in files)
            {
                if (budgetHit) break;
                ct.ThrowIfCancellationRequested();

                // Chunk-walk the entire file.
                long warmedForKey = 0;
                int chunkSize = _opts.ChunkSize;
                long offset = 0;
                // Files of size 0 or less run no chunks and are not counted as warmed.
                while (offset < inode.Size)
                {
                    ct.ThrowIfCancellationRequested();

                    // Metered connection: pause until it clears.
                    if (_opts.NetworkCostProbe is { } meteredProbe
                        && meteredProbe.GetStatus() == NetworkCostStatus.Metered)
                    {
                        SetPhase(CrawlerPhase.PausedMetered);
                        _log?.LogInformation("BucketCrawler: connection metered — pausing warm pass.");
                        // This pass polls every MeteredRecheckInterval and waits for as long as
                        // the connection stays metered. Only cancellation ends it early.
                        while (meteredProbe.GetStatus() == NetworkCostStatus.Metered)
                        {
                            ct.ThrowIfCancellationRequested();
                            try { await Task.Delay(_opts.MeteredRecheckInterval, ct).ConfigureAwait(false); }
                            catch (OperationCanceledException) { throw; }
                        }
                        _log?.LogInformation("BucketCrawler: connection unmetered — resuming warm pass.");
                        SetPhase(CrawlerPhase.WarmingContent);
                    }

                    // Quiet-period gate: wait until foreground reads have
                    // cooled off.
                    while (true)
                    {
                        // Recomputed on every loop so that a read arriving during the delay
                        // extends the wait. Example: quiet period 10 s, read 3 s ago gives a 7 s
                        // sleep, then a recheck.
                        TimeSpan sinceFg = DateTime.UtcNow - _chunks.LastForegroundReadUtc;
                        if (sinceFg >= _opts.ForegroundQuietPeriod) break;
                        try
                        {
                            await Task.Delay(
                                _opts.ForegroundQuietPeriod - sinceFg, ct)
                                .ConfigureAwait(false);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                    }

                    // The last chunk is trimmed to the remaining bytes. Example: size 10 MiB with
                    // 4 MiB chunks gives lengths 4, 4 and 2.
                    int chunkLen = (int)Math.Min(chunkSize, inode.Size - offset);
                    WarmResult r = await _chunks
                        .WarmAsync(inode.Key, inode.Etag, offset, chunkLen, ct)
                        .ConfigureAwait(false);

                    // A budget result stops the whole pass, not just this file; the outer loop
                    // checks budgetHit before the next file.
                    if (r == WarmResult.BudgetExceeded)
                    {
                        budgetHit = true;
                        break;
                    }
                    if (r == WarmResult.Warmed)
                    {
                        warmedForKey += chunkLen;
                        bytesWarmedThisPass += chunkLen;
                        Interlocked.Add(ref _bytesWarmed, chunkLen);

                        // Wall-clock throttle: per-second budget over the
                        // entire pass.
                        long elapsedMs = sw.ElapsedMilliseconds;
                        // The target time for the bytes warmed so far. Example: 5,000,000 bytes at
                        // 1,000,000 B/s allows 5000 ms, so at 3200 ms elapsed it sleeps 1800 ms.
                        // Cached chunks add nothing, so they are never throttled.
                        long allowedMs = bytesWarmedThisPass * 1000 / rateLimit;
                        if (allowedMs > elapsedMs)
                        {
                            // Capped because Task.Delay takes an int of milliseconds.
                            int sleep = (int)Math.Min(int.MaxValue, allowedMs - elapsedMs);
                            try { await Task.Delay(sleep, ct).ConfigureAwait(false); }
                            catch (OperationCanceledException) { throw; }
                        }
                    }
                    // Already-cached chunks fall through with no cost.

                    offset += chunkSize;
                }

                // A file counts as warmed only if at least one chunk was actually downloaded.
                // Fully cached files are not counted.
                if (warmedForKey > 0)
                {
                    keysWarmedThisPass++;
                    Interlocked.Increment(ref _keysWarmed);
                }
            }

            _log?.LogInformation(
                $"BucketCrawler: warm pass complete. keysWarmed={keysWarmedThisPass}, " +
                $"bytesWarmed={bytesWarmedThisPass}, budgetHit={budgetHit}, elapsed={sw.Elapsed}.");
        }

        private async Task<List<InodeRecord>> CollectAllFilesAsync(CancellationToken ct)
        {
            var files = new List<InodeRecord>();
            var queue = new Queue<string>();
            queue.Enqueue(NormalizeRootPrefix(_opts.RootPrefix));
            while (queue.Count > 0)
            {
                ct.ThrowIfCancellationRequested();
                string prefix = queue.Dequeue();
                IReadOnlyList<InodeRecord> children = await _meta
                    .ListChildrenAsync(prefix, ct)
                    .ConfigureAwait(false);
                foreach (InodeRecord child in children)
                {
                    // Directory keys get the same trailing-slash handling as in the metadata crawl
                    // so that both walks query the same prefixes.
                    if (child.IsDirectory)
                    {
                        string sub = child.Key.EndsWith("/", StringComparison.Ordinal)
                            ? child.Key : child.Key + "/";
                        queue.Enqueue(sub);
                    }
                    else
                    {
                        files.Add(child);
                    }
                }
            }
            return files;
        }

        private void SetPhase(CrawlerPhase phase)
        {
            Interlocked.Exchange(ref _phase, (int)phase);
        }

        private static string NormalizeRootPrefix(string p)
        {
            // An empty root means the bucket root. Example: "\\a\\b\\" becomes "a/b/", and "/"
            // becomes "".
            if (string.IsNullOrEmpty(p)) return string.Empty;
            string trimmed = p.Replace('\\', '/').Trim('/');
            return string.IsNullOrEmpty(trimmed) ? string.Empty : trimmed + "/";
        }
    }

    /// <summary>
    /// Read-only snapshot of crawler state, suitable for the tray UI. Cheap
    /// to copy (all primitive fields).
    /// </summary>
    /// <param name="Phase">Current crawler phase.</param>
    /// <param name="KeysSeen">Files counted by the last content warm pass (FullSync only).</param>
    /// <param name="KeysWarmed">Files with at least one chunk warmed (FullSync only).</param>
    /// <param name="BytesWarmed">Bytes downloaded to the chunk cache (FullSync only).</param>
    /// <param name="BytesEstimatedTotal">
    /// Sum of file sizes seen by the last content warm pass. The UI uses this
    /// as the maximum for its progress bar.
    /// </param>
    /// <param name="LastListedUtc">
    /// Wall-clock time of the last complete metadata crawl pass. <c>null</c>
    /// if no pass has completed yet in this process's lifetime.
    /// </param>
    public readonly record struct CrawlerProgressSnapshot(
        CrawlerPhase Phase,
        long KeysSeen,
        long KeysWarmed,
        long BytesWarmed,
        long BytesEstimatedTotal,
        DateTime? LastListedUtc);
}
