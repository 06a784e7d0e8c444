namespace Foundation.Shell.Contracts.V1.Wire;

/// <summary>
/// Reserved identifiers used by the wire protocol itself.
/// </summary>
public static class SystemSubscription
{
    /// <summary>
    /// The "$" prefix sets this reserved id apart, and SystemEventTypes events arrive on it.
    /// </summary>
    public const string Id = "$system";
}
