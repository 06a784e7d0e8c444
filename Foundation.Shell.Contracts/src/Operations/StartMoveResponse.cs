// [Foundation.Shell.Contracts/Operations/StartMoveResponse.cs]
namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Response returned after starting a native file move operation.
/// </summary>
/// <param name="Handle">Server-issued operation handle.</param>
/// <param name="SubscriptionId">Subscription ID for ordered progress events.</param>
public record StartMoveResponse(
    OperationHandle Handle,
    string? SubscriptionId
);
