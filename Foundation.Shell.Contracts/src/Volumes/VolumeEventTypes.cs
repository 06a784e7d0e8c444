namespace Foundation.Shell.Contracts.V1.Volumes;

/// <summary>
/// Event type names for volumes being added, removed or changed.
/// </summary>
public static class VolumeEventTypes
{
    public const string Added   = "volumes.added";
    public const string Removed = "volumes.removed";
    public const string Changed = "volumes.changed";
}
