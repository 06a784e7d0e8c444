namespace Foundation.S3.Models;

/// <summary>
/// Result of a delete; both fields stay default when the server reports neither.
/// </summary>
public class DeleteObjectResponse
{
    // Version id of a delete marker created, or of a specific version removed when versionId supplied.
    public string? VersionId { get; set; }
    // True when the delete produced (or targeted) a delete marker rather than removing bytes.
    public bool DeleteMarker { get; set; }
}
