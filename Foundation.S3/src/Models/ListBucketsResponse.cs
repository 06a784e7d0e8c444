/*
 * Result of a bucket listing, where each S3Bucket pairs a name with its parsed creation time.
 */
using System;
using System.Collections.Generic;

namespace Foundation.S3.Models;

public class S3Bucket
{
    public string Name { get; set; } = null!;
    public DateTime CreationDate { get; set; }
}

public class ListBucketsResponse
{
    public List<S3Bucket> Buckets { get; } = new();
}
