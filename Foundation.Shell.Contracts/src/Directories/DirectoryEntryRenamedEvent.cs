using Foundation.Shell.Contracts.V1.Common;

namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>Change event raised when an entry in a directory view is renamed.</summary>
/// <param name="Handle">The directory view handle.</param>
/// <param name="OldPath">Old path of a renamed entry.</param>
/// <param name="NewEntry">New entry after rename.</param>
public record DirectoryEntryRenamedEvent(
    DirectoryViewHandle Handle,
    string OldPath,
    FileEntry NewEntry);
