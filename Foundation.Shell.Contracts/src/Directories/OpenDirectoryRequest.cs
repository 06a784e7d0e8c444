namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>Request to open a directory for browsing.</summary>
/// <param name="Path">Path to the directory to open.</param>
public record OpenDirectoryRequest(string Path);
