/*
 * Fills the metadata cache from WebDAV listings and single-resource lookups, turning server hrefs
 * into keys relative to the client's base path. SeedDirectoryAsync lists a prefix, upserts each
 * child and deletes cached children the server no longer reports. It also records when the prefix
 * was seeded, so calls within ListingTtl return without a request, and Invalidate clears that
 * record to force the next listing. SeedSingleAsync looks up one key and stores either its record
 * or a negative marker. Keys are slash-separated relative paths with the root as the empty string.
 */
using System.Collections.Concurrent;
using Foundation.RemoteDrive.Cache;
using Foundation.WebDAV.Client;
using Foundation.WebDAV.Protocol;
using Microsoft.Extensions.Logging;

namespace Foundation.WebDAV.Drive.Cache;

public sealed class WebDavSeeder
{
    private readonly WebDavDriveOptions _opts;
    private readonly WebDavClient _client;
    private readonly IMetadataCache _cache;
    private readonly ILogger<WebDavSeeder>? _log;
    /// <summary>
    /// Base URI path ending in a slash, or empty at the root; it is stripped from each href.
    /// </summary>
    private readonly string _basePathPrefix;

    /// <summary>
    /// Last seeding time per prefix, keyed exactly as passed after null becomes empty, so "docs"
    /// and "docs/" are tracked separately.
    /// </summary>
    private readonly ConcurrentDictionary<string, DateTime> _prefixSeededAt =
        new(StringComparer.Ordinal);

    public WebDavSeeder(
        WebDavDriveOptions opts,
        WebDavClient client,
        IMetadataCache cache,
        ILogger<WebDavSeeder>? log = null)
    {
        _opts = opts;
        _client = client;
        _cache = cache;
        _log = log;
        _basePathPrefix = NormalizeBasePath(client.BaseAddress);
    }

    public async Task SeedDirectoryAsync(string parentPrefix, CancellationToken ct = default)
    {
        // A null prefix is treated as the root.
        var prefix = parentPrefix ?? string.Empty;

        if (_prefixSeededAt.TryGetValue(prefix, out var seededAt)
            && DateTime.UtcNow - seededAt < _opts.ListingTtl)
        {
            return;
        }

        IReadOnlyList<WebDavResource> entries;
        try
        {
            // Errors other than not-found propagate and leave the prefix unstamped, so the next
            // call lists again.
            entries = await _client.ListAsync(prefix, ct).ConfigureAwait(false);
        }
        catch (WebDavNotFoundException)
        {
            // A missing directory loses its cached children and is stamped as seeded, so it is
            // not listed again until the TTL runs out or Invalidate is called.
            var cachedChildren = await _cache.ListChildrenAsync(prefix, ct).ConfigureAwait(false);
            foreach (var oldRec in cachedChildren)
            {
                await _cache.DeleteAsync(oldRec.Key, ct).ConfigureAwait(false);
            }
            _prefixSeededAt[prefix] = DateTime.UtcNow;
            return;
        }

        var seenKeys = new HashSet<string>(StringComparer.Ordinal);
        foreach (var entry in entries)
        {
            var key = HrefToKey(entry.Href);
            // The listing includes the collection itself; trimming trailing slashes on both sides
            // drops it whichever form the prefix or href uses.
            if (string.Equals(key.TrimEnd('/'), prefix.TrimEnd('/'), StringComparison.Ordinal))
            {
                continue;
            }

            seenKeys.Add(key);
            // Children get the requested prefix as their parent, not one derived from their href.
            var rec = InodeFromResource(entry, key, prefix);
            await _cache.UpsertAsync(rec, ct).ConfigureAwait(false);
        }

        // Evict stale children.
        try
        {
            // Runs after the upserts so only entries absent from this listing are deleted; a
            // failure here is logged and the prefix is still stamped as seeded.
            var existing = await _cache.ListChildrenAsync(prefix, ct).ConfigureAwait(false);
            foreach (var oldRec in existing)
            {
                if (!seenKeys.Contains(oldRec.Key))
                {
                    await _cache.DeleteAsync(oldRec.Key, ct).ConfigureAwait(false);
                }
            }
        }
        catch (Exception ex)
        {
            _log?.LogDebug(ex, "Stale-child eviction skipped for {Prefix}", prefix);
        }

        _prefixSeededAt[prefix] = DateTime.UtcNow;
    }

