namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>
/// Status strings for entries in a mount's queue: pending, uploading or failed.
/// </summary>
public static class MountQueueStatuses
{
    public const string Pending   = "pending";
    public const string Uploading = "uploading";
    public const string Failed    = "failed";
}
