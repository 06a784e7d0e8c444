namespace Foundation.S3.Drive;

/// <summary>
/// Which <see cref="IMetadataCache"/> implementation
/// <see cref="S3DriveService"/> instantiates at mount time per
/// <c>.internal/LLDs/002-smart-cache.md</c> §"Metadata cache". <see cref="Disk"/> (LLD-002
/// DiskMetadataCache + DiskMetadataIndex) is the Phase 5a
/// default; <see cref="InMemory"/> stays available behind a flag for tests
/// and for rolling back via <c>--metadata-cache in-memory</c>.
/// </summary>
public enum MetadataCacheKind
{
    /// <summary>Process-heap LRU; same shape as Phase 4's <c>InMemoryMetadataCache</c>.</summary>
    InMemory = 0,

    /// <summary>LLD-002 Dokan disk metadata cache; survives process exit.</summary>
    Disk = 1,
}
