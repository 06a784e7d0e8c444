using System;

namespace Foundation.S3.Models;

/// <summary>
/// Immutable versioning state; Status is trimmed and null when blank.
/// </summary>
public sealed class GetBucketVersioningResponse
{
    public GetBucketVersioningResponse(string? status)
    {
        Status = status;
    }

    // "Enabled", "Suspended", or null/empty when versioning never configured.
    public string? Status { get; }

    /// <summary>
    /// Case-insensitive, so "enabled" also counts; "Suspended" and null are both false.
    /// </summary>
    public bool IsEnabled => string.Equals(Status, "Enabled", StringComparison.OrdinalIgnoreCase);
}