    public async Task<InodeRecord?> SeedSingleAsync(string key, CancellationToken ct = default)
    {
        WebDavResource? entry;
        try
        {
            entry = await _client.StatAsync(key, ct).ConfigureAwait(false);
        }
        catch (WebDavNotFoundException)
        {
            await _cache.MarkNegativeAsync(key, ct).ConfigureAwait(false);
            return null;
        }

        // A lookup that returns no entry is marked negative the same way as a not-found error.
        if (entry is null)
        {
            await _cache.MarkNegativeAsync(key, ct).ConfigureAwait(false);
            return null;
        }

        var entryKey = HrefToKey(entry.Href);
        // An empty href falls back to the key that was asked for.
        if (string.IsNullOrEmpty(entryKey)) entryKey = key;

        // The parent comes from the key itself, e.g. "docs/a/b.txt" gives "docs/a/".
        var parentPrefix = ParentPrefixOf(entryKey);
        var rec = InodeFromResource(entry, entryKey, parentPrefix);

        await _cache.UpsertAsync(rec, ct).ConfigureAwait(false);
        return rec;
    }

    public void Invalidate(string parentPrefix)
    {
        _prefixSeededAt.TryRemove(parentPrefix ?? string.Empty, out _);
    }

    // ----------------------------------------------------------------
    // Internals
    // ----------------------------------------------------------------

    private static InodeRecord InodeFromResource(WebDavResource entry, string key, string parentPrefix)
    {
        var trimmedKey = key.TrimEnd('/');
        var lastSlash = trimmedKey.LastIndexOf('/');
        // Name is the last segment after trailing slashes are trimmed: "docs/a/" gives "a",
        // "top.txt" gives "top.txt".
        var name = lastSlash < 0 ? trimmedKey : trimmedKey[(lastSlash + 1)..];

        var etag = entry.ETag;
        // Surrounding double quotes are stripped, so a quoted abc is stored as abc; a weak tag
        // starting with W/ keeps its quotes.
        if (!string.IsNullOrEmpty(etag) && etag.Length >= 2 && etag[0] == '"' && etag[^1] == '"')
        {
            etag = etag[1..^1];
        }

        // A missing size becomes 0 and a missing modification time becomes the current time.
        return new InodeRecord
        {
            Key = key,
            ParentPrefix = parentPrefix,
            Name = name,
            IsDirectory = entry.IsCollection,
            Size = entry.ContentLength ?? 0,
            Etag = etag ?? string.Empty,
            ContentType = entry.ContentType,
            LastModifiedUtc = entry.LastModifiedUtc ?? DateTime.UtcNow,
            CreationTimeUtc = entry.CreationDateUtc,
            LastSyncedUtc = DateTime.UtcNow
        };
    }

    private string HrefToKey(string href)
    {
        if (string.IsNullOrEmpty(href)) return string.Empty;

        var path = href;
        // Absolute hrefs are reduced to their path; relative ones are used as given.
        if (Uri.TryCreate(href, UriKind.Absolute, out var u))
        {
            path = u.AbsolutePath;
        }

        // The base prefix is stripped before unescaping, so it is compared with the escaped path:
        // base "/dav/" and href "/dav/docs/a%20b.txt" give "docs/a b.txt".
        if (!string.IsNullOrEmpty(_basePathPrefix) && path.StartsWith(_basePathPrefix, StringComparison.Ordinal))
        {
            path = path[_basePathPrefix.Length..];
        }

        path = Uri.UnescapeDataString(path).TrimStart('/');
        return path;
    }

    private static string NormalizeBasePath(Uri baseUri)
    {
        var path = baseUri.AbsolutePath;
        // "/dav" becomes "/dav/", so keys do not start with a slash after stripping; a root base
        // gives empty and nothing is stripped.
        if (string.IsNullOrEmpty(path) || path == "/") return string.Empty;
        if (!path.EndsWith("/", StringComparison.Ordinal)) path += "/";
        return path;
    }

    private static string ParentPrefixOf(string key)
    {
        if (string.IsNullOrEmpty(key)) return string.Empty;
        var t = key.TrimEnd('/');
        var idx = t.LastIndexOf('/');
        // "docs/a/" gives "docs/", and "top" gives the empty root prefix.
        return idx < 0 ? string.Empty : t[..(idx + 1)];
    }
}
