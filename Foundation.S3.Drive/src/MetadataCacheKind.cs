namespace Foundation.S3.Drive;

/// <summary>
/// Which <see cref="IMetadataCache"/> implementation
/// <see cref="S3DriveService"/> instantiates at mount time. <see cref="Disk"/>
/// (DiskMetadataCache + DiskMetadataIndex) is the
/// default; <see cref="InMemory"/> stays available behind a flag for tests
/// and for rolling back via <c>--metadata-cache in-memory</c>.
/// </summary>
public enum MetadataCacheKind
{
    /// <summary>Process-heap LRU; same shape as <c>InMemoryMetadataCache</c>.</summary>
    InMemory = 0,

    /// <summary>Dokan disk metadata cache; survives process exit.</summary>
    Disk = 1,
}
