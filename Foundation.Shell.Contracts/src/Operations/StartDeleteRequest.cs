// [Foundation.Shell.Contracts/Operations/StartDeleteRequest.cs]
namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Request to start a native delete operation.
/// </summary>
/// <param name="Targets">Target paths to delete.</param>
/// <param name="Options">Delete options.</param>
public record StartDeleteRequest(
    string[]? Targets,
    DeleteOptions Options
);
