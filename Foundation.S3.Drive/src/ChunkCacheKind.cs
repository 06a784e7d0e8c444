namespace Foundation.S3.Drive;

/// <summary>
/// Which <see cref="Foundation.RemoteDrive.Cache.IChunkCache"/> implementation
/// <see cref="S3DriveService"/> instantiates at mount time.
/// </summary>
public enum ChunkCacheKind
{
    /// <summary>Process-heap LRU; chunks discarded on process exit.</summary>
    InMemory = 0,

    /// <summary>Disk chunk cache; chunks survive process exit.</summary>
    Disk = 1,
}
