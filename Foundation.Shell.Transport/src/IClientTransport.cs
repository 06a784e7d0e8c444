using System.Threading.Tasks;
using Foundation.Shell.Contracts.V1.Wire;

namespace Foundation.Shell.Transport;

/// <summary>Client-side transport abstraction.</summary>
public interface IClientTransport : IAsyncDisposable
{
    /// <summary>Opens the connection and completes the session handshake.</summary>
    Task<SessionAccepted> ConnectAsync(SessionHandshake handshake, CancellationToken ct = default);

    /// <summary>Sends a request and waits for the correlated response.</summary>
    Task<TResponse> RequestAsync<TRequest, TResponse>(string op, TRequest payload, CancellationToken ct = default);

    /// <summary>Opens a subscription and returns the initial snapshot response plus a subscription handle.</summary>
    Task<SubscribedResponse<TResponse>> SubscribeAsync<TRequest, TResponse>(string op, TRequest payload, CancellationToken ct = default);

    /// <summary>True when the session is open and usable.</summary>
    bool IsConnected { get; }
}
