/*
 * Records carrying a mount's status snapshot, its audit log and its pending write-back queue, plus
 * request and response pairs that fetch the audit log or the queue for one MountId.
 */
using System;
namespace Foundation.Shell.Contracts.V1.Mounts;

public record MountState(
    MountId Id,
    bool IsActive,
    int WriteBackQueueDepth,
    int InFlightUploads,
    long CacheBytesUsed,
    string LastError)
{
    /// <summary>
    /// These timestamps sit outside the positional constructor as init-only properties, so callers
    /// set them with an object initializer; any left unset stay null.
    /// </summary>
    public DateTime? CreatedUtc { get; init; }
    public DateTime? MountedSinceUtc { get; init; }
    public DateTime? LastErrorUtc { get; init; }
}

public record MountAuditEntry(DateTime TimestampUtc, string Level, string Message);

public record GetMountAuditRequest(MountId Id);
public record GetMountAuditResponse(MountAuditEntry[] Entries);

public record MountQueueEntry(
    string Key,
    string Name,
    long SizeBytes,
    string Status,
    DateTime EnqueuedUtc,
    int Attempts,
    string LastError);

public record GetMountQueueRequest(MountId Id);
public record GetMountQueueResponse(MountQueueEntry[] Entries);

public record ListMountsRequest();
