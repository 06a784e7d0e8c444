/*
 * Defines the contract for a remote coordination service, grouped into whole-resource leases, open
 * registrations, byte-range locks and a health probe.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Networking.Bouncer.Models;

namespace Foundation.Networking.Bouncer;

public interface IBouncerClient
{
    // Leases
    Task<LeaseResponse> AcquireLeaseAsync(LeaseRequest request, CancellationToken ct = default);
    /// <summary>
    /// A refresh names the lease and its owner and supplies a new timeout, which BouncerClient
    /// posts to v1/leases/{leaseId}/refresh.
    /// </summary>
    Task<LeaseResponse> RefreshLeaseAsync(string leaseId, string owner, int timeoutSeconds, CancellationToken ct = default);
    /// <summary>
    /// BouncerClient returns true for a success status and false for any other status.
    /// </summary>
    Task<bool> ReleaseLeaseAsync(string leaseId, string owner, CancellationToken ct = default);

    // Opens
    Task<OpenResponse> RegisterOpenAsync(OpenRequest request, CancellationToken ct = default);
    Task ReleaseOpenAsync(string openId, CancellationToken ct = default);

    // Byte-range
    Task<bool> TryAcquireByteRangeAsync(ByteRangeRequest request, CancellationToken ct = default);
    Task ReleaseByteRangeAsync(ByteRangeRequest request, CancellationToken ct = default);
    /// <summary>
    /// Each returned record carries its owner, range, mode and expiry.
    /// </summary>
    Task<IReadOnlyList<ByteRangeRecord>> ListByteRangesAsync(string resource, CancellationToken ct = default);

    // Health
    Task<BouncerHealth> GetHealthAsync(CancellationToken ct = default);
}
