using System;
using System.Collections.Generic;

namespace Foundation.S3.Models;

/// <summary>
/// Object headers without a body; Exists distinguishes a missing object from one of length zero.
/// </summary>
public class HeadObjectResponse
{
    public long ContentLength { get; set; }
    public string? ContentType { get; set; }
    public string? ETag { get; set; }
    public DateTime? LastModified { get; set; }
    public bool Exists { get; set; }
    // Version id of the object returned (x-amz-version-id). Null when versioning disabled or unknown.
    public string? VersionId { get; set; }
    // Object encryption algorithm reported by the server ("AES256" / "aws:kms"), or null.
    public string? ServerSideEncryption { get; set; }
    /// <summary>
    /// Case-insensitive keys, matching the behaviour of the get response.
    /// </summary>
    public IReadOnlyDictionary<string, string> UserMetadata { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
}
