using System;

namespace Foundation.S3.Models;

/// <summary>
/// Result of a copy; ETag is stored without surrounding quotes.
/// </summary>
public class CopyObjectResponse
{
    public string? ETag { get; set; }
    public DateTime? LastModified { get; set; }
    // Version id created for the destination (CopyObjectResult/x-amz-version-id). Null/empty when versioning disabled or unknown.
    public string? VersionId { get; set; }
    // Version id of the source copied from, when the copy-source included ?versionId=.
    public string? SourceVersionId { get; set; }
}
