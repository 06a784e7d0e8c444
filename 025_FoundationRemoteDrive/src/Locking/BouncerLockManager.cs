using Foundation.Networking.Bouncer;

namespace Foundation.RemoteDrive.Locking;

/// <summary>
/// Preferred <see cref="ILockManager"/> &#8212; routes every method to Bouncer&#8217;s
/// HTTP endpoints. Bouncer is the FSM authority; this class does no
/// local in-memory state.
///
/// <para>
/// Each method currently returns a faulted task carrying a
/// <see cref="NotImplementedException"/> that names the Bouncer endpoint
/// it should call.
/// </para>
/// </summary>
public sealed class BouncerLockManager : ILockManager
{
    /// <summary>
    /// Held for the endpoint calls; no method reads it yet.
    /// </summary>
    private readonly IBouncerClient _bouncer;

    /// <summary>
    /// The client is stored as given, with no null check.
    /// </summary>
    public BouncerLockManager(IBouncerClient bouncer)
    {
        _bouncer = bouncer;
    }

    /// <summary>
    /// Bouncer's FSM tables are created upstream of the drive
    /// (server-side migration). No client-side schema work required.
    /// </summary>
    public Task InitializeAsync(CancellationToken ct = default) => Task.CompletedTask;

    /// <summary>POST <c>/v1/opens</c> with <c>{ mountId, key, grantedAccess, shareAccess, owner }</c>.</summary>
    public Task<OpenRegistration> RegisterOpenAsync(string key, uint grantedAccess, uint shareAccess, string owner, CancellationToken ct = default)
        => Task.FromException<OpenRegistration>(new NotImplementedException(
            "POST /v1/opens with { mountId, key, grantedAccess, shareAccess, owner }."));

    /// <summary>DELETE <c>/v1/opens/{leaseId}</c>.</summary>
    public Task ReleaseOpenAsync(string leaseId, CancellationToken ct = default)
        => Task.FromException(new NotImplementedException("DELETE /v1/opens/{leaseId}."));

    /// <summary>POST <c>/v1/leases</c>. Bouncer enforces the conflict matrix.</summary>
    public Task<FileLock> AcquireWriteLeaseAsync(string key, string owner, int timeoutSeconds = 300, CancellationToken ct = default)
        => Task.FromException<FileLock>(new NotImplementedException("POST /v1/leases."));

    /// <summary>POST <c>/v1/leases/{leaseId}/refresh</c>.</summary>
    public Task<FileLock> RefreshWriteLeaseAsync(string leaseId, string owner, int timeoutSeconds = 300, CancellationToken ct = default)
        => Task.FromException<FileLock>(new NotImplementedException("POST /v1/leases/{leaseId}/refresh."));

    /// <summary>DELETE <c>/v1/leases/{leaseId}</c>.</summary>
    public Task<bool> ReleaseWriteLeaseAsync(string leaseId, string owner, CancellationToken ct = default)
        => Task.FromException<bool>(new NotImplementedException("DELETE /v1/leases/{leaseId}."));

    /// <summary>POST <c>/v1/byteranges</c>.</summary>
    public Task<bool> TryAcquireByteRangeAsync(string key, long offset, long length, bool exclusive, string owner, CancellationToken ct = default)
        => Task.FromException<bool>(new NotImplementedException("POST /v1/byteranges."));

    /// <summary>DELETE <c>/v1/byteranges</c>.</summary>
    public Task ReleaseByteRangeAsync(string key, long offset, long length, string owner, CancellationToken ct = default)
        => Task.FromException(new NotImplementedException("DELETE /v1/byteranges."));

    /// <summary>GET <c>/v1/byteranges?key=...</c>.</summary>
    public Task<IReadOnlyList<ByteRangeLock>> GetByteRangesAsync(string key, CancellationToken ct = default)
        => Task.FromException<IReadOnlyList<ByteRangeLock>>(new NotImplementedException(
            "GET /v1/byteranges?key=..."));
}
