/*
 * Snapshot returned by v1/health, giving the server version, the server clock and counts of active
 * leases, opens and byte ranges.
 */
using System;

namespace Foundation.Networking.Bouncer.Models;

public class BouncerHealth
{
    public string Version { get; set; }
    public DateTime ServerUtc { get; set; }
    public int ActiveLeases { get; set; }
    public int ActiveOpens { get; set; }
    public int ActiveByteRanges { get; set; }
}
