namespace Foundation.RemoteDrive.Locking;

/// <summary>
/// Multi-process open-file locking for two-way editing.
/// 
/// When a second proxy host tries to open a file already open by another host,
/// it must see the same lock state.
/// 
/// Implementation granularity:
/// - Per-key (not per-file-handle): multiple WinFSP/FUSE handles to the same remote
///   key from the same process step on each other (intended).
/// - Per-instance (not per-user): two processes on the same laptop,
///   or two laptops sharing a lock-state file.
/// 
/// Lock lifetime: leases expire after a timeout (300 seconds by default)
/// even if the opener crashes.
/// </summary>
public interface ILockManager
{
    /// <summary>
    /// Create the lock-state database if absent. Must be called once
    /// before the first <c>RegisterOpenAsync</c>.
    /// </summary>
    Task InitializeAsync(CancellationToken ct = default);

    /// <summary>
    /// Record a new open file handle.
    /// Called from <c>Create</c> (write) or <c>Open</c> (read) before
    /// returning the handle to WinFSP/FUSE. Returns a lease id that the caller
    /// must pass back on <c>Cleanup</c> so the lock unwinds correctly.
    /// </summary>
    /// <param name="key">The remote path, normalized.</param>
    /// <param name="grantedAccess">Win32 access bits (generic read/write/delete).</param>
    /// <param name="shareAccess">Win32 share bits; intersected with other opens.</param>
    /// <param name="owner">Opaque per-process token; used to release locks on crash/reboot.</param>
    /// <param name="ct">Cancellation.</param>
    Task<OpenRegistration> RegisterOpenAsync(
        string key,
        uint grantedAccess,
        uint shareAccess,
        string owner,
        CancellationToken ct = default);

    /// <summary>
    /// Release an open file handle.
    /// Called from <c>Cleanup</c> when the WinFSP/FUSE handle closes. This MUST NOT
    /// throw on missing rows — a process may crash, leaving ghost leases (hence the
    /// timeout-based reclaim path in <see cref="AcquireWriteLeaseAsync"/>).
    /// </summary>
    Task ReleaseOpenAsync(string leaseId, CancellationToken ct = default);

    /// <summary>
    /// Take an exclusive write lease on a remote file.
    /// 
    /// Idempotent: calling twice with the same owner renews the timeout.
    /// Different owner while held: block until the lease expires (never fail).
    /// 
    /// The drain job calls this before PATCHing so a
    /// second laptop syncing concurrently cannot steal the upload mid-flight.
    /// </summary>
    /// <param name="key">The remote path, normalized.</param>
    /// <param name="owner">Opaque per-process token. Used to release/renew later.</param>
    /// <param name="timeoutSeconds">Default 300s (5 min). After this passes with no
    /// renewal, the lock is reclaimed by the next caller.</param>
    /// <param name="ct">Cancellation.</param>
    Task<FileLock> AcquireWriteLeaseAsync(
        string key,
        string owner,
        int timeoutSeconds = 300,
        CancellationToken ct = default);

    /// <summary>Renew an existing write lease. Returns updated lock metadata.</summary>
    Task<FileLock> RefreshWriteLeaseAsync(
        string leaseId,
        string owner,
        int timeoutSeconds = 300,
        CancellationToken ct = default);

    /// <summary>
    /// Release a write lease early (handle closed without writing, or drain complete).
    /// </summary>
    /// <returns>True if a matching lock was released; false if none existed.</returns>
    Task<bool> ReleaseWriteLeaseAsync(
        string leaseId,
        string owner,
        CancellationToken ct = default);

    /// <summary>
    /// Byte-range lock support.
    /// Windows files can have multiple byte ranges locked with LockFileEx; FUSE has flock/fcntl.
    /// 
    /// Returns true if the range can be locked exclusively by this owner.
    /// False if another process holds an incompatible range lock.
    /// </summary>
    /// <param name="key">The remote path, normalized.</param>
    /// <param name="offset">Zero-based byte offset of the locked range.</param>
    /// <param name="length">Number of bytes in the locked range.</param>
    /// <param name="exclusive">True for an exclusive lock; false for a shared (read-only) lock.</param>
    /// <param name="owner">Opaque per-process token.</param>
    Task<bool> TryAcquireByteRangeAsync(
        string key, long offset, long length, bool exclusive,
        string owner, CancellationToken ct = default);

    /// <summary>Release a byte-range lock previously acquired by this owner.</summary>
    Task ReleaseByteRangeAsync(
        string key, long offset, long length,
        string owner, CancellationToken ct = default);

    /// <summary>Enumerate all ranges currently held on <paramref name="key"/>.</summary>
    Task<IReadOnlyList<ByteRangeLock>> GetByteRangesAsync(
        string key, CancellationToken ct = default);
}
