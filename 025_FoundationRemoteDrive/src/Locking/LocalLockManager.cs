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

    public LocalLockManager(Foundation.DocStore.IDBDatabase db) : base(db) { }

    public async Task InitializeAsync(CancellationToken ct = default)
    {
        // Schema version 1. "++Id" is an auto-increment key and "&LeaseId" is a unique index, so
        // each lease id is stored once.
        await Version(1).DefineStores(new Dictionary<string, string>
        {
            { "leases",  "++Id, &LeaseId, Key" },
            { "ranges",  "++Id, Key" },
        });

        // The tables are set only after the stores are defined, so every other member needs
        // InitializeAsync to have run first.
        Leases  = Table<FileLock, long>("leases");
        Ranges  = Table<ByteRangeLock, long>("ranges");
    }

    /// <summary>
    /// These members throw on the call itself rather than returning a faulted task.
    /// </summary>
    public Task<OpenRegistration> RegisterOpenAsync(string key, uint grantedAccess, uint shareAccess, string owner, CancellationToken ct = default)
        => throw new NotImplementedException(
            "Track open handles in a third store. Reject if existing handle's " +
            "ShareAccess doesn't permit this caller's GrantedAccess. Mirror " +
            "the conflict logic from WebDavLockDatabase.AcquireLockAsync.");

    public Task ReleaseOpenAsync(string leaseId, CancellationToken ct = default)
        => throw new NotImplementedException();

    public Task<FileLock> AcquireWriteLeaseAsync(string key, string owner, int timeoutSeconds = 300, CancellationToken ct = default)
        => throw new NotImplementedException(
            "Same conflict pattern as WebDavLockDatabase.AcquireLockAsync: scan existing leases for " +
            "the key, refuse on exclusive-mismatch, refresh on same-owner re-acquire.");

    public Task<FileLock?> RefreshWriteLeaseAsync(string leaseId, string owner, int timeoutSeconds = 300, CancellationToken ct = default)
        => throw new NotImplementedException();

    public Task<bool> ReleaseWriteLeaseAsync(string leaseId, string owner, CancellationToken ct = default)
        => throw new NotImplementedException();

    public Task<bool> TryAcquireByteRangeAsync(string key, long offset, long length, bool exclusive, string owner, CancellationToken ct = default)
        => throw new NotImplementedException(
            "Load all ByteRangeLock for the key, check Overlaps + exclusivity, insert new row on success.");

    public Task ReleaseByteRangeAsync(string key, long offset, long length, string owner, CancellationToken ct = default)
        => throw new NotImplementedException();

    public async Task<IReadOnlyList<ByteRangeLock>> GetByteRangesAsync(string key, CancellationToken ct = default)
        => await Ranges.Where(r => r.Key).Equals(key).ToArray();
}
