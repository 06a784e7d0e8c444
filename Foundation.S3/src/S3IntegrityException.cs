namespace Foundation.S3;

/// <summary>
/// Thrown when a downloaded object fails its integrity check (the returned bytes' MD5 does not match
/// the object's ETag). This is a correctness check, not authentication - a mismatch means the data
/// was corrupted in transit or at rest.
/// </summary>
public sealed class S3IntegrityException : Exception
{
    /// <summary>Creates the exception for a corrupt download.</summary>
    public S3IntegrityException(string key, string expectedETag, string actualMd5)
        : base($"Integrity check failed for '{key}': server ETag '{expectedETag}' != computed MD5 '{actualMd5}'. The data is corrupt.")
    {
        // The three values are kept apart from the message so callers can compare or log them
        // without parsing text. Nothing here checks the arguments, so null or empty values pass
        // through unchanged.
        Key = key;
        ExpectedETag = expectedETag;
        ActualMd5 = actualMd5;
    }

    /// <summary>The object key whose downloaded bytes failed the check.</summary>
    public string Key { get; }

    /// <summary>The ETag the server returned for the object (typically the MD5 of the uploaded data).</summary>
    public string ExpectedETag { get; }

    /// <summary>The MD5 the SDK computed from the received bytes.</summary>
    public string ActualMd5 { get; }
}
