namespace Foundation.RemoteDrive;

/// <summary>
/// Default cost probe — always reports <see cref="NetworkCostStatus.Unknown"/>.
/// </summary>
public sealed class NullNetworkCostProbe : INetworkCostProbe
{
    /// <summary>
    /// Stateless, so one shared instance serves every caller.
    /// </summary>
    public static readonly NullNetworkCostProbe Instance = new();

    public NetworkCostStatus GetStatus() => NetworkCostStatus.Unknown;
}
