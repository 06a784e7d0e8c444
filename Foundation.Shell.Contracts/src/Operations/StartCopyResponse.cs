// [Foundation.Shell.Contracts/Operations/StartCopyResponse.cs]
namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Response returned after starting a native file copy operation.
/// </summary>
/// <param name="Handle">Server-issued operation handle.</param>
/// <param name="SubscriptionId">Subscription ID for ordered progress events.</param>
public record StartCopyResponse(
    OperationHandle Handle,
    string? SubscriptionId
);
