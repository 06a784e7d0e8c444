using Foundation.RemoteDrive.Cache;
using Foundation.S3.Drive.Internal;
using Foundation.S3.Models;
using Microsoft.Extensions.Logging;

namespace Foundation.S3.Drive.Cache;

/// <summary>
/// Walks the S3 bucket in directory-shaped passes and writes file and directory
/// rows into the metadata cache. The cache is populated lazily, one prefix at a time.
///
/// Lifecycle:
///   SeedDirectoryAsync  — lists the immediate children of a prefix and syncs the cache.
///   SeedSingleAsync     — HEADs a single key and upserts its row.
///   Invalidate          — forces the next SeedDirectoryAsync for a prefix to re-list.
/// </summary>
public sealed class BucketSeeder
{
    private readonly S3DriveOptions _opts;
    private readonly S3Client _s3;
    private readonly Foundation.RemoteDrive.Cache.IMetadataCache _cache;
    private readonly ILogger<BucketSeeder>? _log;

    /// <summary>
    /// Record of which prefixes have been seeded and when. Key = parentPrefix,
    /// value = DateTime.UtcNow of last successful SeedDirectoryAsync.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, DateTime>
        _prefixSeededAt = new(StringComparer.Ordinal);

    /// <summary>
    /// Per-prefix async gates — ensures only one coroutine seeds a given prefix at a time.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, SemaphoreSlim>
        _prefixLocks = new(StringComparer.Ordinal);

    public BucketSeeder(
        S3DriveOptions opts,
        S3Client s3,
        Foundation.RemoteDrive.Cache.IMetadataCache cache,
        ILogger<BucketSeeder>? log = null)
    {
        _opts  = opts;
        _s3    = s3;
        _cache = cache;
        _log   = log;
    }

    /// <summary>
    /// List the immediate children of <paramref name="parentPrefix"/> from S3,
    /// upsert rows for each, and delete non-dirty cache rows for keys that are
    /// no longer present.
    /// Skips the fetch if the prefix was seeded within <see cref="S3DriveOptions.ListingTtl"/>.
    /// In offline mode returns immediately.
    /// </summary>
    public async Task SeedDirectoryAsync(string parentPrefix, CancellationToken ct = default)
    {
        if (_opts.Offline) return;
        // A null prefix is treated as the bucket root "", which shares its TTL entry and gate with
        // "".
        var prefix = parentPrefix ?? string.Empty;

        // ── TTL / already-seeded check ───────────────────────────────────────
        if (_prefixSeededAt.TryGetValue(prefix, out var seededAt)
            && DateTime.UtcNow - seededAt < _opts.ListingTtl)
        {
            return;
        }

        // ── Per-prefix single-flight gate ───────────────────────────────────
        var gate = _prefixLocks.GetOrAdd(prefix, _ => new SemaphoreSlim(1, 1));
        // If ct is cancelled while waiting, WaitAsync throws before the try, so Release is never
        // called for a gate that was not taken.
        await gate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Re-check once we own the lock — another coroutine may have
            // finished the fetch while we were waiting.
            if (_prefixSeededAt.TryGetValue(prefix, out var seededAt2)
                && DateTime.UtcNow - seededAt2 < _opts.ListingTtl)
            {
                // Without this re-check, callers queued behind a finished seed would each re-list
                // the same prefix.
                return;
            }

            // Keys under the soft-delete prefix are never cached or counted as seen. Any cached
            // rows for them are therefore evicted below unless dirty.
            var trashPrefix = Foundation.S3.Drive.SoftDelete.SoftDeleteService
                .NormalizePrefix(_opts.SoftDeletePrefix);

            string? continuation = null;
            // Track seen keys for stale-child eviction after all pages are processed.
            var seenKeys = new HashSet<string>(StringComparer.Ordinal);

            do
            {
                // The token is copied into a local so every retry of this page re-sends the same
                // token, even after continuation changes.
                var pageToken = continuation;
                var page = await S3TransientRetry.RunAsync(
                    c => _s3.ListObjectsV2Async(
                        _opts.Bucket, prefix: prefix, delimiter: "/",
                        continuationToken: pageToken, cancellationToken: c),
                    $"ListObjectsV2('{prefix}')",
                    _log,
                    ct)
                    .ConfigureAwait(false);

                // ── Upsert S3 objects ────────────────────────────────────────
                foreach (var obj in page.Contents)
                {
                    // Skip the prefix-object itself (zero-byte "folder marker").
                    if (string.Equals(obj.Key, prefix, StringComparison.Ordinal))
                        continue;
                    // Skip soft-deleted objects.
                    if (obj.Key.StartsWith(trashPrefix, StringComparison.Ordinal))
                        continue;

                    // Only keys recorded here survive eviction. The prefix marker and trash keys
                    // are skipped, so cached rows for them are candidates for deletion.
                    seenKeys.Add(obj.Key);

                    var record = InodeFromS3Object(obj, prefix);

                    // Keys ending in "/" with size 0 are directory markers.
                    if (obj.Key.EndsWith("/", StringComparison.Ordinal) && obj.Size == 0)
                    {
                        record.IsDirectory = true;
                        record.IsSyntheticPrefix = false;
                        record.Name = record.Name.Length == 0 ? record.Name : record.Name;
                    }

                    await _cache.UpsertAsync(record, ct).ConfigureAwait(false);
                }

                // ── Upsert S3 common prefixes as directory inodes ────────────
                foreach (var cp in page.CommonPrefixes)
                {
                    if (cp.StartsWith(trashPrefix, StringComparison.Ordinal))
                        continue;

                    seenKeys.Add(cp);

                    var dirRecord = SyntheticDirInode(cp, prefix);
                    await _cache.UpsertAsync(dirRecord, ct).ConfigureAwait(false);
                }

                // A page marked truncated but carrying no token also ends the loop.
                continuation = page.IsTruncated ? page.NextContinuationToken : null;
            } while (continuation is not null);

            // ── Evict stale children ─────────────────────────────────────────
            // Any cached child that was not seen in this page walk and is not
            // dirty is stale — the object was deleted or renamed since last seed.
            try
            {
                // Eviction waits until every page is read, because a child listed on a later page
                // would otherwise be deleted early. Dirty rows are kept so local changes are not
                // lost. If eviction fails, it is only logged and the prefix is still stamped as
                // seeded.
                var cached = await _cache.ListChildrenAsync(prefix, ct).ConfigureAwait(false);
                foreach (var c in cached)
                {
                    if (!c.Dirty && !seenKeys.Contains(c.Key))
                        await _cache.DeleteAsync(c.Key, ct).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                _log?.LogDebug(ex, "Stale-child eviction skipped for {Prefix}", prefix);
            }

            // The stamp is written only after the listing completes. A listing that throws leaves
            // it unset, so the next call re-lists.
            _prefixSeededAt[prefix] = DateTime.UtcNow;
        }
        finally
        {
            // Release happens in finally so a failed or cancelled listing does not block later
            // seeds of this prefix.
            gate.Release();
        }
    }

