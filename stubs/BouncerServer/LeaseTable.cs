// Stand-in for the Bouncer lease server (not in this repo): the in-memory lease, open and
// byte-range state. One lock guards everything; expired leases are dropped on each call.
namespace BouncerServer;

public sealed class LeaseTable
{
    private sealed class Lease
    {
        public string Id = "", Resource = "", Owner = "", Scope = "";
        public DateTime ExpiresUtc;
        public long Fence;
    }

    private sealed record OpenEntry(string Id, string Resource, string Owner, uint Access, uint Share);
    private sealed record RangeEntry(string Resource, string Owner, long Offset, long Length, bool Exclusive);

    // Win32 share bits and the access bits that each share bit guards.
    private const uint ShareRead = 1, ShareWrite = 2, ShareDelete = 4;
    private const uint GenericAll = 0x10000000, GenericExecute = 0x20000000, GenericWrite = 0x40000000, GenericRead = 0x80000000;
    private const uint ReadBits = 0x1 | 0x20 | GenericRead | GenericExecute | GenericAll;    // read data, execute
    private const uint WriteBits = 0x2 | 0x4 | GenericWrite | GenericAll;                     // write data, append
    private const uint DeleteBits = 0x10000 | GenericAll;                                      // DELETE

    private readonly object _gate = new();
    private readonly List<Lease> _leases = new();
    private readonly List<OpenEntry> _opens = new();
    private readonly List<RangeEntry> _ranges = new();
    private long _fence;

    private static bool SameOwner(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    private void DropExpired() => _leases.RemoveAll(l => l.ExpiresUtc <= DateTime.UtcNow);

    private static object Reply(bool granted, Lease l, string? conflictingOwner) => new
    {
        granted,
        leaseId = granted ? l.Id : null,
        resource = l.Resource,
        scope = l.Scope,
        expiresUtc = l.ExpiresUtc,
        fenceToken = granted ? l.Fence : 0,
        conflictingOwner,
    };

    public object Acquire(LeaseBody b)
    {
        var scope = string.Equals(b.Scope, "shared", StringComparison.OrdinalIgnoreCase) ? "shared" : "exclusive";
        var timeout = b.TimeoutSeconds <= 0 ? 300 : b.TimeoutSeconds;
        lock (_gate)
        {
            DropExpired();
            var held = _leases.Where(l => l.Resource == b.Resource).ToList();
            // The same owner asking again renews its lease in place.
            var mine = held.FirstOrDefault(l => SameOwner(l.Owner, b.Owner));
            // Two shared leases coexist; an exclusive one on either side refuses.
            var other = held.FirstOrDefault(l => !SameOwner(l.Owner, b.Owner) && (scope == "exclusive" || l.Scope == "exclusive"));
            if (other != null)
            {
                return Reply(false, other, other.Owner);
            }
            if (mine == null)
            {
                mine = new Lease { Id = Guid.NewGuid().ToString("N"), Resource = b.Resource, Owner = b.Owner, Fence = ++_fence };
                _leases.Add(mine);
            }
            mine.Scope = scope;
            mine.ExpiresUtc = DateTime.UtcNow.AddSeconds(timeout);
            return Reply(true, mine, null);
        }
    }

    public object Refresh(string id, string owner, int timeoutSeconds)
    {
        lock (_gate)
        {
            DropExpired();
            var lease = _leases.FirstOrDefault(l => l.Id == id);
            if (lease == null)
            {
                // Unknown or already expired: there is nothing left to refresh.
                return new { granted = false, leaseId = (string?)null };
            }
            if (!SameOwner(lease.Owner, owner))
            {
                return Reply(false, lease, lease.Owner);
            }
            lease.ExpiresUtc = DateTime.UtcNow.AddSeconds(timeoutSeconds <= 0 ? 300 : timeoutSeconds);
            return Reply(true, lease, null);
        }
    }

    /// <summary>204 released, 404 no such live lease, 409 held by another owner.</summary>
    public int Release(string id, string owner)
    {
        lock (_gate)
        {
            DropExpired();
            var lease = _leases.FirstOrDefault(l => l.Id == id);
            if (lease == null) return StatusCodes.Status404NotFound;
            if (!SameOwner(lease.Owner, owner)) return StatusCodes.Status409Conflict;
            _leases.Remove(lease);
            return StatusCodes.Status204NoContent;
        }
    }

    // An open conflicts when either side asks for access the other side's share mode does not allow.
    private static bool Denies(uint access, uint share) =>
        ((access & ReadBits) != 0 && (share & ShareRead) == 0)
        || ((access & WriteBits) != 0 && (share & ShareWrite) == 0)
        || ((access & DeleteBits) != 0 && (share & ShareDelete) == 0);

    public object Open(OpenBody b)
    {
        lock (_gate)
        {
            var onResource = _opens.Where(o => o.Resource == b.Resource).ToList();
            // Handles of the same owner share one lock state and are not checked against each other.
            var conflict = onResource.FirstOrDefault(o => !SameOwner(o.Owner, b.Owner)
                && (Denies(b.GrantedAccess, o.Share) || Denies(o.Access, b.ShareAccess)));
            var effective = onResource.Aggregate(conflict == null ? b.ShareAccess : uint.MaxValue, (s, o) => s & o.Share);
            if (conflict != null)
            {
                return new { granted = false, openId = (string?)null, effectiveShareAccess = effective, conflictingOwner = conflict.Owner };
            }
            var open = new OpenEntry(Guid.NewGuid().ToString("N"), b.Resource, b.Owner, b.GrantedAccess, b.ShareAccess);
            _opens.Add(open);
            return new { granted = true, openId = open.Id, effectiveShareAccess = effective, conflictingOwner = (string?)null };
        }
    }

    public void Close(string id)
    {
        lock (_gate) _opens.RemoveAll(o => o.Id == id);
    }

    public bool TryLockRange(RangeBody b)
    {
        lock (_gate)
        {
            // Half-open ranges [Offset, Offset+Length); two shared ranges may overlap.
            var refused = _ranges.Any(r => r.Resource == b.Resource
                && r.Offset < b.Offset + b.Length && r.Offset + r.Length > b.Offset
                && (r.Exclusive || b.Exclusive));
            if (!refused)
            {
                _ranges.Add(new RangeEntry(b.Resource, b.Owner, b.Offset, b.Length, b.Exclusive));
            }
            return !refused;
        }
    }

    public void UnlockRange(RangeBody b)
    {
        lock (_gate)
        {
            var i = _ranges.FindIndex(r => r.Resource == b.Resource && r.Offset == b.Offset && r.Length == b.Length && SameOwner(r.Owner, b.Owner));
            if (i >= 0) _ranges.RemoveAt(i);
        }
    }

    public object Ranges(string resource)
    {
        lock (_gate)
        {
            // Byte ranges carry no timeout; they last until released.
            return _ranges.Where(r => r.Resource == resource)
                .Select(r => new { owner = r.Owner, offset = r.Offset, length = r.Length, exclusive = r.Exclusive, expiresUtc = DateTime.MaxValue })
                .ToList();
        }
    }

    public object Health()
    {
        lock (_gate)
        {
            DropExpired();
            return new
            {
                version = "bouncer-stand-in/1",
                serverUtc = DateTime.UtcNow,
                activeLeases = _leases.Count,
                activeOpens = _opens.Count,
                activeByteRanges = _ranges.Count,
            };
        }
    }
}
