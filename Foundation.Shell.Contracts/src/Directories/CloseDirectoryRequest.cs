namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>Request to close a directory view handle.</summary>
/// <param name="Handle">Handle of the directory view to close.</param>
public record CloseDirectoryRequest(DirectoryViewHandle Handle);