    /// <summary>
    /// HEAD a single key and upsert its row.
    /// Returns null in offline mode or when the key does not exist on S3
    /// (in which case the key is marked negative in the cache).
    /// </summary>
    public async Task<InodeRecord?> SeedSingleAsync(string key, CancellationToken ct = default)
    {
        if (_opts.Offline) return null;

        var head = await _s3.HeadObjectAsync(_opts.Bucket, key, ct).ConfigureAwait(false);
        if (!head.Exists)
        {
            await _cache.MarkNegativeAsync(key, ct).ConfigureAwait(false);
            return null;
        }

        // Example: "a/b/c.txt" gives parent "a/b/" and name "c.txt". A key with no slash gives
        // parent "" and the whole key as name.
        var slash = key.LastIndexOf('/');
        // A missing LastModified is replaced with the current time. Surrounding quotes are trimmed
        // from the HEAD ETag, matching the listing form.
        var record = new InodeRecord
        {
            Key              = key,
            ParentPrefix     = slash < 0 ? string.Empty : key[..(slash + 1)],
            Name             = slash < 0 ? key : key[(slash + 1)..],
            IsDirectory      = false,
            Size             = head.ContentLength,
            Etag             = (head.ETag ?? string.Empty).Trim('"'),
            ContentType      = head.ContentType,
            LastModifiedUtc  = head.LastModified ?? DateTime.UtcNow,
            LastSyncedUtc    = DateTime.UtcNow,
        };

        await _cache.UpsertAsync(record, ct).ConfigureAwait(false);
        return record;
    }

    /// <summary>
    /// Discard the TTL-seeded flag for a prefix, forcing the next
    /// <see cref="SeedDirectoryAsync"/> call to re-list from S3.
    /// </summary>
    public void Invalidate(string parentPrefix)
    {
        // Only the TTL stamp is cleared. Cached rows stay until the next SeedDirectoryAsync
        // re-lists and evicts.
        _prefixSeededAt.TryRemove(parentPrefix ?? string.Empty, out _);
    }

    // ── Helpers ───────────────────────────────────────────────────────────────

    private static InodeRecord InodeFromS3Object(S3Object obj, string parentPrefix)
    {
        // A marker key such as "docs/" has nothing after its last slash, so its name is empty.
        var slash = obj.Key.LastIndexOf('/');
        // Surrounding quotes are trimmed from the listing ETag. A missing ETag becomes "".
        return new InodeRecord
        {
            Key             = obj.Key,
            ParentPrefix    = parentPrefix,
            Name            = slash < 0 ? obj.Key : obj.Key[(slash + 1)..],
            IsDirectory     = false,
            Size            = obj.Size,
            Etag            = (obj.ETag ?? string.Empty).Trim('"'),
            LastModifiedUtc = obj.LastModified,
            LastSyncedUtc   = DateTime.UtcNow,
        };
    }

    private static InodeRecord SyntheticDirInode(string dirKey, string parentPrefix)
    {
        // dirKey ends with "/", e.g. "docs/sub/"
        var trimmed  = dirKey.TrimEnd('/');
        // Example: "docs/sub/" trims to "docs/sub" and the name is "sub". A top-level "docs/"
        // gives "docs".
        var lastSlash = trimmed.LastIndexOf('/');
        return new InodeRecord
        {
            Key                  = dirKey,
            ParentPrefix         = parentPrefix,
            Name                 = lastSlash < 0 ? trimmed : trimmed[(lastSlash + 1)..],
            IsDirectory          = true,
            IsSyntheticPrefix    = true,
            Size                 = 0,
            Etag                 = string.Empty,
            LastModifiedUtc      = DateTime.UtcNow,
            LastSyncedUtc        = DateTime.UtcNow,
        };
    }
}
