namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>Response to a refresh-directory request.</summary>
/// <remarks>No fields.</remarks>
public record RefreshDirectoryResponse;
