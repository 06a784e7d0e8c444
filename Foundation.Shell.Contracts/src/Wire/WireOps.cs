namespace Foundation.Shell.Contracts.V1.Wire;

/// <summary>
/// Operation name constants for the wire-level ops (cancel, unsubscribe, ping).
/// These are handled by the transport layer, not the platform providers.
/// </summary>
public static class WireOps
{
    /// <summary>
    /// Cancel an in-flight request by its id.
    /// Payload: <see cref="CancelRequest"/>.
    /// Response: <see cref="AckResponse"/> { ack: true } on success, or an error.
    /// </summary>
    public const string Cancel = "wire.cancel";

    /// <summary>
    /// Close a subscription and stop receiving events.
    /// Payload: <see cref="UnsubscribeRequest"/>.
    /// Response: <see cref="AckResponse"/> { ack: true }.
    /// </summary>
    public const string Unsubscribe = "wire.unsubscribe";

    /// <summary>
    /// Liveness heartbeat. Payload: <see cref="PingRequest"/>.
    /// Response: <see cref="PingResponse"/> { serverTimestampUtc } — <c>nonce</c> is echoed on the envelope, not in the response body.
    /// </summary>
    public const string Ping = "wire.ping";
}
