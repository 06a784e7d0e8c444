using System.Text.Json;

namespace Foundation.Shell.Transport;

/// <summary>Passed to subscription handlers. Provides a channel to push events.</summary>
public sealed class SubscriptionContext
{
    private readonly Func<string, JsonElement, CancellationToken, Task> _push;
    /// <summary>
    /// Continuations run asynchronously so SignalReady never runs a waiting push inline on the
    /// caller's thread.
    /// </summary>
    private readonly TaskCompletionSource _ready = new(TaskCreationOptions.RunContinuationsAsynchronously);

    internal SubscriptionContext(
        string sessionId,
        string clientName,
        string subscriptionId,
        string op,
        JsonElement payload,
        CancellationToken closedToken,
        Func<string, JsonElement, CancellationToken, Task> push)
    {
        SessionId = sessionId;
        ClientName = clientName;
        SubscriptionId = subscriptionId;
        Op = op;
        Payload = payload;
        ClosedToken = closedToken;
        _push = push;
    }

    public string SessionId { get; }
    public string ClientName { get; }
    public string SubscriptionId { get; }
    public string Op { get; }
    public JsonElement Payload { get; }
    public CancellationToken ClosedToken { get; }

    /// <summary>Signals that the subscription response has been sent and the context is ready.</summary>
    internal void SignalReady() => _ready.TrySetResult();

    /// <summary>Pushes an event over this subscription. Cancelled if the subscription is closed.</summary>
    public async Task PushEventAsync<T>(string eventType, T payload, CancellationToken ct = default)
    {
        // Events pushed before the subscribe response is sent must wait, or they would reach the
        // client ahead of the snapshot.
        if (!_ready.Task.IsCompleted)
        {
            // The wait ends early if either the caller's token or the subscription's close fires;
            // the linked source is disposed once the wait returns.
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, ClosedToken);
            await _ready.Task.WaitAsync(linked.Token).ConfigureAwait(false);
        }
        var element = JsonSerializer.SerializeToElement(payload, WireJson.Default);
        // Only the caller's token reaches the push delegate; a close after the ready wait does not
        // cancel this send here.
        await _push(eventType, element, ct).ConfigureAwait(false);
    }

    /// <summary>Deserializes the subscribe request payload to the specified type.</summary>
    public T? DeserializePayload<T>()
    {
        try
        {
            return JsonSerializer.Deserialize<T>(Payload.GetRawText(), WireJson.Default);
        }
        catch (JsonException ex)
        {
            throw new TransportException("invalidArgument", $"Failed to deserialize payload as {typeof(T).Name}: {ex.Message}", ex);
        }
    }
}
