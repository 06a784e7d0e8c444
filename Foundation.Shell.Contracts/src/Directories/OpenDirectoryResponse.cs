namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>Response to a directory-open request, carrying the handle and subscription ID.</summary>
/// <param name="Handle">Handle for subsequent operations on this directory view.</param>
/// <param name="SubscriptionId">Subscription ID for receiving change events.</param>
/// <param name="InitialPage">The first page of directory contents.</param>
public record OpenDirectoryResponse(
    DirectoryViewHandle Handle,
    string SubscriptionId,
    SnapshotPage InitialPage);
