using System;
using Foundation.RemoteDrive;
using Foundation.RemoteDrive.Cache;
using Foundation.RemoteDrive.Locking;
using Foundation.S3.Drive.Cache;
using Foundation.S3.Drive.SoftDelete;

namespace Foundation.S3.Drive
{
    // S3DriveBackendKind.cs holds the same enum (same members and values, with docs); that copy is built.
#if S3DRIVE_DUPLICATE_BACKEND_KIND
    /// <summary>
    /// Picks which host service <see cref="S3DriveServiceExtensions.AddS3Drive"/> registers.
    /// </summary>
    public enum S3DriveBackendKind
    {
        /// <summary>
        /// Default backend. Validate requires MountPoint for this kind and nothing from the
        /// CloudFiles-only settings.
        /// </summary>
        Dokan,
        CloudFiles
    }
#endif

    /// <summary>
    /// Static helpers around <see cref="S3DriveBackendKind"/>.
    /// </summary>
    public static class S3DriveBackend
    {
        /// <summary>
        /// Name of the Dokan backend only, not of whatever backend is configured. Call NameFor to
        /// name an arbitrary kind.
        /// </summary>
        public const string Name = "Dokan";

        /// <summary>
        /// Each known kind maps to a fixed string. Any other enum value falls back to its
        /// ToString() so that callers always get a non-null name.
        /// </summary>
        public static string NameFor(S3DriveBackendKind kind) => kind switch
        {
            S3DriveBackendKind.Dokan => Name,
            S3DriveBackendKind.CloudFiles => "CloudFiles",
            _ => kind.ToString(),
        };
    }

    /// <summary>
    /// Settings for a single mount. AddS3Drive calls Validate first, which may set ReadOnly, and
    /// then fills in CacheRoot when it is empty.
    /// </summary>
    public class S3DriveOptions
    {
        // --- identity ---
        /// <summary>
        /// Short, version-qualified ID for this mount. Used to derive the default on-disk cache
        /// root (%LOCALAPPDATA%\Foundation.S3Drive\&lt;id&gt;).
        /// </summary>
        public string MountId { get; set; }

        // --- backend selection ---
        /// <summary>
        /// Which mount backend to host. <see cref="S3DriveBackendKind.CloudFiles"/> requires
        /// <see cref="SyncRootPath"/>, <see cref="CloudFilesProviderId"/> and
        /// <see cref="CloudFilesProviderName"/>.
        /// </summary>
        public S3DriveBackendKind Backend { get; set; } = S3DriveBackendKind.Dokan;

        // --- mount path (Dokan) / sync root path (CloudFiles) ---
        /// <summary>
        /// Drive letter (e.g. "M:") for the Dokan backend. Not used by CloudFiles — the
        /// sync root lives at <see cref="SyncRootPath"/> instead.
        /// </summary>
        public string MountPoint { get; set; }

        /// <summary>
        /// CloudFiles-only. Folder where the sync root lives.
        /// </summary>
        public string SyncRootPath { get; set; }

        /// <summary>
        /// CloudFiles-only. Provider id used when registering the sync root with Windows
        /// Cloud Files. Must be a non-empty GUID.
        /// </summary>
        public System.Guid CloudFilesProviderId { get; set; }

        /// <summary>
        /// CloudFiles-only. Provider name registered with the Cloud Filter — the label Explorer
        /// shows for the cloud-provider entry in its left navigation. Required for CloudFiles;
        /// each consuming app supplies its own brand.
        /// </summary>
        public string CloudFilesProviderName { get; set; }

        /// <summary>
        /// CloudFiles-only. Display name for the sync root.
        /// </summary>
        public string CloudFilesDisplayName { get; set; }

        // --- storage (one bucket) ---
        public string Bucket { get; set; }

        /// <summary>
        /// Root of our bucket the consumer mounts. "" means root;
        /// else should end with '/'. Inode space is relative to this.
        /// </summary>
        public string RootPrefix { get; set; } = "";

        // --- AWS connection (Foundation.S3 owns credential resolution — see S3ClientOptions) ---
        public S3ClientOptions S3 { get; set; }

        // --- caching (local) ---
        /// <summary>Chunk cache disk quota (default 10 GB).</summary>
        public long MaxChunkCacheBytes { get; set; } = 10L * 1024 * 1024 * 1024;

