using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Foundation.S3;
using Microsoft.Extensions.Logging;

namespace Foundation.S3.Drive.SoftDelete;

/// <summary>
/// <c>S3Client</c>-backed soft-delete service. Every operation is
/// self-contained: callers don't need the underlying object metadata
/// cached locally, nor do they need to know the manifest-vs-trashed
/// key layout.
///
/// Three entry points:
///
/// - <see cref="MoveToTrashAsync"/>: copy <c>key</c> →
///   <c>.trash/data/&lt;uuid&gt;/&lt;key&gt;</c>, then write
///   <c>.trash/manifest/&lt;uuid&gt;.json</c>, then delete the
///   original. The CopyObject happens BEFORE the original is deleted
///   so a failure part-way through can't lose the original.
///
/// - <see cref="ListTrashedAsync"/>: enumerate
///   <c>.trash/manifest/</c>, parse each JSON entry, sort by deletion
///   time descending.
///
/// - <see cref="RestoreAsync"/> + <see cref="PurgePermanentAsync"/>:
///   single-entry recover-or-delete.
/// </summary>
public sealed class SoftDeleteService
{
    private readonly S3DriveOptions _opts;
    private readonly S3Client _s3;
    private readonly ILogger<SoftDeleteService>? _log;

    /// <summary>
    /// Shared by serialize and deserialize, so manifests written with these options round-trip;
    /// null size and etag are omitted rather than written as null.
    /// </summary>
    private static readonly JsonSerializerOptions s_jsonOpts = new()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    public SoftDeleteService(S3DriveOptions opts, S3Client s3, ILogger<SoftDeleteService>? log = null)
    {
        _opts = opts ?? throw new ArgumentNullException(nameof(opts));
        _s3 = s3 ?? throw new ArgumentNullException(nameof(s3));
        _log = log;
    }

    /// <summary>
    /// True when the configuration permits soft-delete. The methods of
    /// this service don't check it themselves; callers gate on it.
    /// </summary>
    public bool IsEnabled => _opts.IsSoftDeleteEnabled;

    /// <summary>
    /// Effective trash prefix. Always ends with a forward slash so
    /// concatenating a manifest key is unambiguous.
    /// </summary>
    public string TrashPrefix => NormalizePrefix(_opts.SoftDeletePrefix);

    /// <summary>
    /// True when an S3 key lives inside the trash area (
    /// <c>.trash/data/&lt;uuid&gt;/...</c> or
    /// <c>.trash/manifest/&lt;uuid&gt;.json</c>).
    /// </summary>
    public bool IsTrashKey(string? key) =>
        !string.IsNullOrEmpty(key) && key.StartsWith(TrashPrefix, StringComparison.Ordinal);

    /// <summary>
    /// Move an existing object into the recycle bin. Returns the
    /// manifest descriptor on success.
    /// </summary>
    public async Task<TrashedEntry> MoveToTrashAsync(
        string originalKey,
        long? originalSize = null,
        string? originalEtag = null,
        CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(originalKey))
            throw new ArgumentException("Original key required.", nameof(originalKey));

        if (IsTrashKey(originalKey))
        {
            // Avoid trashing the trash. Callers shouldn't be passing
            // trash-area keys here, but if they somehow do, we don't
            // want to compound the mess with a nested
            // .trash/data/.trash/... copy.
            throw new InvalidOperationException(
                $"Refusing to move a trash-area key into the trash: '{originalKey}'.");
        }

        // The uuid is generated fresh on every call, so trashing the same key twice yields two
        // independent entries rather than overwriting the first.
        var uuid = Guid.NewGuid().ToString("N");
        // Example: prefix ".trash/", uuid "ab12", key "docs/a.txt" gives
        // ".trash/data/ab12/docs/a.txt"; the original key is kept verbatim after the uuid folder.
        var trashedKey = BuildTrashedKey(TrashPrefix, uuid, originalKey);
        var manifestKey = BuildManifestKey(TrashPrefix, uuid);
        var deletedUtc = DateTime.UtcNow;

        var entry = new TrashedEntry
        {
            Uuid = uuid,
            OriginalKey = originalKey,
            TrashedKey = trashedKey,
            DeletedUtc = deletedUtc,
            OriginalSize = originalSize,
            OriginalEtag = originalEtag,
        };

        // 1. Copy the object body. The original content is parked in
        //    the trash area before we issue the destructive DELETE.
        await _s3.CopyObjectAsync(_opts.Bucket, originalKey, _opts.Bucket, trashedKey, ct)
            .ConfigureAwait(false);

        // 2. Write the manifest. Body is small JSON; no MIME guess
        //    needed.
        var manifestBytes = SerializeEntry(entry);
        // If this PUT fails the trashed copy exists with no manifest, so it never appears in
        // listings, but the original is still intact because the delete below has not run.
        await _s3.PutObjectAsync(
            bucket: _opts.Bucket,
            key: manifestKey,
            body: manifestBytes,
            contentType: "application/json",
            metadata: null,
            ct: ct)
            .ConfigureAwait(false);

