using System.Collections.Generic;
using System.Threading.Tasks;

namespace Foundation.Shell.Transport;

/// <summary>Represents the client-side view of an open subscription.</summary>
public interface IClientSubscription : IAsyncDisposable
{
    /// <summary>The subscription ID assigned by the server.</summary>
    string SubscriptionId { get; }

    /// <summary>Async enumerable of event envelopes pushed by the server.</summary>
    IAsyncEnumerable<SubscriptionEvent> Events { get; }

    /// <summary>Closes the subscription.</summary>
    Task CloseAsync(CancellationToken ct = default);
}
