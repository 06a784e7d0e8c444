
namespace Foundation.Shell.Transport;

/// <summary>
/// A response paired with the live subscription backing it.
/// Owns the subscription — dispose the subscription to close it.
/// </summary>
public sealed class SubscribedResponse<T>
{
    /// <summary>The request/response result.</summary>
    public required T Response { get; init; }

    /// <summary>
    /// A live subscription that emits events from the engine after this response.
    /// </summary>
    public required IClientSubscription Subscription { get; init; }
}

/// <summary>
/// An event pushed by the engine over an active subscription.
/// </summary>
public readonly record struct SubscriptionEvent(
    string EventType,
    System.Text.Json.JsonElement Payload)
{
    /// <summary>Deserializes the payload into the given type using the Foundation Shell wire options.</summary>
    public T? DeserializePayload<T>()
        => System.Text.Json.JsonSerializer.Deserialize<T>(Payload.GetRawText(), WireJson.Default);
}
