using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Wire;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Foundation.Shell.Transport;

/// <summary>
/// <see cref="IServerTransport"/> implementation backed by named pipes. One
/// pipe instance is provisioned per accepted connection on the configured pipe name. Each
/// pipe hosts a dedicated session that reads request frames, dispatches to the registered
/// handlers, and writes response frames back to the client.
///
/// Concurrency: <see cref="StartAsync"/> spawns a single background accept loop. Each
/// session is processed on its own task; multiple sessions can be in flight simultaneously
/// up to <see cref="MaxConcurrentSessions"/>.
/// </summary>
public sealed class NamedPipeServerTransport : IServerTransport, IAsyncDisposable
{
    /// <summary>
    /// Passed as maxNumberOfServerInstances for every pipe instance, so at most this many instances
    /// of the pipe name can exist at once. When the limit is reached, creating another instance
    /// throws, and the accept loop backs off and retries.
    /// </summary>
    private const int MaxConcurrentSessions = 16;

    /// <summary>
    /// The only protocol version the server speaks. A handshake is accepted only when the client's
    /// SupportedProtocolVersions array contains it; for example, a client offering [2, 3] is
    /// rejected with incompatibleApi.
    /// </summary>
    private const int ServerProtocolVersion = 1;

    private readonly string _pipeName;
    private readonly AuthValidator _authValidator;
    private readonly string _engineVersion;
    private readonly ILogger _log;

    /// <summary>
    /// Request and subscription handlers share one op namespace, because EnsureOpAvailable checks
    /// both dictionaries, so an op name sits in at most one of them. Ordinal comparison makes "Foo"
    /// and "foo" distinct ops.
    /// </summary>
    private readonly Dictionary<string, RequestHandler> _requestHandlers = new(StringComparer.Ordinal);
    private readonly Dictionary<string, SubscriptionHandler> _subscriptionHandlers = new(StringComparer.Ordinal);

    /// <summary>
    /// Created by StartAsync and linked to the caller's token. Its token drives the accept loop and
    /// every session, and StopAsync treats a null value as "never started".
    /// </summary>
    private CancellationTokenSource? _stopCts;
    /// <summary>
    /// Awaited by StopAsync before it snapshots the session tasks.
    /// </summary>
    private Task? _acceptLoop;
    /// <summary>
    /// Set once by StartAsync and never reset, so a transport starts only once and handlers can
    /// only be registered before that. After start the handler dictionaries are only read by
    /// dispatch tasks.
    /// </summary>
    private bool _started;

    /// <summary>Session tasks currently in flight.</summary>
    private readonly ConcurrentDictionary<Task, byte> _sessionTasks = new();

    public NamedPipeServerTransport(
        string pipeName,
        AuthValidator authValidator,
        string engineVersion,
        ILogger<NamedPipeServerTransport>? logger = null)
    {
        _pipeName = pipeName ?? throw new ArgumentNullException(nameof(pipeName));
        _authValidator = authValidator ?? throw new ArgumentNullException(nameof(authValidator));
        // A null engine version is not an error; it falls back to "0.0.0", which is the value
        // reported to clients in SessionAccepted.
        _engineVersion = engineVersion ?? "0.0.0";
        _log = logger ?? NullLogger<NamedPipeServerTransport>.Instance;
    }

    /// <inheritdoc />
    public void RegisterRequestHandler(string op, RequestHandler handler)
    {
        // Checks run in this order: started state, op name, handler, then duplicate or reserved
        // op. Nothing is stored unless all of them pass.
        EnsureNotStarted();
        ValidateOpName(op);
        if (handler is null) throw new ArgumentNullException(nameof(handler));
        EnsureOpAvailable(op);
        _requestHandlers[op] = handler;
    }

    /// <inheritdoc />
    public void RegisterSubscriptionHandler(string op, SubscriptionHandler handler)
    {
        EnsureNotStarted();
        ValidateOpName(op);
        if (handler is null) throw new ArgumentNullException(nameof(handler));
        EnsureOpAvailable(op);
        _subscriptionHandlers[op] = handler;
    }

    private void EnsureNotStarted()
    {
        if (_started)
        {
            throw new InvalidOperationException("Cannot register handlers after StartAsync.");
        }
    }

    private static void ValidateOpName(string op)
    {
        if (string.IsNullOrEmpty(op))
        {
            throw new ArgumentException("Op name required.", nameof(op));
        }
    }

