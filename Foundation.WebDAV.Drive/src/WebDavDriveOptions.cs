namespace Foundation.WebDAV.Drive;

/// <summary>
/// Mirror of <c>FoundationDriveOptions</c> for the WebDAV-backed drive. Every knob
/// the Dokan layer, the cache providers, and the lock manager consume lives here.
/// Bound from <c>IConfiguration</c> via the host builder; validated by
/// <see cref="Validate"/> at startup so misconfigurations surface immediately.
/// </summary>
public class WebDavDriveOptions
{
    /// <summary>Caller-chosen mount key. Persists across restarts.</summary>
    public string MountId { get; set; } = default!;

    /// <summary>Local drive letter, e.g. <c>"X:"</c>.</summary>
    public string MountPoint { get; set; } = default!;

    /// <summary>WebDAV server base URL, e.g. <c>"https://server:5001/"</c>. MUST be absolute.</summary>
    public Uri BaseUrl { get; set; } = default!;

    /// <summary>
    /// Path under <see cref="BaseUrl"/> that the drive's root maps to. Empty string (default)
    /// uses BaseUrl as the drive root verbatim.
    /// </summary>
    public string RootPrefix { get; set; } = string.Empty;

    /// <summary>Basic auth user. Null = anonymous. v1 supports Basic only.</summary>
    public string? Username { get; set; }

    /// <summary>Basic auth password. Null = anonymous. Treat as sensitive.</summary>
    public string? Password { get; set; }

    /// <summary>Per-request HTTP timeout. Default 100s.</summary>
    public TimeSpan HttpTimeout { get; set; } = TimeSpan.FromSeconds(100);

    /// <summary>User-Agent header. Default <c>Foundation.WebDAV.Drive/1.0</c>.</summary>
    public string UserAgent { get; set; } = "Foundation.WebDAV.Drive/1.0";

    /// <summary><c>Memory</c> or <c>Disk</c>.</summary>
    public ChunkCacheKind ChunkCache { get; set; }

    /// <summary>Where the Disk cache lives. Ignored for Memory. Default = LocalAppData.</summary>
    public string? CacheRoot { get; set; }

    /// <summary>Default disk-cache cap (10 GiB — matches the S3 drive).</summary>
    public long MaxChunkCacheBytes { get; set; } = 10L * 1024 * 1024 * 1024;

    /// <summary>Chunk size for ranged Read. 4 MiB matches the S3 drive.</summary>
    public int ChunkSize { get; set; } = 4 * 1024 * 1024;

    /// <summary>How long a <c>PROPFIND Depth:1</c> listing is trusted before re-fetching.</summary>
    public TimeSpan ListingTtl { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>How long a 404 stays cached before re-probing.</summary>
    public TimeSpan NegativeCacheTtl { get; set; } = TimeSpan.FromSeconds(5);

    /// <summary>Volume label shown for the mounted drive.</summary>
    public string VolumeLabel { get; set; } = "WebDAV Drive";

    /// <summary><c>Memory</c> or <c>Bouncer</c>.</summary>
    public LockManagerKind LockManager { get; set; }

    /// <summary>Reject all mutating ops at the Dokan layer.</summary>
    public bool ReadOnly { get; set; }

    // ---- WebDAV-specific push behavior ----

    public bool SyncOnClose { get; set; }

    /// <summary>Validate options at startup. Throws <see cref="InvalidOperationException"/> on bad config.</summary>
    public void Validate()
    {
        // Checks run in field order and throw on the first failure, so a config with several
        // problems reports only one per start.
        if (string.IsNullOrWhiteSpace(MountId)) throw new InvalidOperationException("MountId is required.");
        if (string.IsNullOrWhiteSpace(MountPoint)) throw new InvalidOperationException("MountPoint is required.");
        // BaseUrl is checked for null before IsAbsoluteUri, since the property access would
        // otherwise throw a NullReferenceException instead of the intended message.
        if (BaseUrl is null) throw new InvalidOperationException("BaseUrl is required.");
        // A relative Uri cannot serve as the HttpClient base address, so it is rejected here
        // rather than at the first request.
        if (!BaseUrl.IsAbsoluteUri) throw new InvalidOperationException("BaseUrl must be absolute.");
        // ChunkSize is the only numeric option range-checked here; 65,536 bytes is 64 KiB, so the
        // 4 MiB default (4,194,304) passes with a factor of 64 to spare.
        if (ChunkSize < 65_536) throw new InvalidOperationException("ChunkSize must be >= 64 KiB.");
    }
}
