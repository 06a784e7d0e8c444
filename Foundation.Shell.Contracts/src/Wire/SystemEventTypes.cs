namespace Foundation.Shell.Contracts.V1.Wire;

/// <summary>
/// Event types sent on the synthetic system subscription (id "$system").
/// </summary>
public static class SystemEventTypes
{
    /// <summary>Server is about to stop accepting ops and close the connection.</summary>
    public const string SessionTerminating = "wire.sessionTerminating";

    /// <summary>A subscription closed unexpectedly (provider crash, volume removed, etc.).</summary>
    public const string SubscriptionClosed = "wire.subscriptionClosed";
}
