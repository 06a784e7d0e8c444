// [Foundation.Shell.Contracts/Operations/StartMoveRequest.cs]
namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Request to start a native file move operation.
/// </summary>
/// <param name="Sources">Source paths to move.</param>
/// <param name="Destination">Destination directory path.</param>
/// <param name="Options">Move options and conflict behavior.</param>
public record StartMoveRequest(
    string[]? Sources,
    string? Destination,
    FileTransferOptions Options
);
