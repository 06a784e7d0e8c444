namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>Response to a close-directory request.</summary>
/// <remarks>No fields.</remarks>
public record CloseDirectoryResponse;
