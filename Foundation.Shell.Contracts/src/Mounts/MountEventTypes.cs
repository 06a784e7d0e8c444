/*
 * Event type names for mount changes, sharing the "mounts." prefix with MountOps.
 */
namespace Foundation.Shell.Contracts.V1.Mounts;

public static class MountEventTypes
{
    public const string Added        = "mounts.added";
    public const string Removed      = "mounts.removed";
    public const string Renamed      = "mounts.renamed";
    public const string StateChanged = "mounts.stateChanged";
}
