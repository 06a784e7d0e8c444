/*
 * Event records for a directory view, each carrying its DirectoryViewHandle: a snapshot page, or
 * an added, removed or changed entry.
 */
namespace Foundation.Shell.Contracts.V1.Directories;
using Foundation.Shell.Contracts.V1.Common;

public record DirectorySnapshotPageEvent(DirectoryViewHandle Handle, SnapshotPage Page);

public record DirectoryEntryAddedEvent(DirectoryViewHandle Handle, FileEntry Entry);

/// <summary>
/// Removal carries only the entry's path, not a FileEntry.
/// </summary>
public record DirectoryEntryRemovedEvent(DirectoryViewHandle Handle, string Path);

public record DirectoryEntryChangedEvent(DirectoryViewHandle Handle, FileEntry Entry);
