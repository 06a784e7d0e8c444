// [Foundation.Shell.Contracts/Operations/StartDeleteResponse.cs]
namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Response returned after starting a native delete operation.
/// </summary>
/// <param name="Handle">Server-issued operation handle.</param>
/// <param name="SubscriptionId">Subscription ID for ordered progress events.</param>
public record StartDeleteResponse(
    OperationHandle Handle,
    string? SubscriptionId
);
