using System.Threading.Tasks;

namespace Foundation.Shell.Transport;

/// <summary>Server-side transport abstraction. Accepts client sessions and routes operations to handlers.</summary>
public interface IServerTransport : IAsyncDisposable
{
    /// <summary>Registers a handler for a request-response operation.</summary>
    void RegisterRequestHandler(string op, RequestHandler handler);

    /// <summary>Registers a handler for a subscription operation.</summary>
    void RegisterSubscriptionHandler(string op, SubscriptionHandler handler);

    /// <summary>Starts accepting client connections.</summary>
    Task StartAsync(CancellationToken ct = default);

    /// <summary>Stops the transport and tears down all open sessions and subscriptions.</summary>
    Task StopAsync(CancellationToken ct = default);
}
