/*
 * Buffers one subscription's events in an unbounded channel, which a consumer drains through
 * Events. Events arrive via Push. The subscription ends either through CompleteWith, which can
 * fault readers with an exception, or through CloseAsync, which also sends an unsubscribe and
 * detaches from the transport.
 */
using System.Runtime.CompilerServices;
using System.Threading.Channels;

namespace Foundation.Shell.Transport;

internal sealed class ClientSubscription : IClientSubscription
{
    private readonly Channel<SubscriptionEvent> _channel =
        Channel.CreateUnbounded<SubscriptionEvent>(new UnboundedChannelOptions
        {
            SingleReader = true, SingleWriter = false
        });

    private readonly Func<string, CancellationToken, Task> _sendUnsubscribe;
    private readonly Action<string> _detachFromTransport;
    /// <summary>
    /// 0 while open and 1 once closed; the atomic swap lets only the first closing call act.
    /// </summary>
    private int _closed;

    public ClientSubscription(
        string subscriptionId,
        Func<string, CancellationToken, Task> sendUnsubscribe,
        Action<string> detachFromTransport)
    {
        SubscriptionId     = subscriptionId;
        _sendUnsubscribe   = sendUnsubscribe;
        _detachFromTransport = detachFromTransport;
    }

    public string SubscriptionId { get; }

    public IAsyncEnumerable<SubscriptionEvent> Events => ReadAllAsync();

    private async IAsyncEnumerable<SubscriptionEvent> ReadAllAsync(
        [EnumeratorCancellation] CancellationToken ct = default)
    {
        var reader = _channel.Reader;
        // Returns false once the channel is completed and drained, ending enumeration; a
        // completion exception is rethrown here to the reader.
        while (await reader.WaitToReadAsync(ct).ConfigureAwait(false))
            while (reader.TryRead(out var ev))
                yield return ev;
    }

    /// <summary>
    /// On a completed channel TryWrite fails, so late events are silently dropped.
    /// </summary>
    internal void Push(SubscriptionEvent ev) => _channel.Writer.TryWrite(ev);

    internal void CompleteWith(Exception? ex)
    {
        if (Interlocked.Exchange(ref _closed, 1) == 1) return;
        _channel.Writer.TryComplete(ex);
    }

    public async Task CloseAsync(CancellationToken ct = default)
    {
        if (Interlocked.Exchange(ref _closed, 1) == 1) return;
        // Unsubscribe failures are swallowed so completion and detaching still happen.
        try { await _sendUnsubscribe(SubscriptionId, ct).ConfigureAwait(false); }
        catch { /* best effort */ }
        _channel.Writer.TryComplete();
        _detachFromTransport(SubscriptionId);
    }

    public async ValueTask DisposeAsync() => await CloseAsync().ConfigureAwait(false);
}
