namespace Foundation.Shell.Transport;

/// <summary>Handles a single request operation.</summary>
public delegate Task<RequestResult> RequestHandler(RequestContext context, CancellationToken ct);

/// <summary>Handles establishing a subscription. Returns the initial serialized snapshot.</summary>
public delegate Task<SubscriptionResult> SubscriptionHandler(SubscriptionContext context, CancellationToken ct);
