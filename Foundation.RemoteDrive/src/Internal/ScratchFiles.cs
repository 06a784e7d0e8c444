namespace Foundation.RemoteDrive.Internal;

/// <summary>
/// Scratch directory for dirty write buffers. Lives under the drive's
/// cache root in a <c>scratch</c> subdirectory.
/// </summary>
public static class ScratchFiles
{
    /// <summary>Compute the scratch path for a given scratch id.</summary>
    public static string PathFor(string cacheRoot, string scratchId)
    {
        var dir = Path.Combine(cacheRoot, "scratch");
        // Creates the directory on every call, so callers may get a path even before any scratch
        // file exists. This does nothing if the directory is already there.
        Directory.CreateDirectory(dir);
        // The id is joined in as it is, so it must not contain path separators.
        return Path.Combine(dir, scratchId + ".tmp");
    }

    /// <summary>New random scratch id (lowercase hex, 32 chars).</summary>
    public static string NewScratchId()
        => Guid.NewGuid().ToString("N");
}
