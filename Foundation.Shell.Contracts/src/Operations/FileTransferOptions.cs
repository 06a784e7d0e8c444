// [Foundation.Shell.Contracts/Operations/FileTransferOptions.cs]
namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Options controlling a file copy or move operation.
/// </summary>
/// <param name="OnConflict">Action to take when destination items already exist.</param>
/// <param name="PreserveAttributes">Whether file attributes are preserved.</param>
/// <param name="PreserveTimestamps">Whether file timestamps are preserved.</param>
/// <param name="FollowSymlinks">Whether symbolic links are followed.</param>
public record FileTransferOptions(
    ConflictPolicy OnConflict,
    bool PreserveAttributes,
    bool PreserveTimestamps,
    bool FollowSymlinks
);
