namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>Request to refresh a directory view from the provider.</summary>
/// <param name="Handle">Handle of the directory view to refresh.</param>
public record RefreshDirectoryRequest(DirectoryViewHandle Handle);
