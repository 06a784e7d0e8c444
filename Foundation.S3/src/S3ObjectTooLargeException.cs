namespace Foundation.S3;

/// <summary>
/// Thrown when an object's declared size exceeds <see cref="S3ClientOptions.MaxInMemoryObjectBytes"/>
/// and the caller used an in-memory convenience (<c>GetObjectBytesAsync</c> / <c>GetObjectStringAsync</c>).
/// Use the streaming <c>GetObjectAsync</c> with your own sink for objects this large.
/// </summary>
public sealed class S3ObjectTooLargeException : Exception
{
    /// <summary>Creates the exception.</summary>
    public S3ObjectTooLargeException(string key, long objectBytes, long limitBytes)
        : base($"Object '{key}' exceeds the in-memory limit of {limitBytes} bytes " +
               $"(got at least {objectBytes}; S3ClientOptions.MaxInMemoryObjectBytes). " +
               "Use the streaming GetObjectAsync for objects this large.")
    {
        // ObjectBytes is a lower bound when the size was observed while reading rather than
        // declared, as the message's "at least" wording allows. For example, a limit of 1048576
        // bytes reached mid-read may report ObjectBytes as 1048577. No check compares the two
        // values.
        Key = key;
        ObjectBytes = objectBytes;
        LimitBytes = limitBytes;
    }

    /// <summary>The object key that was too large.</summary>
    public string Key { get; }

    /// <summary>The object's declared/observed size in bytes.</summary>
    public long ObjectBytes { get; }

    /// <summary>The configured in-memory limit in bytes.</summary>
    public long LimitBytes { get; }
}
