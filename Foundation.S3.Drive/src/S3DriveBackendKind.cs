namespace Foundation.S3.Drive;

/// <summary>
/// Which userspace filesystem surface the drive mounts through.
/// </summary>
public enum S3DriveBackendKind
{
    /// <summary>
    /// Dokan 2.x userspace filesystem driver.
    /// </summary>
    Dokan = 0,

    /// <summary>
    /// Windows Cloud Files API (CFAPI) sync root backed by placeholder files.
    /// </summary>
    CloudFiles = 1,
}
