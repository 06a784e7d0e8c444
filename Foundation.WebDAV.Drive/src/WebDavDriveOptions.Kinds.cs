namespace Foundation.WebDAV.Drive;

/// <summary>Cache backing for chunk-level read-ahead.</summary>
public enum ChunkCacheKind
{
    /// <summary>
    /// The numeric values are explicit so saved settings keep their meaning if members are
    /// reordered.
    /// </summary>
    InMemory = 0,
    Disk = 1,
}

/// <summary>
/// Lock manager selection.
/// </summary>
public enum LockManagerKind
{
    Local = 0,
    Bouncer = 1,
}

/// <summary>
/// Backend name for WebDAV-backed Dokan drives.
/// </summary>
public static class WebDavDriveBackend
{
    /// <summary>
    /// The backend name is the drive library's name, not the protocol's.
    /// </summary>
    public const string Name = "Dokan";
}
