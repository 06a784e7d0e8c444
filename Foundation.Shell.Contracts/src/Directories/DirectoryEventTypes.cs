/*
 * Event type names for directory listings, sharing the "directories." prefix with DirectoryOps: a
 * snapshot page plus per-entry added, removed, changed and renamed events.
 */
namespace Foundation.Shell.Contracts.V1.Directories;

public static class DirectoryEventTypes
{
    public const string SnapshotPage  = "directories.snapshotPage";
    public const string EntryAdded    = "directories.entryAdded";
    public const string EntryRemoved  = "directories.entryRemoved";
    public const string EntryChanged  = "directories.entryChanged";
    public const string EntryRenamed  = "directories.entryRenamed";
}
