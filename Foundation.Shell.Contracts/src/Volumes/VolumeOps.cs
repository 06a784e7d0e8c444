namespace Foundation.Shell.Contracts.V1.Volumes;

/// <summary>
/// Request op names to list, get or subscribe to volumes.
/// </summary>
public static class VolumeOps
{
    public const string List      = "volumes.list";
    public const string Get       = "volumes.get";
    public const string Subscribe = "volumes.subscribe";
}
