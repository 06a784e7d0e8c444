/*
 * One page of a V2 object listing, with objects, grouped prefixes and the token for the next page.
 */
using System.Collections.Generic;

namespace Foundation.S3.Models;

public class ListObjectsV2Response
{
    public string? BucketName { get; set; }
    public string? Prefix { get; set; }
    public string? Delimiter { get; set; }
    /// <summary>
    /// KeyCount and MaxKeys stay 0 when they are absent from the response.
    /// </summary>
    public int KeyCount { get; set; }
    public int MaxKeys { get; set; }
    public bool IsTruncated { get; set; }
    public string? NextContinuationToken { get; set; }
    public List<S3Object> Contents { get; set; } = new();
    public List<string> CommonPrefixes { get; set; } = new();
}
