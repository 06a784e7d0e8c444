namespace Foundation.RemoteDrive;

/// <summary>
/// Reports the cost of the current network connection.
/// </summary>
public interface INetworkCostProbe
{
    /// <summary>
    /// Callers should treat Unknown like Unrestricted so speculative prefetch keeps working where
    /// no cost information exists.
    /// </summary>
    NetworkCostStatus GetStatus();
}

/// <summary>
/// Tri-state network cost indicator used to skip speculative
/// prefetch when on a cellular/metered connection.
/// </summary>
public enum NetworkCostStatus
{
    /// <summary>No OS hook present, or probe could not establish a value. Callers should
    /// default to permissive behavior so non-Windows builds keep functioning.</summary>
    Unknown = 0,

    /// <summary>Wi-Fi / Ethernet — free to prefetch.</summary>
    Unrestricted = 1,

    /// <summary>Cellular or otherwise metered — back off speculative warming.</summary>
    Metered = 2
}
