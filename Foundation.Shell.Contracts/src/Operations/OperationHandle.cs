// [Foundation.Shell.Contracts/Operations/OperationHandle.cs]
namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Server-issued handle for a long-running operation.
/// </summary>
/// <param name="Value">Opaque operation handle token.</param>
public record OperationHandle(string Value);