        // 3. Now the destructive part.
        await _s3.DeleteObjectAsync(_opts.Bucket, originalKey, ct).ConfigureAwait(false);

        _log?.LogInformation("SoftDelete: moved '{Original}' → '{Trashed}' (uuid {Uuid}).",
            Foundation.LogScrubber.Key(originalKey), Foundation.LogScrubber.Key(trashedKey), uuid);
        return entry;
    }

    /// <summary>
    /// Enumerate every manifest currently in the trash. Sorted by
    /// deletion timestamp, descending. Manifests that fail to parse
    /// are logged and skipped rather than aborting the whole listing.
    /// </summary>
    public async Task<IReadOnlyList<TrashedEntry>> ListTrashedAsync(
        CancellationToken ct = default)
    {
        // Only manifests are enumerated, never the data area, so a body without a manifest is
        // invisible here.
        var manifestPrefix = TrashPrefix + "manifest/";
        var result = new List<TrashedEntry>();
        string? cont = null;

        do
        {
            var page = await _s3.ListObjectsV2Async(
                    bucket: _opts.Bucket,
                    prefix: manifestPrefix,
                    delimiter: null,
                    maxKeys: 1000,
                    continuationToken: cont,
                    cancellationToken: ct)
                .ConfigureAwait(false);

            foreach (var obj in page.Contents)
            {
                // Skips anything else under the manifest prefix, such as folder markers or stray
                // uploads.
                if (!obj.Key.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) continue;
                // One corrupt or unreadable manifest is logged and skipped so the rest of the
                // listing still returns.
                try
                {
                    var entry = await ReadManifestAsync(obj.Key, ct).ConfigureAwait(false);
                    // A manifest deleted between listing and reading comes back null and is
                    // silently dropped.
                    if (entry is not null) result.Add(entry);
                }
                catch (Exception ex)
                {
                    _log?.LogWarning(ex,
                        "SoftDelete: failed to read manifest '{Key}', skipping.", obj.Key);
                }
            }
            // A missing token on a truncated page also ends the loop, so the listing cannot spin
            // forever.
            cont = page.IsTruncated ? page.NextContinuationToken : null;
        }
        while (cont is not null);

        // Newest deletions first; entries with equal timestamps keep listing order.
        return result.OrderByDescending(e => e.DeletedUtc).ToList();
    }

    /// <summary>
    /// Restore a single trashed entry. Copies
    /// <c>.trash/data/&lt;uuid&gt;/&lt;original-key&gt;</c> back to
    /// its original key, then removes the trashed copy and the
    /// manifest. Throws <see cref="InvalidOperationException"/> if
    /// the manifest is missing (e.g. already restored or purged).
    /// </summary>
    public async Task RestoreAsync(string uuid, CancellationToken ct = default)
    {
        var manifestKey = BuildManifestKey(TrashPrefix, uuid);
        var entry = await ReadManifestAsync(manifestKey, ct).ConfigureAwait(false);
        // Restoring the same uuid twice throws on the second call because the first removed the
        // manifest.
        if (entry is null)
            throw new InvalidOperationException(
                $"Recycle-bin entry '{uuid}' not found — already restored or purged?");

        // 1. Copy the trashed body to its original spot.
        await _s3.CopyObjectAsync(_opts.Bucket, entry.TrashedKey, _opts.Bucket, entry.OriginalKey, ct)
            .ConfigureAwait(false);

        // 2. Remove the trashed body. Best-effort; if it fails we've
        //    already restored the user's data so the manifest delete
        //    is the more important cleanup.
        try
        {
            // The restore copy above overwrites any object now at the original key; by here the
            // user data is back, so cleanup failures only leave orphans.
            await _s3.DeleteObjectAsync(_opts.Bucket, entry.TrashedKey, ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex,
                "SoftDelete: failed to clean trashed blob after restore: {Key}", entry.TrashedKey);
        }

        // 3. Remove the manifest. Same best-effort rule.
        try
        {
            // If this delete fails the manifest remains, and the entry stays listed and restorable
            // again.
            await _s3.DeleteObjectAsync(_opts.Bucket, manifestKey, ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex,
                "SoftDelete: failed to clean manifest after restore: {Uuid}", uuid);
        }

        _log?.LogInformation("SoftDelete: restored uuid {Uuid} to '{Key}'.",
            uuid, Foundation.LogScrubber.Key(entry.OriginalKey));
    }

    /// <summary>
    /// Permanently remove a trashed entry — deletes both the trashed
    /// body and the manifest. No-op if the uuid is unknown.
    /// </summary>
    public async Task PurgePermanentAsync(string uuid, CancellationToken ct = default)
    {
        var manifestKey = BuildManifestKey(TrashPrefix, uuid);
        var entry = await ReadManifestAsync(manifestKey, ct).ConfigureAwait(false);
        // An unknown or already purged uuid returns quietly, so repeated purges are harmless.
        if (entry is null) return;

        try
        {
            // Each delete is attempted independently so a failed body delete still removes the
            // manifest, and vice versa.
            await _s3.DeleteObjectAsync(_opts.Bucket, entry.TrashedKey, ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex,
                "SoftDelete: failed to delete trashed blob during purge: {Key}", entry.TrashedKey);
        }

        try
        {
            await _s3.DeleteObjectAsync(_opts.Bucket, manifestKey, ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex,
                "SoftDelete: failed to delete manifest during purge: {Uuid}", uuid);
        }

        _log?.LogInformation("SoftDelete: permanently purged uuid {Uuid} (was '{Key}').",
            uuid, Foundation.LogScrubber.Key(entry.OriginalKey));
    }

    /// <summary>
    /// Drop every manifest whose deletion timestamp is older than
    /// the configured TTL. Each entry's body + manifest are removed
    /// in lockstep via <see cref="PurgePermanentAsync"/>. Returns the
    /// number of entries purged.
    /// </summary>
    public async Task<int> PurgeExpiredAsync(CancellationToken ct = default)
    {
        // TTL is clamped to at least one day, so a zero or negative setting cannot purge entries
        // deleted moments ago. Example: TTL 30 keeps anything deleted within the last 30 days.
        var cutoff = DateTime.UtcNow - TimeSpan.FromDays(Math.Max(1, _opts.SoftDeleteTtlDays));
        var all = await ListTrashedAsync(ct).ConfigureAwait(false);
        var purged = 0;

        foreach (var entry in all)
        {
            // Strictly newer than the cutoff survives; an entry exactly at the cutoff is purged.
            if (entry.DeletedUtc > cutoff) continue;
            await PurgePermanentAsync(entry.Uuid, ct).ConfigureAwait(false);
            // Counts attempts, not confirmed deletions, because PurgePermanentAsync swallows
            // delete failures.
            purged++;
        }

        if (purged > 0)
            _log?.LogInformation(
                "SoftDelete: purged {Count} expired entries (cutoff {Cutoff}).",
                purged, cutoff);
        return purged;
    }

    // =================================================================
    // Internals
    // =================================================================

    private async Task<TrashedEntry?> ReadManifestAsync(string manifestKey, CancellationToken ct)
    {
        // Only a 404 maps to null; any other failure propagates to the caller.
        try
        {
            var bytes = await _s3.GetObjectBytesAsync(_opts.Bucket, manifestKey, ct).ConfigureAwait(false);
            return DeserializeEntry(bytes);
        }
        catch (Foundation.S3.Models.S3Exception ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return null;
        }
    }

    internal static string NormalizePrefix(string? raw)
    {
        // Null, empty or whitespace configuration falls back to ".trash/".
        if (string.IsNullOrWhiteSpace(raw)) return ".trash/";
        // Example: "bin" becomes "bin/", while "bin/" is unchanged.
        return raw.EndsWith('/') ? raw : raw + '/';
    }

    internal static string BuildTrashedKey(string trashPrefix, string uuid, string originalKey) =>
        $"{trashPrefix}data/{uuid}/{originalKey}";

    internal static string BuildManifestKey(string trashPrefix, string uuid) =>
        $"{trashPrefix}manifest/{uuid}.json";

    internal static byte[] SerializeEntry(TrashedEntry entry)
    {
        var json = JsonSerializer.Serialize(entry, s_jsonOpts);
        return Encoding.UTF8.GetBytes(json);
    }

    internal static TrashedEntry? DeserializeEntry(byte[]? body)
    {
        // An empty body reads as absent rather than as a JSON parse error.
        if (body is null || body.Length == 0) return null;
        return JsonSerializer.Deserialize<TrashedEntry>(body, s_jsonOpts);
    }
}

/// <summary>
/// JSON-able descriptor persisted at
/// <c>&lt;TrashPrefix&gt;manifest/&lt;uuid&gt;.json</c>.
/// </summary>
public sealed class TrashedEntry
{
    [JsonPropertyName("uuid")] public string Uuid { get; set; }
    [JsonPropertyName("originalKey")] public string OriginalKey { get; set; }
    [JsonPropertyName("trashedKey")] public string TrashedKey { get; set; }
    [JsonPropertyName("deletedUtc")] public DateTime DeletedUtc { get; set; }
    [JsonPropertyName("originalSize")] public long? OriginalSize { get; set; }
    [JsonPropertyName("originalEtag")] public string? OriginalEtag { get; set; }
}
