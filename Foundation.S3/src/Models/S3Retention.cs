/*
 * Retention mode and retain-until time of one object.
 */
using System;

namespace Foundation.S3.Models;

public class S3Retention
{
    public string? Mode { get; set; }
    public DateTime RetainUntilDate { get; set; }
}
