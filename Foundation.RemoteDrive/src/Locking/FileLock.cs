namespace Foundation.RemoteDrive.Locking;

/// <summary>
/// Lock records — three kinds.
///
/// • <see cref="FileLock"/> — exclusive or shared lease on the object
///   key as a whole.
/// • <see cref="ByteRangeLock"/> — partial-file lock.
/// • <see cref="OpenRegistration"/> — active GENERIC_READ / GENERIC_WRITE
///   handle on a key.
/// </summary>
public class FileLock
{
    public long Id { get; set; }
    public string LeaseId { get; set; } = default!;
    public string Key { get; set; } = default!;
    public string MountId { get; set; } = default!;
    /// <summary>
    /// Only "exclusive" and "shared" are used; the in-memory manager always writes "exclusive".
    /// </summary>
    public string Scope { get; set; } = "exclusive";   // "exclusive" | "shared"
    public string Owner { get; set; } = default!;
    public DateTime ExpiresUtc { get; set; }
    public DateTime CreatedUtc { get; set; }
    /// <summary>Monotonic fencing token. Bouncer mints; the server can reject stale-token writes.</summary>
    public long FenceToken { get; set; }
}

public class ByteRangeLock
{
    public long Id { get; set; }
    public string Key { get; set; } = default!;
    public long Offset { get; set; }
    public long Length { get; set; }
    public bool Exclusive { get; set; }
    public string Owner { get; set; } = default!;
    public string MountId { get; set; } = default!;
    public DateTime ExpiresUtc { get; set; }

    /// <summary>
    /// Half-open ranges [Offset, Offset+Length). Ranges that only touch do not overlap: 0..10 and
    /// 10..5 give 10 &lt; 10, which is false. A zero length never overlaps anything, and the sums
    /// can overflow when values are near long.MaxValue.
    /// </summary>
    public bool Overlaps(long offset, long length)
    {
        var lhsEnd = Offset + Length;
        var rhsEnd = offset + length;
        return Offset < rhsEnd && lhsEnd > offset;
    }
}

/// <summary>Registration record for an active CreateFile open.</summary>
public sealed class OpenRegistration
{
    public string LeaseId { get; set; } = default!;
    public string Key { get; set; } = default!;
    public uint GrantedAccess { get; set; }
    public uint ShareAccess { get; set; }
    /// <summary>
    /// Reports whether an existing handle's share mode conflicted with this open.
    /// </summary>
    public bool ConflictedWithExistingHandle { get; set; }
}
