using Foundation.DocStore;

namespace Foundation.RemoteDrive.Locking;

/// <summary>
/// Single-machine <see cref="ILockManager"/> backed by a DocStore
/// database (<c>Foundation.DocStore</c>). Not for multi-machine teams
/// &#8212; use <see cref="BouncerLockManager"/> for that.
/// </summary>
public sealed class LocalLockManager : DocStoreDatabase, ILockManager
{
    public DocStoreTable<FileLock, long> Leases { get; private set; } = default!;
    public DocStoreTable<ByteRangeLock, long> Ranges { get; private set; } = default!;
    public DocStoreTable<OpenRegistration, string> Opens { get; private set; } = default!;

    /// <summary>Serializes the check-then-write members within this process.</summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public LocalLockManager(Foundation.DocStore.IDBDatabase db) : base(db) { }

    public async Task InitializeAsync(CancellationToken ct = default)
    {
        // Schema version 1. "++Id" is an auto-increment key and "&LeaseId" is a unique index, so
        // each lease id is stored once.
        await Version(1).DefineStores(new Dictionary<string, string>
        {
            { "leases",  "++Id, &LeaseId, Key" },
            { "ranges",  "++Id, Key" },
            { "opens",   "LeaseId, Key" },
        });

        // The tables are set only after the stores are defined, so every other member needs
        // InitializeAsync to have run first.
        Leases  = Table<FileLock, long>("leases");
        Ranges  = Table<ByteRangeLock, long>("ranges");
        Opens   = Table<OpenRegistration, string>("opens");
    }

    /// <summary>
    /// Records the open in the "opens" store under a fresh lease id, unless an existing handle on
    /// the key has a share mode that does not permit this caller's access: then nothing is
    /// recorded and the registration comes back with <c>ConflictedWithExistingHandle = true</c>
    /// and no lease id.
    /// </summary>
    public async Task<OpenRegistration> RegisterOpenAsync(string key, uint grantedAccess, uint shareAccess, string owner, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var registration = new OpenRegistration
            {
                Key = key,
                GrantedAccess = grantedAccess,
                ShareAccess = shareAccess,
            };
            var existing = await Opens.Where(o => o.Key).Equals(key).ToArray();
            if (existing.Any(o => !SharePermits(o.ShareAccess, grantedAccess)))
            {
                registration.ConflictedWithExistingHandle = true;
                return registration;
            }

            registration.LeaseId = "urn:open:" + Guid.NewGuid().ToString("N");
            await Opens.PutAsync(registration);
            return registration;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>No-op if the lease id is not found, so the close path can fire more than once.</summary>
    public async Task ReleaseOpenAsync(string leaseId, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(leaseId)) return;
        await Opens.DeleteAsync(leaseId);
    }

