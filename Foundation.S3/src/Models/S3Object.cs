/*
 * One listed object. Size and LastModified keep their defaults when the response values are
 * unparsable.
 */
using System;

namespace Foundation.S3.Models;

public class S3Object
{
    public string Key { get; set; } = null!;
    public long Size { get; set; }
    public DateTime LastModified { get; set; }
    public string? ETag { get; set; }
    public string? StorageClass { get; set; }
}
