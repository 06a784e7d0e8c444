/*
 * Tracks one subscription's id and operation, exposing its cancellation source's token as the
 * closed signal; Close cancels it and Dispose also disposes it, ignoring any exception.
 */
namespace Foundation.Shell.Transport;

/// <summary>Server-side bookkeeping for an open subscription.</summary>
internal sealed class ServerSubscription : IDisposable
{
    private readonly CancellationTokenSource _cts;

    public ServerSubscription(string id, string op, CancellationTokenSource cts)
    {
        Id = id;
        Op = op;
        _cts = cts;
    }

    public string Id { get; }
    public string Op { get; }
    /// <summary>
    /// Reading this after Dispose throws, since the source is then disposed.
    /// </summary>
    public CancellationToken ClosedToken => _cts.Token;

    public void Close()
    {
        try { _cts.Cancel(); } catch { /* already disposed */ }
    }

    public void Dispose()
    {
        try { _cts.Cancel(); } catch { /* already disposed */ }
        try { _cts.Dispose(); } catch { /* already disposed */ }
    }
}
