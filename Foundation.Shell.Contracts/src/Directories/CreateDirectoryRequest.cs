namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>Request to create a directory at the specified path.</summary>
/// <param name="Path">Path of the directory to create.</param>
public record CreateDirectoryRequest(string Path);
