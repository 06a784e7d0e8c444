/*
 * Request and response bodies for the lease endpoints, serialized as JSON by BouncerClient.
 */
using System;

namespace Foundation.Networking.Bouncer.Models;

public class LeaseRequest
{
    public string Resource { get; set; }
    public string Owner { get; set; }
    public string MountId { get; set; }
    /// <summary>
    /// "exclusive" is sent unless the caller sets another scope.
    /// </summary>
    public string Scope { get; set; } = "exclusive";
    /// <summary>
    /// The default of 300 seconds is five minutes.
    /// </summary>
    public int TimeoutSeconds { get; set; } = 300;
}

public class LeaseResponse
{
    public bool Granted { get; set; }
    public string LeaseId { get; set; }
    public string Resource { get; set; }
    public string Scope { get; set; }
    /// <summary>
    /// The expiry comes from the server.
    /// </summary>
    public DateTime ExpiresUtc { get; set; }
    public long FenceToken { get; set; }
    public string ConflictingOwner { get; set; }
}