        /// <summary>Multipart upload part size, also the chunk-cache floor (default 4 MiB).</summary>
        public int ChunkSize { get; set; } = 4 * 1024 * 1024;

        /// <summary>Local folder for both caches (defaults to %LOCALAPPDATA%\Foundation.S3Drive\&lt;MountId&gt;).</summary>
        public string CacheRoot { get; set; }

        /// <summary>
        /// Chunk-payload store: <see cref="ChunkCacheKind.InMemory"/> or <see cref="ChunkCacheKind.Disk"/>.
        /// </summary>
        public ChunkCacheKind ChunkCache { get; set; }

        /// <summary>
        /// Listing-cache backend: <see cref="MetadataCacheKind.InMemory"/> or <see cref="MetadataCacheKind.Disk"/>.
        /// </summary>
        public MetadataCacheKind MetadataCache { get; set; }

        /// <summary>
        /// Offline mode. Requires disk-backed chunk and metadata caches and forces
        /// <see cref="ReadOnly"/> on.
        /// </summary>
        public bool Offline { get; set; }

        /// <summary>Listing TTL — how long a directory listing is trusted before re-listing S3.</summary>
        public TimeSpan ListingTtl { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>How long a "does not exist" result is remembered before re-checking S3.</summary>
        public TimeSpan NegativeCacheTtl { get; set; } = TimeSpan.FromSeconds(5);

        // --- MetadataCache sync ---
        /// <summary>Whether/how to seed the MetadataCache from S3 at mount.</summary>
        public CacheSyncMode SyncMode { get; set; } = CacheSyncMode.IndexAll;

        /// <summary>
        /// Interval between re-lists of the bucket during metadata-cache sync. Default is 15
        /// minutes.
        /// </summary>
        public TimeSpan SyncReListInterval { get; set; } = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Max bytes/sec the bucket crawler may consume. Default 1 MiB/s.
        /// </summary>
        public long FullSyncMaxBytesPerSecond { get; set; } = 1_048_576;

        // --- chunk payload throttle ---
        /// <summary>
        /// Absolute ceiling on chunk download throughput (bytes/sec). Null = no ceiling.
        /// </summary>
        public long? MaxDownloadBytesPerSecond { get; set; } = null;

        /// <summary>
        /// Absolute ceiling on chunk upload throughput (bytes/sec). Null = no ceiling.
        /// </summary>
        public long? MaxUploadBytesPerSecond { get; set; } = null;

        /// <summary>
        /// Optional probe for the network cost. When it is null, no probe is set on these options.
        /// </summary>
        public INetworkCostProbe NetworkCostProbe { get; set; }

        // --- soft-delete trash ---
        /// <summary>
        /// Whether deletes move the object under <see cref="SoftDeletePrefix"/> rather than
        /// DELETE-ing it. Default <c>false</c>.
        /// </summary>
        public bool IsSoftDeleteEnabled { get; set; } = false;

        /// <summary>Key prefix whose deletes are soft. Default ".trash/".</summary>
        public string SoftDeletePrefix { get; set; } = ".trash/";

        /// <summary>Lifecycle TTL for soft-deleted objects, in days. Default 30.</summary>
        public int SoftDeleteTtlDays { get; set; } = 30;

        /// <summary>
        /// Quiet period since the last file op after which the crawler may proceed. Default 2s.
        /// </summary>
        public TimeSpan ForegroundQuietPeriod { get; set; } = TimeSpan.FromSeconds(2);

        /// <summary>
        /// How often the crawler re-checks the network cost while metered. Default 30s.
        /// </summary>
        public TimeSpan MeteredRecheckInterval { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Volume label Explorer shows for the mount or sync root — defaults to "S3 Drive".
        /// </summary>
        public string VolumeLabel { get; set; } = "S3 Drive";

        /// <summary>
        /// Age gate for the multipart-upload orphan sweeper: incomplete multipart uploads older
        /// than this are aborted. Default 1h. See
        /// <see cref="Foundation.S3.Drive.WriteBack.MultipartOrphanSweeper"/>.
        /// </summary>
        public TimeSpan AbortOrphanedUploadsOlderThan { get; set; } = TimeSpan.FromHours(1);

        // --- lock backend ---
        /// <summary>
        /// Backend the mount uses for its lock manager. <see cref="LockManagerKind.Bouncer"/>
        /// routes locks through the configured Bouncer service and requires
        /// <see cref="BouncerUrl"/>.
        /// </summary>
        public LockManagerKind LockManager { get; set; }

        /// <summary>
        /// Bouncer base URL. Required when <see cref="LockManager"/> is
        /// <see cref="LockManagerKind.Bouncer"/>; ignored otherwise.
        /// </summary>
        public string BouncerUrl { get; set; }

        // --- drive behavior ---
        /// <summary>
        /// If true, every mutation (write, remove, move, create) is rejected. Forced on by
        /// <see cref="Offline"/>.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Set by the consumer. Validate neither reads nor changes it.
        /// </summary>
        public bool SyncOnClose { get; set; }

        /// <summary>
        /// Throws InvalidOperationException at the first rule that fails, so only one problem is
        /// reported per call. This method can change state: with Offline it forces ReadOnly to
        /// true.
        /// </summary>
        public void Validate()
        {
            // Whitespace-only values count as missing, the same as null or empty.
            if (string.IsNullOrWhiteSpace(MountId))
                throw new InvalidOperationException("MountId is required.");
            if (string.IsNullOrWhiteSpace(Bucket))
                throw new InvalidOperationException("Bucket is required.");
            // Checked before S3.Validate() so that a missing S3 block gives this message and not a
            // NullReferenceException.
            if (S3 == null)
                throw new InvalidOperationException("S3 options are required.");
            S3.Validate();
            // BouncerUrl is checked only when LockManager is Bouncer. For any other lock manager
            // it may be null.
            if (LockManager == LockManagerKind.Bouncer && string.IsNullOrWhiteSpace(BouncerUrl))
                throw new InvalidOperationException(
                    "BouncerUrl is required when LockManager == Bouncer.");
            // The minimum is 1,048,576 bytes. The 4 MiB default passes, and 512 KiB would throw.
            if (ChunkSize < 1024 * 1024)
                throw new InvalidOperationException("ChunkSize must be >= 1 MiB.");

            // Any Backend value other than CloudFiles takes the Dokan branch and needs MountPoint.
            if (Backend == S3DriveBackendKind.CloudFiles)
            {
                // CloudFiles branch: needs a sync root, a provider identity and disk-backed caches.
                if (string.IsNullOrWhiteSpace(SyncRootPath))
                    throw new InvalidOperationException(
                        "SyncRootPath is required for the CloudFiles backend.");
                // Guid.Empty is the default for an unset Guid property, so leaving it unset fails
                // here.
                if (CloudFilesProviderId == System.Guid.Empty)
                    throw new InvalidOperationException(
                        "CloudFilesProviderId must be a non-empty GUID for the CloudFiles backend.");
                if (string.IsNullOrWhiteSpace(CloudFilesProviderName))
                    throw new InvalidOperationException(
                        "CloudFilesProviderName is required for the CloudFiles backend — set it to the "
                        + "consuming app's brand name (e.g. \"Catalyst\", \"JumpDrive\", \"Notes\"). "
                        + "This value drives the cloud-provider label Explorer shows in its left navigation.");
                // The caches are checked after the path and identity checks, so a CloudFiles
                // config that is missing several values reports the path problem first.
                if (MetadataCache != MetadataCacheKind.Disk)
                    throw new InvalidOperationException(
                        "CloudFiles backend requires MetadataCache=Disk.");
                if (ChunkCache != ChunkCacheKind.Disk)
                    throw new InvalidOperationException(
                        "CloudFiles backend requires ChunkCache=Disk.");
            }
            else
            {
                // Dokan branch.
                if (string.IsNullOrWhiteSpace(MountPoint))
                    throw new InvalidOperationException("MountPoint is required.");
            }

            // Runs after the backend checks. A CloudFiles config has already passed the same cache
            // checks by this point.
            if (Offline)
            {
                if (ChunkCache != ChunkCacheKind.Disk)
                    throw new InvalidOperationException("Offline=true requires ChunkCache=Disk.");
                if (MetadataCache != MetadataCacheKind.Disk)
                    throw new InvalidOperationException("Offline=true requires MetadataCache=Disk.");
                // Offline mutates the options instead of rejecting ReadOnly=false. After Validate
                // returns, ReadOnly is true whatever the caller set.
                ReadOnly = true;
            }
        }
    }
}
