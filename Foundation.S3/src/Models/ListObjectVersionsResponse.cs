/*
 * One page of a version listing. It holds object versions, delete markers and common prefixes,
 * plus the markers used to request the following page.
 */
using System;
using System.Collections.Generic;

namespace Foundation.S3.Models;

public class ListObjectVersionsResponse
{
    public string? BucketName { get; set; }
    public string? Prefix { get; set; }
    public string? Delimiter { get; set; }
    public string? KeyMarker { get; set; }
    public string? VersionIdMarker { get; set; }
    /// <summary>
    /// MaxKeys stays 0 when the response omits it or it is not an integer.
    /// </summary>
    public int MaxKeys { get; set; }
    public bool IsTruncated { get; set; }
    public string? NextKeyMarker { get; set; }
    public string? NextVersionIdMarker { get; set; }
    public List<S3ObjectVersion> Versions { get; set; } = new();
    /// <summary>
    /// Delete markers are kept apart from Versions, so finding the current entry for a key means
    /// checking IsLatest in both lists.
    /// </summary>
    public List<S3DeleteMarker> DeleteMarkers { get; set; } = new();
    public List<string> CommonPrefixes { get; set; } = new();
}

public class S3ObjectVersion
{
    public string Key { get; set; } = null!;
    public string? VersionId { get; set; }
    public bool IsLatest { get; set; }
    public long Size { get; set; }
    /// <summary>
    /// LastModified is default(DateTime) when the timestamp could not be parsed.
    /// </summary>
    public DateTime LastModified { get; set; }
    public string? ETag { get; set; }
    public string? StorageClass { get; set; }
}

public class S3DeleteMarker
{
    public string Key { get; set; } = null!;
    public string? VersionId { get; set; }
    public bool IsLatest { get; set; }
    public DateTime LastModified { get; set; }
}
