/*
 * Records for session-ending and subscription-closed notices, and request/response pairs for
 * cancelling a request and unsubscribing.
 */
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Volumes;

namespace Foundation.Shell.Contracts.V1.Wire;

public record SessionTerminatingEvent(string Reason);

public record SubscriptionClosedEvent(string SubscriptionId, string Reason);

/// <summary>
/// Refers to the target request by its identifier string.
/// </summary>
public record CancelRequest(string RequestIdToCancel);

public record CancelResponse(bool WasCancelled);

public record UnsubscribeRequest(string SubscriptionId);

public record UnsubscribeResponse;
