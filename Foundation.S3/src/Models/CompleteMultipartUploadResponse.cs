namespace Foundation.S3.Models;

/// <summary>
/// Result of completing a multipart upload; ETag is stored unquoted.
/// </summary>
public class CompleteMultipartUploadResponse
{
    public string? Bucket { get; set; }
    public string? Key { get; set; }
    public string? ETag { get; set; }
    public string? Location { get; set; }
    // Version id assigned at completion when the bucket has versioning enabled (x-amz-version-id). Null otherwise.
    public string? VersionId { get; set; }
    public string? ServerSideEncryption { get; set; }
}
