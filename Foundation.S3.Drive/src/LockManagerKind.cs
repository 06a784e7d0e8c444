namespace Foundation.S3.Drive;

/// <summary>
/// Which <see cref="ILockManager"/> implementation enforces single-writer
/// access to the mount.
/// </summary>
public enum LockManagerKind
{
    /// <summary>
    /// Distributed lock via Foundation.Networking.Bouncer.
    /// Acquires on file handle open; renews in the background; releases on
    /// last handle close. Use <see cref="Local"/> for benchmarks where the
    /// lock-acquire round-trip cost matters and the consumer has already
    /// accepted the risk.
    /// </summary>
    Bouncer = 1,

    /// <summary>
    /// In-process non-distributed lock — same semantics as
    /// <see cref="LocalLockManager"/>. For local-only workflows
    /// (e.g. single-developer local mount) where remote
    /// single-writer enforcement isn't needed.
    /// </summary>
    Local = 0,
}
