namespace Foundation.S3.Models;

/// <summary>
/// ETag is whatever the server returned for the write.
/// </summary>
public class PutObjectResponse
{
    public string? ETag { get; set; }
    // Version id assigned by S3 when versioning is enabled (x-amz-version-id). Null otherwise.
    public string? VersionId { get; set; }
    // Server-side encryption algorithm reported back ("aws:kms" / "AES256"), or null.
    public string? ServerSideEncryption { get; set; }
}
