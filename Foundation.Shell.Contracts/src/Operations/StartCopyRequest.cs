// [Foundation.Shell.Contracts/Operations/StartCopyRequest.cs]
namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Request to start a native file copy operation.
/// </summary>
/// <param name="Sources">Source paths to copy.</param>
/// <param name="Destination">Destination directory path.</param>
/// <param name="Options">Copy options and conflict behavior.</param>
public record StartCopyRequest(
    string[]? Sources,
    string? Destination,
    FileTransferOptions Options
);
