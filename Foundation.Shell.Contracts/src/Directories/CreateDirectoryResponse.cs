using Foundation.Shell.Contracts.V1.Common;

namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>Response to a create-directory request.</summary>
/// <param name="Entry">The newly created directory entry.</param>
public record CreateDirectoryResponse(FileEntry Entry);
