/*
 * Object lock state of a bucket, with optional default retention mode and period.
 */
namespace Foundation.S3.Models;

public class S3ObjectLockConfiguration
{
    public bool Enabled { get; set; }
    public string? DefaultMode { get; set; }
    public int? DefaultDays { get; set; }
    public int? DefaultYears { get; set; }
}