    /// <summary>
    /// An op already present in either dictionary throws. Registering "x" as a request handler and
    /// then as a subscription handler therefore fails too.
    /// </summary>
    private void EnsureOpAvailable(string op)
    {
        if (_requestHandlers.ContainsKey(op) || _subscriptionHandlers.ContainsKey(op))
        {
            throw new InvalidOperationException($"Handler already registered for op '{op}'.");
        }

        // The transport reserves this op; servers must not override it. (wire.unsubscribe
        // is intercepted at the transport before the handler dictionaries.)
        if (op == "wire.unsubscribe")
        {
            // DispatchAsync routes this op to HandleUnsubscribeAsync before looking in either
            // dictionary, so a handler registered for it could never run.
            throw new InvalidOperationException($"Op '{op}' is reserved for transport-internal handling.");
        }
    }

    /// <inheritdoc />
    public Task StartAsync(CancellationToken ct = default)
    {
        if (_started)
        {
            throw new InvalidOperationException("Already started.");
        }

        // StartAsync returns a completed task as soon as the loop is queued on the thread pool. A
        // successful return does not mean that a pipe instance exists yet.
        _started = true;
        _stopCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        _acceptLoop = Task.Run(() => AcceptLoopAsync(_stopCts.Token));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Creates one pipe server instance at a time, waits for a client, and hands the connected pipe
    /// to its own session task. It then loops to create the next instance. It exits when the token
    /// is cancelled, either between iterations or while waiting for a connection.
    /// </summary>
    private async Task AcceptLoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            NamedPipeServerStream pipe;
            try
            {
                // Byte mode with asynchronous I/O. Frame boundaries come from FrameStream on top
                // of the raw byte stream, not from pipe messages.
                pipe = new NamedPipeServerStream(
                    pipeName: _pipeName,
                    direction: PipeDirection.InOut,
                    maxNumberOfServerInstances: MaxConcurrentSessions,
                    transmissionMode: PipeTransmissionMode.Byte,
                    options: PipeOptions.Asynchronous);
            }
            catch
            {
                // Out of pipe instances; back off briefly and retry.
                try { await Task.Delay(100, ct).ConfigureAwait(false); } catch { continue; }
                // Reached after the 100 ms delay. If the delay itself is cancelled, the inner
                // catch also continues, and the while condition then ends the loop.
                continue;
            }

            try
            {
                // Cancellation here is the normal shutdown path: the unconnected instance is
                // disposed and the loop ends. Any other failure discards only this instance, and
                // the loop creates a fresh one.
                await pipe.WaitForConnectionAsync(ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                pipe.Dispose();
                break;
            }
            catch
            {
                pipe.Dispose();
                continue;
            }

            // The session gets the stop token directly, so StopAsync's cancel reaches it.
            // HandleSessionAsync now owns the pipe and disposes it in its finally block.
            var sessionTask = Task.Run(() => HandleSessionAsync(pipe, ct));
            // Tracked so StopAsync can await in-flight sessions. The continuation is attached
            // after the add, so even a session that already finished is removed. Removal happens
            // whether the task completed, faulted or was cancelled.
            _sessionTasks.TryAdd(sessionTask, 0);
            _ = sessionTask.ContinueWith(
                static (t, state) => { ((ConcurrentDictionary<Task, byte>)state!).TryRemove(t, out _); },
                _sessionTasks,
                TaskScheduler.Default);
        }
    }

