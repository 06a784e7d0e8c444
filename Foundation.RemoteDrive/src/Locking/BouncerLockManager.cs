using Foundation.Networking.Bouncer;
using Foundation.Networking.Bouncer.Models;

namespace Foundation.RemoteDrive.Locking;

/// <summary>
/// Preferred <see cref="ILockManager"/> &#8212; routes every method to Bouncer&#8217;s
/// HTTP endpoints. Bouncer is the FSM authority; this class does no
/// local in-memory state.
/// </summary>
public sealed class BouncerLockManager : ILockManager
{
    /// <summary>
    /// Every method calls its endpoint through this client.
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

    /// <summary>
    /// POST <c>/v1/opens</c> with <c>{ mountId, key, grantedAccess, shareAccess, owner }</c>.
    /// A refusal comes back with <c>ConflictedWithExistingHandle = true</c> and no lease id.
    /// </summary>
    public async Task<OpenRegistration> RegisterOpenAsync(string key, uint grantedAccess, uint shareAccess, string owner, CancellationToken ct = default)
    {
        var resp = await _bouncer.RegisterOpenAsync(new OpenRequest
        {
            Resource = key,
            Owner = owner,
            GrantedAccess = grantedAccess,
            ShareAccess = shareAccess,
        }, ct).ConfigureAwait(false);

        return new OpenRegistration
        {
            LeaseId = resp.OpenId,
            Key = key,
            GrantedAccess = grantedAccess,
            ShareAccess = shareAccess,
            ConflictedWithExistingHandle = !resp.Granted,
        };
    }

    /// <summary>DELETE <c>/v1/opens/{leaseId}</c>.</summary>
    public Task ReleaseOpenAsync(string leaseId, CancellationToken ct = default)
        => _bouncer.ReleaseOpenAsync(leaseId, ct);

    /// <summary>
    /// POST <c>/v1/leases</c>. Bouncer enforces the conflict matrix; a refusal throws
    /// <see cref="InvalidOperationException"/>, as <see cref="InMemoryLockManager"/> does.
    /// </summary>
    public async Task<FileLock> AcquireWriteLeaseAsync(string key, string owner, int timeoutSeconds = 300, CancellationToken ct = default)
    {
        var resp = await _bouncer.AcquireLeaseAsync(new LeaseRequest
        {
            Resource = key,
            Owner = owner,
            TimeoutSeconds = timeoutSeconds,
        }, ct).ConfigureAwait(false);

        if (!resp.Granted)
            throw new InvalidOperationException(
                $"Write lease for '{key}' is held by '{resp.ConflictingOwner}' until {resp.ExpiresUtc:O}.");

        return ToFileLock(resp, key, owner);
    }

    /// <summary>POST <c>/v1/leases/{leaseId}/refresh</c>; null when Bouncer refuses.</summary>
    public async Task<FileLock?> RefreshWriteLeaseAsync(string leaseId, string owner, int timeoutSeconds = 300, CancellationToken ct = default)
    {
        var resp = await _bouncer.RefreshLeaseAsync(leaseId, owner, timeoutSeconds, ct).ConfigureAwait(false);
        return resp.Granted ? ToFileLock(resp, resp.Resource, owner) : null;
    }

    /// <summary>DELETE <c>/v1/leases/{leaseId}</c>.</summary>
    public Task<bool> ReleaseWriteLeaseAsync(string leaseId, string owner, CancellationToken ct = default)
        => _bouncer.ReleaseLeaseAsync(leaseId, owner, ct);

    /// <summary>POST <c>/v1/byteranges</c>.</summary>
    public Task<bool> TryAcquireByteRangeAsync(string key, long offset, long length, bool exclusive, string owner, CancellationToken ct = default)
        => _bouncer.TryAcquireByteRangeAsync(new ByteRangeRequest
        {
            Resource = key, Owner = owner, Offset = offset, Length = length, Exclusive = exclusive,
        }, ct);

    /// <summary>DELETE <c>/v1/byteranges</c>.</summary>
    public Task ReleaseByteRangeAsync(string key, long offset, long length, string owner, CancellationToken ct = default)
        => _bouncer.ReleaseByteRangeAsync(new ByteRangeRequest
        {
            Resource = key, Owner = owner, Offset = offset, Length = length,
        }, ct);

    /// <summary>GET <c>/v1/byteranges?key=...</c>.</summary>
    public async Task<IReadOnlyList<ByteRangeLock>> GetByteRangesAsync(string key, CancellationToken ct = default)
    {
        var records = await _bouncer.ListByteRangesAsync(key, ct).ConfigureAwait(false);
        return records.Select(r => new ByteRangeLock
        {
            Key = key,
            Offset = r.Offset,
            Length = r.Length,
            Exclusive = r.Exclusive,
            Owner = r.Owner,
            ExpiresUtc = r.ExpiresUtc,
        }).ToArray();
    }

    private static FileLock ToFileLock(LeaseResponse resp, string key, string owner) => new()
    {
        LeaseId = resp.LeaseId,
        Key = key,
        Scope = resp.Scope,
        Owner = owner,
        ExpiresUtc = resp.ExpiresUtc,
        FenceToken = resp.FenceToken,
    };
}
