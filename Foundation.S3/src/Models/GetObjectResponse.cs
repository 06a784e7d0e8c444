using System;
using System.Collections.Generic;
using System.IO;

namespace Foundation.S3.Models;

/// <summary>
/// Streamed object body; dispose it to release the body and its owning response.
/// </summary>
public class GetObjectResponse : IDisposable
{
    public Stream? Body { get; set; }
    public long? ContentLength { get; set; }
    public string? ContentType { get; set; }
    public string? ETag { get; set; }
    public DateTime? LastModified { get; set; }
    // Version id of the object returned (x-amz-version-id). Null when versioning disabled or unknown.
    public string? VersionId { get; set; }
    // Object encryption algorithm reported by the server ("AES256" / "aws:kms"), or null.
    public string? ServerSideEncryption { get; set; }
    /// <summary>
    /// Metadata keys compare case-insensitively, so names differing only in case collide.
    /// </summary>
    public IReadOnlyDictionary<string, string> UserMetadata { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    // Keeps the owning HttpResponseMessage alive for the lifetime of the stream.
    internal IDisposable? Owner { get; set; }

    /// <summary>
    /// Body is disposed before Owner; exceptions from either are swallowed so both always run and
    /// Dispose never throws.
    /// </summary>
    public void Dispose()
    {
        try { Body?.Dispose(); } catch { }
        try { Owner?.Dispose(); } catch { }
    }
}
