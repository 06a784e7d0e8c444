/*
 * Payloads for open registration and byte-range locking, serialized as JSON through
 * IBouncerClient.
 */
using System;

namespace Foundation.Networking.Bouncer.Models;

public class OpenRequest
{
    public string Resource { get; set; }
    public string Owner { get; set; }
    public string MountId { get; set; }
    /// <summary>
    /// The access values are unsigned 32-bit integers and are passed through unchanged.
    /// </summary>
    public uint GrantedAccess { get; set; }
    public uint ShareAccess { get; set; }
}

public class OpenResponse
{
    public bool Granted { get; set; }
    public string OpenId { get; set; }
    /// <summary>
    /// The share access in effect after the open, which may differ from the requested ShareAccess.
    /// </summary>
    public uint EffectiveShareAccess { get; set; }
    public string ConflictingOwner { get; set; }
}

/// <summary>
/// This type is the argument to both TryAcquireByteRangeAsync and ReleaseByteRangeAsync.
/// </summary>
public class ByteRangeRequest
{
    public string Resource { get; set; }
    public string Owner { get; set; }
    public string MountId { get; set; }
    /// <summary>
    /// Offset and Length are 64-bit, so ranges past 2 GB can be expressed.
    /// </summary>
    public long Offset { get; set; }
    public long Length { get; set; }
    public bool Exclusive { get; set; }
}

public class ByteRangeRecord
{
    public string Owner { get; set; }
    public long Offset { get; set; }
    public long Length { get; set; }
    public bool Exclusive { get; set; }
    public DateTime ExpiresUtc { get; set; }
}