    /// <summary>
    /// Same pattern as <see cref="InMemoryLockManager.AcquireWriteLeaseAsync"/>: a live lease of
    /// another owner throws <see cref="InvalidOperationException"/>; the same owner (or anyone,
    /// once the lease has expired) gets the stored lease back with its expiry renewed.
    /// </summary>
    public async Task<FileLock> AcquireWriteLeaseAsync(string key, string owner, int timeoutSeconds = 300, CancellationToken ct = default)
    {
        timeoutSeconds = ClampTimeout(timeoutSeconds);

        await _gate.WaitAsync(ct);
        try
        {
            var existing = await Leases.Where(l => l.Key).Equals(key).First();
            if (existing is not null)
            {
                if (string.Equals(existing.Owner, owner, StringComparison.OrdinalIgnoreCase)
                    || existing.ExpiresUtc <= DateTime.UtcNow)
                {
                    existing.ExpiresUtc = DateTime.UtcNow.AddSeconds(timeoutSeconds);
                    existing.Owner = owner;
                    await Leases.PutAsync(existing, existing.Id);
                    return existing;
                }

                throw new InvalidOperationException(
                    $"Write lease for '{key}' is held by '{existing.Owner}' until {existing.ExpiresUtc:O}.");
            }

            var newLock = new FileLock
            {
                LeaseId = "urn:write-lease:" + Guid.NewGuid().ToString("N"),
                Key = key,
                Owner = owner,
                Scope = "exclusive",
                CreatedUtc = DateTime.UtcNow,
                ExpiresUtc = DateTime.UtcNow.AddSeconds(timeoutSeconds),
            };
            await Leases.PutAsync(newLock);
            // The auto-increment id is never reused, so it serves as the fence token.
            newLock.FenceToken = newLock.Id;
            await Leases.PutAsync(newLock, newLock.Id);
            return newLock;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>Bumps the expiry of the lease; null when it is unknown or held by another owner.</summary>
    public async Task<FileLock?> RefreshWriteLeaseAsync(string leaseId, string owner, int timeoutSeconds = 300, CancellationToken ct = default)
    {
        timeoutSeconds = ClampTimeout(timeoutSeconds);

        var found = await Leases.Where(l => l.LeaseId).Equals(leaseId).First();
        if (found is null || !string.Equals(found.Owner, owner, StringComparison.OrdinalIgnoreCase))
            return null;

        found.ExpiresUtc = DateTime.UtcNow.AddSeconds(timeoutSeconds);
        await Leases.PutAsync(found, found.Id);
        return found;
    }

    /// <summary>Release by lease id, owner-gated: false on no match or on an owner mismatch.</summary>
    public async Task<bool> ReleaseWriteLeaseAsync(string leaseId, string owner, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(leaseId)) return false;

        var found = await Leases.Where(l => l.LeaseId).Equals(leaseId).First();
        if (found is null || !string.Equals(found.Owner, owner, StringComparison.OrdinalIgnoreCase))
            return false;

        await Leases.DeleteAsync(found.Id);
        return true;
    }

    /// <summary>
    /// False if the range overlaps a stored lock on the key and either of the two is exclusive;
    /// otherwise a new row is stored.
    /// </summary>
    public async Task<bool> TryAcquireByteRangeAsync(string key, long offset, long length, bool exclusive, string owner, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var ranges = await Ranges.Where(r => r.Key).Equals(key).ToArray();
            if (ranges.Any(r => r.Overlaps(offset, length) && (r.Exclusive || exclusive)))
                return false;

            await Ranges.PutAsync(new ByteRangeLock
            {
                Key = key,
                Offset = offset,
                Length = length,
                Exclusive = exclusive,
                Owner = owner,
                ExpiresUtc = DateTime.MaxValue, // no expiry on byte-range locks
            });
            return true;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>Removes the first lock of the owner with exactly this offset and length.</summary>
    public async Task ReleaseByteRangeAsync(string key, long offset, long length, string owner, CancellationToken ct = default)
    {
        var ranges = await Ranges.Where(r => r.Key).Equals(key).ToArray();
        var match = ranges.FirstOrDefault(r =>
            r.Offset == offset && r.Length == length && string.Equals(r.Owner, owner, StringComparison.OrdinalIgnoreCase));
        if (match is not null)
            await Ranges.DeleteAsync(match.Id);
    }

    public async Task<IReadOnlyList<ByteRangeLock>> GetByteRangesAsync(string key, CancellationToken ct = default)
        => await Ranges.Where(r => r.Key).Equals(key).ToArray();

    /// <summary>
    /// Whether a handle opened with <paramref name="shareAccess"/> lets another handle have
    /// <paramref name="access"/>: reading needs FILE_SHARE_READ, writing FILE_SHARE_WRITE and
    /// deleting FILE_SHARE_DELETE (GENERIC_ALL needs all three).
    /// </summary>
    private static bool SharePermits(uint shareAccess, uint access)
    {
        const uint read = 0x1 | 0x20 | 0x80000000 | 0x20000000 | 0x10000000;   // read data, execute, GENERIC_READ/EXECUTE/ALL
        const uint write = 0x2 | 0x4 | 0x40000000 | 0x10000000;                // write/append data, GENERIC_WRITE/ALL
        const uint delete = 0x10000 | 0x10000000;                               // DELETE, GENERIC_ALL
        return ((access & read) == 0 || (shareAccess & 1) != 0)
            && ((access & write) == 0 || (shareAccess & 2) != 0)
            && ((access & delete) == 0 || (shareAccess & 4) != 0);
    }

    /// <summary>As in <see cref="InMemoryLockManager"/>: 0 or less gives 300 s, above 1800 s gives 1800 s.</summary>
    private static int ClampTimeout(int seconds) => seconds <= 0 ? 300 : seconds > 1800 ? 1800 : seconds;
}