    /// <summary>
    /// Runs one connection end to end. It reads the handshake frame and checks its shape, auth
    /// token and protocol version, answering with SessionRejected or SessionAccepted. It then runs
    /// the request loop until the pipe closes or the token is cancelled. The finally block disposes
    /// session, frame stream and pipe on every path.
    /// </summary>
    private async Task HandleSessionAsync(NamedPipeServerStream pipe, CancellationToken ct)
    {
        var stream = new FrameStream(pipe, false);
        ServerSession? session = null;
        try
        {
            // 1. Handshake.
            byte[] handshakeBytes;
            try
            {
                // Any read failure here, including cancellation, ends the session without a
                // rejection frame; the finally block still disposes the pipe.
                handshakeBytes = await stream.ReadFrameAsync(ct).ConfigureAwait(false);
            }
            catch
            {
                // Client went away before completing the handshake.
                return;
            }

            SessionHandshake? handshake;
            try
            {
                // Both a deserialization error and a literal JSON null end up as a null handshake,
                // which is answered with invalidArgument.
                handshake = JsonSerializer.Deserialize<SessionHandshake>(handshakeBytes, WireJson.Default);
            }
            catch (Exception)
            {
                handshake = null;
            }

            if (handshake is null)
            {
                await TryWriteRejectedAsync(stream, "invalidArgument", "Malformed handshake.", ct).ConfigureAwait(false);
                return;
            }

            // The validator is not called for a null or empty token. Either case, or a false
            // result from the validator, gets unauthorized. This check comes before the version
            // check, so a client with a bad token is rejected as unauthorized even if its versions
            // also mismatch.
            if (string.IsNullOrEmpty(handshake.AuthToken) || !_authValidator(handshake.AuthToken))
            {
                await TryWriteRejectedAsync(stream, "unauthorized", "Invalid auth token.", ct).ConfigureAwait(false);
                return;
            }

            if (handshake.SupportedProtocolVersions is null ||
                Array.IndexOf(handshake.SupportedProtocolVersions, ServerProtocolVersion) < 0)
            {
                await TryWriteRejectedAsync(
                    stream,
                    "incompatibleApi",
                    $"Server requires protocol version {ServerProtocolVersion}.",
                    ct).ConfigureAwait(false);
                return;
            }

            // Format "N" gives 32 hex digits with no hyphens. The id is also used in the warning
            // logged if the session fails.
            var sessionId = Guid.NewGuid().ToString("N");
            var accepted = new SessionAccepted(
                SessionId: sessionId,
                ProtocolVersion: ServerProtocolVersion,
                EngineVersion: _engineVersion,
                // Advertised to the client; the transport itself enforces none of them.
                Limits: new SessionLimits(
                    MaxConcurrentOperations: 32,
                    MaxSubscriptions: 64,
                    MaxFileHandleCount: 256,
                    DefaultRequestTimeoutSeconds: 30));

            // The accepted frame is written before the ServerSession exists. A write failure here
            // reaches the outer catch and is logged with "(handshake-incomplete)".
            await stream.WriteFrameAsync(accepted, ct).ConfigureAwait(false);
            // The session links its own token source to the stop token. From here on, disposing
            // the session in finally cancels every dispatch and subscription using its token.
            session = new ServerSession(sessionId, handshake.ClientName, stream, pipe, ct);

            await RequestLoopAsync(session).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // Shutdown.
        }
        catch (Exception ex)
        {
            // Cancellation is treated as shutdown and not logged. Other failures are logged once,
            // with a placeholder id if they happened before the session was created.
            _log.LogWarning(ex, "Session terminated by unhandled exception (sessionId={SessionId})", session?.SessionId ?? "(handshake-incomplete)");
        }
        finally
        {
            // Each dispose is wrapped separately so one failure does not skip the others. The
            // session goes first, which cancels its token and disposes its subscriptions before
            // the streams close.
            try { session?.Dispose(); } catch { /* best-effort */ }
            try { stream.Dispose(); } catch { /* best-effort */ }
            try { pipe.Dispose(); } catch { /* best-effort */ }
        }
    }

    /// <summary>
    /// Reads frames one after another and hands each request to a background dispatch task, so
    /// responses can be written in a different order than the requests arrived. A read failure of
    /// any kind ends the loop and with it the session.
    /// </summary>
    private async Task RequestLoopAsync(ServerSession session)
    {
        // Uses the session's token rather than the stop token, so disposing the session also stops
        // this loop.
        var ct = session.SessionToken;
        while (!ct.IsCancellationRequested)
        {
            byte[] reqBytes;
            try
            {
                reqBytes = await session.Stream.ReadFrameAsync(ct).ConfigureAwait(false);
            }
            catch
            {
                // Pipe closed / shutdown.
                break;
            }

            Request req;
            try
            {
                // Peek 'type' to differentiate request vs event-subscriber vs other; we
                // require the C# Request shape because this pipe is server-owned.
                using var doc = JsonDocument.Parse(reqBytes);
                // A frame whose root has no "type", or whose type is not "request", is skipped
                // with no reply. A root that is not an object, or a non-string type, makes these
                // calls throw and lands in the malformed-frame catch.
                if (!doc.RootElement.TryGetProperty("type", out var typeProp) || typeProp.GetString() != "request")
                {
                    continue;
                }

                req = JsonSerializer.Deserialize<Request>(reqBytes, WireJson.Default)!;
            }
            catch (Exception)
            {
                // Malformed frame. We cannot respond because we don't have a RequestId.
                continue;
            }

            // Dispatch asynchronously; do not block reading the next frame on a slow handler.
            _ = Task.Run(() => DispatchAsync(session, req));
        }
    }

