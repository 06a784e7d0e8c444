namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>Opaque handle identifying an open directory view.</summary>
/// <param name="Value">String representation of the directory view handle.</param>
public record DirectoryViewHandle(string Value);
