/*
 * Test fixture that owns one NamedPipeServerTransport on a unique pipe name, plus every client it
 * creates, so one dispose tears both down. The server accepts only the token "right-token" and
 * reports engine version "9.9.9". Handlers are registered through the constructor callback,
 * because registration is refused once StartAsync has run.
 */
using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Transport;

namespace Foundation.Shell.Transport.Tests;

/// <summary>
/// Starts a <see cref="NamedPipeServerTransport"/> on a pipe name of its own and opens
/// <see cref="NamedPipeClientTransport"/>s against it, the way the engine and the UI do.
/// </summary>
internal sealed class PipeServer : IAsyncDisposable
{
    public const string Token = "right-token";

    private readonly List<NamedPipeClientTransport> _clients = new();

    public PipeServer(Action<NamedPipeServerTransport>? register = null)
    {
        PipeName = "fst-" + Guid.NewGuid().ToString("N");
        // The token check is an exact comparison, so an empty or different token is refused.
        Server = new NamedPipeServerTransport(PipeName, t => t == Token, "9.9.9");
        register?.Invoke(Server);
    }

    public string PipeName { get; }
    public NamedPipeServerTransport Server { get; }

    /// <summary>
    /// Each call gives a new token that cancels the given number of seconds after the call, 15 by
    /// default.
    /// </summary>
    public static CancellationToken Timeout(int seconds = 15) => new CancellationTokenSource(TimeSpan.FromSeconds(seconds)).Token;

    public async Task<PipeServer> StartAsync()
    {
        await Server.StartAsync();
        return this;
    }

    public NamedPipeClientTransport NewClient()
    {
        var client = new NamedPipeClientTransport(PipeName);
        _clients.Add(client);
        return client;
    }

    public async Task<NamedPipeClientTransport> ConnectAsync(string token = Token, int[]? versions = null)
    {
        var client = NewClient();
        // By default it offers only protocol version 1 and the client name "tests", which the echo
        // handler in RequestTests sends back.
        await client.ConnectAsync(new SessionHandshake(versions ?? new[] { 1 }, "tests", "1.0", token), Timeout());
        return client;
    }

    public async ValueTask DisposeAsync()
    {
        // Clients are disposed first, so their sessions end before the server shuts down.
        foreach (var c in _clients) await c.DisposeAsync();
        await Server.DisposeAsync();
    }
}