    /// <summary>
    /// Routing order is: the reserved wire.unsubscribe first, then subscription handlers, then
    /// request handlers, and finally a notImplemented response. Every branch writes exactly one
    /// response frame, and write failures are swallowed.
    /// </summary>
    private async Task DispatchAsync(ServerSession session, Request request)
    {
        var ct = session.SessionToken;

        // Reserved op: wire.unsubscribe.
        if (request.Op == "wire.unsubscribe")
        {
            await HandleUnsubscribeAsync(session, request).ConfigureAwait(false);
            return;
        }

        if (_subscriptionHandlers.TryGetValue(request.Op, out var subHandler))
        {
            await DispatchSubscriptionAsync(session, request, subHandler).ConfigureAwait(false);
            return;
        }

        if (_requestHandlers.TryGetValue(request.Op, out var reqHandler))
        {
            await DispatchRequestAsync(session, request, reqHandler).ConfigureAwait(false);
            return;
        }

        // No handler — NotImplemented.
        var resp = new Response(
            Type: "response",
            RequestId: request.RequestId,
            Result: null,
            Error: new Error("notImplemented", $"Unknown op: {request.Op}", null));

        // The client matches this notImplemented error by RequestId. Write errors are ignored
        // because the client may already be gone.
        try
        {
            await session.Stream.WriteFrameAsync(resp, ct).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // best-effort
        }
    }

    /// <summary>
    /// Answers with an empty UnsubscribeResponse unless the payload fails to deserialize. A
    /// missing, empty or unknown subscription id is not an error, so repeating an unsubscribe for
    /// the same id also succeeds.
    /// </summary>
    private async Task HandleUnsubscribeAsync(ServerSession session, Request request)
    {
        var ct = session.SessionToken;
        string? subId = null;
        try
        {
            // Any exception while reading the payload as UnsubscribeRequest produces an
            // invalidArgument reply instead of the success result.
            var payload = JsonSerializer.Deserialize<UnsubscribeRequest>(request.Payload.GetRawText(), WireJson.Default);
            subId = payload?.SubscriptionId;
        }
        catch (Exception)
        {
            var err = new Response(
                Type: "response",
                RequestId: request.RequestId,
                Result: null,
                Error: new Error("invalidArgument", "Malformed unsubscribe payload.", null));
            try { await session.Stream.WriteFrameAsync(err, ct).ConfigureAwait(false); }
            catch (Exception) { /* best-effort */ }
            return;
        }

        if (!string.IsNullOrEmpty(subId))
        {
            // Removing the subscription from the session first makes PushEventAsync drop further
            // events for this id before the subscription is disposed.
            if (session.TryRemoveSubscription(subId, out var removed))
            {
                removed.Dispose();
            }
        }

        var resp = new Response(
            Type: "response",
            RequestId: request.RequestId,
            Result: JsonSerializer.SerializeToElement(new UnsubscribeResponse(), WireJson.Default),
            Error: null);
        try
        {
            await session.Stream.WriteFrameAsync(resp, ct).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // best-effort
        }
    }

