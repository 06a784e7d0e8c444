/*
 * Per-write settings for server-side encryption and for object lock retention and legal hold.
 */
using System;

namespace Foundation.S3.Models;

public class S3WriteOptions
{
    public string? ServerSideEncryption { get; set; }
    public string? ObjectLockMode { get; set; }
    public DateTime? ObjectLockRetainUntilDate { get; set; }
    public bool ObjectLockLegalHold { get; set; }
}
