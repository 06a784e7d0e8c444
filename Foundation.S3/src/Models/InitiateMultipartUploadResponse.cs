namespace Foundation.S3.Models;

/// <summary>
/// UploadId is required by every later part upload and by completion.
/// </summary>
public class InitiateMultipartUploadResponse
{
    public string? Bucket { get; set; }
    public string? Key { get; set; }
    public string? UploadId { get; set; }
    // SSE algorithm echoed by S3 for this multipart upload ("aws:kms" / "AES256"), null if unset.
    public string? ServerSideEncryption { get; set; }
}