    /// <summary>
    /// Steps run in this order: register, run the handler, unwind on error, write the terminal
    /// response, signal readiness. When the handler succeeds, the subscription outlives this method
    /// and ends later through wire.unsubscribe or session disposal.
    /// </summary>
    private async Task DispatchSubscriptionAsync(ServerSession session, Request request, SubscriptionHandler handler)
    {
        var ct = session.SessionToken;

        // Register the subscription BEFORE running the handler so the handler is
        // guaranteed to see a live sub.ClosedToken AND so external events emitted via
        // ctx.SendEventAsync during the handler can reach the client.
        ServerSubscription sub;
        try
        {
            // RegisterSubscription throws only on an id collision. That case is reported as
            // internal, using the exception message.
            sub = session.RegisterSubscription(request.Op);
        }
        catch (Exception ex)
        {
            var errResponse = new Response(
                Type: "response",
                RequestId: request.RequestId,
                Result: null,
                Error: new Error("internal", ex.Message, null));
            try { await session.Stream.WriteFrameAsync(errResponse, ct).ConfigureAwait(false); }
            catch (Exception) { }
            return;
        }

        // The context exposes the already-registered token so the handler can observe
        // shutdown and external events have somewhere to land.
        var context = new SubscriptionContext(
            sessionId: session.SessionId,
            clientName: session.ClientName,
            subscriptionId: sub.Id,
            op: request.Op,
            payload: request.Payload,
            closedToken: sub.ClosedToken,
            push: (eventType, payload, eventCt) => session.PushEventAsync(sub.Id, eventType, payload, eventCt));

        // Handler exceptions become failed results. TransportException keeps its own code and
        // message, cancellation maps to cancelled, and anything else maps to internal with the
        // exception message. A response is written in every case.
        SubscriptionResult result;
        try
        {
            result = await handler(context, ct).ConfigureAwait(false);
        }
        catch (TransportException tex)
        {
            result = SubscriptionResult.Fail(tex.Code, tex.Message);
        }
        catch (OperationCanceledException)
        {
            result = SubscriptionResult.Fail("cancelled", "Operation cancelled.");
        }
        catch (Exception ex)
        {
            result = SubscriptionResult.Fail("internal", ex.Message);
        }

        // If the handler returned an error, unwind the just-registered subscription — the
        // client has no id it can use to call wire.unsubscribe.
        if (result.Error is not null && session.TryRemoveSubscription(sub.Id, out var orphan))
        {
            orphan.Dispose();
        }

        var response = new Response(
            Type: "response",
            RequestId: request.RequestId,
            Result: result.Result,
            Error: result.Error);

        try
        {
            await session.Stream.WriteFrameAsync(response, ct).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // best-effort
        }

        // Signal readiness once the terminal response has been written.
        if (result.Error is null)
        {
            // Runs even if writing the response failed, since that failure is swallowed above. It
            // is skipped for a failed subscription, whose registration was already unwound.
            context.SignalReady();
        }
    }

    /// <summary>
    /// Uses the same exception-to-error mapping as subscriptions but keeps no per-request state.
    /// The context carries session identity, op and payload. The handler gets the session token, so
    /// it is cancelled when the session ends or the transport stops.
    /// </summary>
    private async Task DispatchRequestAsync(ServerSession session, Request request, RequestHandler handler)
    {
        var ct = session.SessionToken;
        var context = new RequestContext
        {
            SessionId = session.SessionId,
            ClientName = session.ClientName,
            Op = request.Op,
            Payload = request.Payload,
        };

        RequestResult result;
        try
        {
            result = await handler(context, ct).ConfigureAwait(false);
        }
        catch (TransportException tex)
        {
            result = RequestResult.Fail(tex.Code, tex.Message);
        }
        catch (OperationCanceledException)
        {
            result = RequestResult.Fail("cancelled", "Operation cancelled.");
        }
        catch (Exception ex)
        {
            result = RequestResult.Fail("internal", ex.Message);
        }

        var response = new Response(
            Type: "response",
            RequestId: request.RequestId,
            Result: result.Result,
            Error: result.Error);

        try
        {
            await session.Stream.WriteFrameAsync(response, ct).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // best-effort
        }
    }

    /// <summary>
    /// Sends a SessionRejected frame with the given code and message. HandleSessionAsync returns
    /// right after each call, so its finally block closes the connection whether or not this write
    /// succeeded.
    /// </summary>
    private async Task TryWriteRejectedAsync(FrameStream stream, string code, string message, CancellationToken ct)
    {
        try
        {
            var rej = new SessionRejected(code, message);
            await stream.WriteFrameAsync(rej, ct).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // Pipe potentially already closed; best-effort.
        }
    }

    /// <inheritdoc />
    public async Task StopAsync(CancellationToken ct = default)
    {
        // Returns at once if StartAsync was never called. A repeated call cancels again and waits
        // again, with errors from both steps swallowed.
        if (_stopCts is null) return;

        // Signal cancellation of all session tasks.
        try { _stopCts.Cancel(); } catch { }

        if (_acceptLoop is not null)
        {
            // Waiting for the accept loop first means no new session task can be added after the
            // snapshot below is taken.
            try { await _acceptLoop.ConfigureAwait(false); } catch { /* ignore */ }
        }

        // Best-effort wait for sessions to drain. Cooperative cancellation already signaled.
        var snapshot = new List<Task>(_sessionTasks.Keys);
        try
        {
            // HandleSessionAsync catches its own exceptions, so this mostly waits for each
            // snapshotted session's reads, writes and disposal to unwind after cancellation.
            await Task.WhenAll(snapshot).ConfigureAwait(false);
        }
        catch
        {
            // Ignore session failures during shutdown.
        }
    }

    /// <inheritdoc />
    public async ValueTask DisposeAsync()
    {
        // Stops and waits first, then disposes the token source that StartAsync created.
        await StopAsync().ConfigureAwait(false);
        _stopCts?.Dispose();
    }
}

/// <summary>
/// Internal per-connection session. Owns the pipe stream and tracks active subscriptions.
/// Disposing the session cancels its session token and disposes its subscriptions.
/// </summary>
internal sealed class ServerSession
{
    /// <summary>
    /// Linked to the transport's stop token. Either stopping the transport or disposing this
    /// session cancels SessionToken and every subscription source created from it.
    /// </summary>
    private readonly CancellationTokenSource _sessionCts;
    /// <summary>
    /// Live subscriptions keyed by id. Whether an id is present here is what PushEventAsync checks
    /// before forwarding an event.
    /// </summary>
    private readonly ConcurrentDictionary<string, ServerSubscription> _subs = new();

    public ServerSession(
        string sessionId,
        string clientName,
        FrameStream stream,
        NamedPipeServerStream pipe,
        CancellationToken parentToken)
    {
        SessionId = sessionId;
        ClientName = clientName;
        Stream = stream;
        Pipe = pipe;
        _sessionCts = CancellationTokenSource.CreateLinkedTokenSource(parentToken);
    }

    public string SessionId { get; }
    public string ClientName { get; }
    public FrameStream Stream { get; }
    public NamedPipeServerStream Pipe { get; }
    public CancellationToken SessionToken => _sessionCts.Token;

    /// <summary>
    /// Gives each subscription its own token source linked to the session token. Closing one
    /// subscription leaves the others untouched, while cancelling the session closes all of them.
    /// Ids use the same 32-hex-digit format as session ids.
    /// </summary>
    public ServerSubscription RegisterSubscription(string op)
    {
        var id = Guid.NewGuid().ToString("N");
        var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_sessionCts.Token);
        var sub = new ServerSubscription(id, op, linkedCts);
        // On failure the linked source is disposed here, because no subscription was stored that
        // could own it.
        if (!_subs.TryAdd(id, sub))
        {
            // Could not add — dispose and fail.
            linkedCts.Dispose();
            throw new InvalidOperationException("SubscriptionId collision (vanishingly improbable).");
        }
        return sub;
    }

    public bool TryRemoveSubscription(string id, [MaybeNullWhen(false)] out ServerSubscription sub)
    {
        return _subs.TryRemove(id, out sub);
    }

    /// <summary>
    /// ConcurrentDictionary.Values returns a point-in-time copy, so later registrations or removals
    /// do not change a collection already handed out.
    /// </summary>
    public IReadOnlyCollection<ServerSubscription> AllSubscriptions => (IReadOnlyCollection<ServerSubscription>)_subs.Values;

    /// <summary>
    /// An unknown or removed id, or a cancelled session, returns a completed task and sends
    /// nothing. Otherwise the Event frame is written with the caller's token, not the session
    /// token.
    /// </summary>
    public Task PushEventAsync(string subscriptionId, string eventType, System.Text.Json.JsonElement payload, CancellationToken ct)
    {
        // Drop emits for unknown/closed subscriptions.
        if (!_subs.ContainsKey(subscriptionId)) return Task.CompletedTask;
        if (_sessionCts.IsCancellationRequested) return Task.CompletedTask;

        var ev = new Event("event", subscriptionId, eventType, payload);
        return Stream.WriteFrameAsync(ev, ct);
    }

    public void Dispose()
    {
        // Cancels first so handlers watching SessionToken or subscription tokens see cancellation
        // before their subscriptions are disposed. The source itself is disposed last.
        try { _sessionCts.Cancel(); } catch { }
        foreach (var sub in _subs.Values)
        {
            // Each subscription is disposed in its own try, so one failing dispose does not stop
            // the rest.
            try { sub.Dispose(); } catch { }
        }
        // Cleared so later TryRemoveSubscription and PushEventAsync calls find no subscriptions.
        _subs.Clear();
        try { _sessionCts.Dispose(); } catch { }
    }
}
