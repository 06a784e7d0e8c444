/*
 * Connects to a named pipe, exchanges one handshake frame pair, then starts a background read
 * loop. The loop sends each response frame to the waiting caller by request id and each event
 * frame to a live subscription by subscription id. ConnectAsync must succeed before RequestAsync
 * or SubscribeAsync, since both need the pipe and frame stream. Each request registers its
 * completion entry under a fresh id before writing, so a reply that arrives at once is still
 * matched. A subscribe reply creates a ClientSubscription keyed by the subscriptionId it returns.
 * When the read loop ends, it fails or completes the pending requests, pending subscriptions and
 * subscriptions it finds, then clears all three tables.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Foundation.Shell.Contracts.V1.Wire;

namespace Foundation.Shell.Transport;

/// <summary>
/// Named-pipe client that frames wire-protocol messages, correlates responses with requests,
/// and exposes subscription streams for long-running operations.
/// </summary>
public sealed class NamedPipeClientTransport : IClientTransport
{
    /// <summary>
    /// Applies only when the caller's token cannot be canceled. ConnectAsync(int) then throws
    /// TimeoutException after 5 seconds, which is reported as connectTimeout.
    /// </summary>
    private const int DefaultConnectTimeoutMs = 5_000;

    private readonly string _server;
    private readonly string _pipeName;
    private NamedPipeClientStream? _pipe;
    private FrameStream? _stream;
    private SessionAccepted? _session;
    private CancellationTokenSource? _readLoopCts;
    private Task? _readLoop;

    private readonly ConcurrentDictionary<string, TaskCompletionSource<Response>> _pending = new();
    private readonly ConcurrentDictionary<string, IPendingSubscription> _pendingSubscriptions = new();
    private readonly ConcurrentDictionary<string, ClientSubscription> _subscriptions = new();

    public NamedPipeClientTransport(string pipeName) : this(".", pipeName) { }

    public NamedPipeClientTransport(string server, string pipeName)
    {
        // A null server becomes ".", the local machine for named pipes.
        _server = server ?? ".";
        _pipeName = pipeName ?? throw new ArgumentNullException(nameof(pipeName));
    }

    /// <summary>
    /// False before connecting and after a failed connect, because _pipe is null in both cases.
    /// </summary>
    public bool IsConnected => _pipe is { IsConnected: true };

    public async Task<SessionAccepted> ConnectAsync(
        SessionHandshake handshake,
        CancellationToken ct = default)
    {
        // _pipe is reset only on a failed connect, so a second call throws even if the earlier
        // pipe has since broken.
        if (_pipe is not null) throw new InvalidOperationException("Already connected.");

        _pipe = new NamedPipeClientStream(_server, _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);

        try
        {
            // A cancelable token replaces the default timeout: the connect waits until it succeeds
            // or the token fires.
            if (ct.CanBeCanceled)
            {
                await _pipe.ConnectAsync(ct).ConfigureAwait(false);
            }
            else
            {
                await _pipe.ConnectAsync(DefaultConnectTimeoutMs).ConfigureAwait(false);
            }
        }
        catch (TimeoutException ex)
        {
            // Every failure path disposes and nulls _pipe so that a later ConnectAsync can pass
            // the guard above.
            _pipe.Dispose();
            _pipe = null;
            throw new TransportException("connectTimeout", $"Timed out connecting to pipe '{_pipeName}'.", ex);
        }
        catch (OperationCanceledException)
        {
            _pipe.Dispose();
            _pipe = null;
            throw;
        }
        catch (Exception ex)
        {
            _pipe.Dispose();
            _pipe = null;
            throw new TransportException("connectFailed", $"Failed to connect to pipe '{_pipeName}': {ex.Message}", ex);
        }

        _stream = new FrameStream(_pipe, ownsStream: false);

        try
        {
            // The handshake runs before the read loop starts, so no other reader competes for the
            // reply frame.
            await _stream.WriteFrameAsync(handshake, ct).ConfigureAwait(false);

            var responseBytes = await _stream.ReadFrameAsync(ct).ConfigureAwait(false);
            using (var doc = JsonDocument.Parse(responseBytes))
            {
                // A reply counts as accepted only if it has a sessionId property. Anything else is
                // read as a rejection, with "internal" and "Session rejected." used when code or
                // message is missing.
                if (doc.RootElement.TryGetProperty("sessionId", out _))
                {
                    _session = JsonSerializer.Deserialize<SessionAccepted>(responseBytes, WireJson.Default);
                }
                else
                {
                    var rejected = JsonSerializer.Deserialize<SessionRejected>(responseBytes, WireJson.Default);
                    var code = rejected?.Code ?? "internal";
                    var msg = rejected?.Message ?? "Session rejected.";
                    // After this cleanup the throw reaches the catch below. Because the fields are
                    // already null, its null-conditional disposes do nothing.
                    _stream.Dispose();
                    _stream = null;
                    _pipe.Dispose();
                    _pipe = null;
                    throw new TransportException(code, msg);
                }
            }
        }
        catch
        {
            _stream?.Dispose();
            _stream = null;
            _pipe?.Dispose();
            _pipe = null;
            throw;
        }

        // The loop starts only after an accepted handshake. Its token source is the one that
        // DisposeAsync cancels.
        _readLoopCts = new CancellationTokenSource();
        _readLoop = Task.Run(() => ReadLoopAsync(_readLoopCts.Token));

        return _session!;
    }

    private async Task ReadLoopAsync(CancellationToken ct)
    {
        // Stays null if the loop leaves through its while condition rather than through a read
        // exception.
        Exception? failure = null;
        try
        {
            while (!ct.IsCancellationRequested)
            {
                byte[] frame;
                try
                {
                    // Any read exception, including cancellation, ends the loop and is recorded
                    // for the cleanup below.
                    frame = await _stream!.ReadFrameAsync(ct).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    failure = ex;
                    return;
                }

                string? type;
                try
                {
                    using var doc = JsonDocument.Parse(frame);
                    // Frames without a type, or that fail to parse, are skipped and the loop goes
                    // on.
                    if (!doc.RootElement.TryGetProperty("type", out var typeProp))
                        continue;

                    type = typeProp.GetString();
                }
                catch
                {
                    // malformed frame; ignore
                    continue;
                }

                // Frames with any other type value are ignored.
                if (type == "response") DispatchResponse(frame);
                else if (type == "event") DispatchEvent(frame);
            }
        }
        finally
        {
            // Only OperationCanceledException maps to null. A null failure, from leaving through
            // the while condition, is not one, so it also produces connectionLost.
            var failureAsTransport = failure is OperationCanceledException
                ? null
                : new TransportException("connectionLost", "Lost connection to engine.", failure);
            foreach (var kv in _pending)
            {
                // With no transport error, pending requests are canceled instead of faulted.
                if (failureAsTransport is not null) kv.Value.TrySetException(failureAsTransport);
                else kv.Value.TrySetCanceled();
            }
            _pending.Clear();

            // With no transport error, pending subscriptions still need an exception for Fail, so
            // they get a TaskCanceledException.
            var failureForSubs = failureAsTransport ?? (Exception)new TaskCanceledException();
            foreach (var kv in _pendingSubscriptions)
                kv.Value.Fail(failureForSubs);
            _pendingSubscriptions.Clear();

            foreach (var kv in _subscriptions)
                kv.Value.CompleteWith(failureAsTransport);
            _subscriptions.Clear();
        }
    }

    private void DispatchResponse(byte[] frame)
    {
        Response response;
        try
        {
            // A response that does not deserialize is dropped. Its caller stays waiting until its
            // token fires or the loop ends.
            response = JsonSerializer.Deserialize<Response>(frame, WireJson.Default)!;
        }
        catch
        {
            return;
        }

        // The subscription table is checked first. A response whose id is in neither table, for
        // example one already canceled, is discarded.
        if (_pendingSubscriptions.TryRemove(response.RequestId, out var pendingSub))
        {
            pendingSub.HandleResponse(response);
            return;
        }

        if (_pending.TryRemove(response.RequestId, out var tcs))
        {
            // The entry was removed atomically above, so the cancel callback cannot also complete
            // it. The caller's continuation runs asynchronously and does not block the read loop.
            tcs.TrySetResult(response);
        }
    }

    private void DispatchEvent(byte[] frame)
    {
        Event evt;
        try
        {
            evt = JsonSerializer.Deserialize<Event>(frame, WireJson.Default)!;
        }
        catch
        {
            return;
        }

        // Events for unknown ids are dropped, for example ones that arrive after a subscription
        // has detached.
        if (_subscriptions.TryGetValue(evt.SubscriptionId, out var sub))
        {
            sub.Push(new SubscriptionEvent(evt.EventType, evt.Payload));
        }
    }

    public async Task<TResponse> RequestAsync<TRequest, TResponse>(string op, TRequest payload, CancellationToken ct = default)
    {
        // Transport failures and cancellation throw from the send step. Server error payloads
        // throw from deserialization.
        var response = await SendAndAwaitResponseAsync(op, payload, ct).ConfigureAwait(false);
        return DeserializeResponseBody<TResponse>(response);
    }

    /// <summary>
    /// Lets the dispatcher and the read-loop cleanup handle pending subscriptions of any TResponse
    /// type.
    /// </summary>
    private interface IPendingSubscription
    {
        void HandleResponse(Response response);
        void Fail(Exception ex);
    }

    private sealed class PendingSubscription<TResponse> : IPendingSubscription
    {
        private readonly TaskCompletionSource<SubscribedResponse<TResponse>> _tcs;
        private readonly NamedPipeClientTransport _client;

        public PendingSubscription(
            TaskCompletionSource<SubscribedResponse<TResponse>> tcs,
            NamedPipeClientTransport client)
        {
            _tcs = tcs;
            _client = client;
        }

        public void HandleResponse(Response response)
        {
            try
            {
                // A server error fails the subscribe call with the server's code and message, and
                // no subscription is created.
                if (response.Error is not null)
                {
                    _tcs.TrySetException(new TransportException(response.Error.Code, response.Error.Message));
                    return;
                }

                var subId = ExtractSubscriptionId(response);
                if (string.IsNullOrEmpty(subId))
                {
                    _tcs.TrySetException(new TransportException("internal",
                        "Subscription op returned no subscriptionId in response."));
                    return;
                }

                // The callbacks let the subscription send wire.unsubscribe and remove itself from
                // this transport's table.
                var sub = new ClientSubscription(subId,
                    sendUnsubscribe: _client.SendUnsubscribeAsync,
                    detachFromTransport: id => _client._subscriptions.TryRemove(id, out _));
                // Registered before the result is deserialized and the caller is released, so
                // events in the frames that follow find it.
                _client._subscriptions[subId] = sub;

                TResponse deserialized;
                if (response.Result is null)
                {
                    deserialized = default!;
                }
                else
                {
                    try
                    {
                        deserialized = JsonSerializer.Deserialize<TResponse>(
                            response.Result.Value.GetRawText(), WireJson.Default)!;
                    }
                    catch (JsonException ex)
                    {
                        // Undoes the registration and ends the subscription without an error
                        // before failing the call.
                        _client._subscriptions.TryRemove(subId, out _);
                        sub.CompleteWith(null);
                        _tcs.TrySetException(new TransportException(
                            "invalidArgument",
                            $"Failed to deserialize response as {typeof(TResponse).Name}: {ex.Message}",
                            ex));
                        return;
                    }
                }

                var result = new SubscribedResponse<TResponse>
                {
                    Response = deserialized,
                    Subscription = sub,
                };
                _tcs.TrySetResult(result);
            }
            catch (Exception ex)
            {
                // Any other exception fails the subscribe call instead of escaping into the read
                // loop.
                _tcs.TrySetException(ex);
            }
        }

        public void Fail(Exception ex) => _tcs.TrySetException(ex);
    }

    private async Task<Response> SendAndAwaitResponseAsync<TRequest>(string op, TRequest payload, CancellationToken ct)
    {
        // Checked before anything is registered, so a disconnected transport leaves no pending
        // entry behind.
        if (_pipe is null || !_pipe.IsConnected) throw new TransportException("notConnected", "Transport is not connected.");

        // The "N" format gives 32 hex digits without hyphens.
        var requestId = Guid.NewGuid().ToString("N");
        var payloadJson = JsonSerializer.SerializeToElement(payload, WireJson.Default);
        var request = new Request("request", requestId, op, payloadJson);

        var tcs = new TaskCompletionSource<Response>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Registered before the write so that a reply arriving immediately is matched.
        _pending[requestId] = tcs;

        // Whichever of the cancel callback and the dispatcher removes the entry first is the only
        // one that completes it.
        var ctReg = ct.Register(() =>
        {
            if (_pending.TryRemove(requestId, out var removed))
                removed.TrySetCanceled(ct);
        });

        try
        {
            await _stream!.WriteFrameAsync(request, ct).ConfigureAwait(false);
        }
        catch
        {
            // If the write fails, the entry and the cancel registration are dropped before
            // rethrowing.
            _pending.TryRemove(requestId, out _);
            ctReg.Dispose();
            throw;
        }

        Response response;
        try
        {
            // Completes from the dispatcher, from cancellation, or from the read-loop cleanup.
            response = await tcs.Task.ConfigureAwait(false);
        }
        finally
        {
            ctReg.Dispose();
        }

        return response;
    }

    private static T DeserializeResponseBody<T>(Response response)
    {
        // An error takes precedence over a result. A null result returns default(T), and a JSON
        // failure is wrapped as invalidArgument.
        if (response.Error is not null)
            throw new TransportException(response.Error.Code, response.Error.Message);

        if (response.Result is null)
            return default!;

        try
        {
            // The result element is written to raw text and then deserialized into T.
            return JsonSerializer.Deserialize<T>(response.Result.Value.GetRawText(), WireJson.Default)!;
        }
        catch (JsonException ex)
        {
            throw new TransportException("invalidArgument",
                $"Failed to deserialize response as {typeof(T).Name}: {ex.Message}", ex);
        }
    }

    /// <summary>
    /// Follows the same register-then-write sequence as SendAndAwaitResponseAsync, but uses the
    /// subscription table.
    /// </summary>
    public async Task<SubscribedResponse<TResponse>> SubscribeAsync<TRequest, TResponse>(
        string op, TRequest payload, CancellationToken ct = default)
    {
        if (_pipe is null || !_pipe.IsConnected)
            throw new TransportException("notConnected", "Transport is not connected.");

        var requestId = Guid.NewGuid().ToString("N");
        var payloadJson = JsonSerializer.SerializeToElement(payload, WireJson.Default);
        var request = new Request("request", requestId, op, payloadJson);

        var tcs = new TaskCompletionSource<SubscribedResponse<TResponse>>(TaskCreationOptions.RunContinuationsAsynchronously);
        var pending = new PendingSubscription<TResponse>(tcs, this);
        _pendingSubscriptions[requestId] = pending;

        var ctReg = ct.Register(() =>
        {
            // Cancels only while the request is still pending. After the reply is handled, the
            // entry is already gone.
            if (_pendingSubscriptions.TryRemove(requestId, out _))
                tcs.TrySetCanceled(ct);
        });

        try
        {
            await _stream!.WriteFrameAsync(request, ct).ConfigureAwait(false);
        }
        catch
        {
            _pendingSubscriptions.TryRemove(requestId, out _);
            ctReg.Dispose();
            throw;
        }

        try
        {
            return await tcs.Task.ConfigureAwait(false);
        }
        finally
        {
            ctReg.Dispose();
        }
    }

    /// <summary>
    /// Returns null if the result is missing, is not an object, or lacks the property. For example,
    /// {"subscriptionId":"abc"} gives "abc".
    /// </summary>
    private static string? ExtractSubscriptionId(Response response)
    {
        if (response.Result is null) return null;
        var r = response.Result.Value;
        if (r.ValueKind != JsonValueKind.Object) return null;
        if (!r.TryGetProperty("subscriptionId", out var v)) return null;
        return v.GetString();
    }

    /// <summary>
    /// Any failure, including server errors, is swallowed, so unsubscribing never throws to the
    /// subscription.
    /// </summary>
    private async Task SendUnsubscribeAsync(string subscriptionId, CancellationToken ct)
    {
        try
        {
            await RequestAsync<UnsubscribeRequest, UnsubscribeResponse>(
                "wire.unsubscribe",
                new UnsubscribeRequest(subscriptionId),
                ct).ConfigureAwait(false);
        }
        catch
        {
            // best-effort
        }
    }

    /// <summary>
    /// The token is canceled first and the stream and pipe closed to unblock the read. The loop is
    /// then awaited so its cleanup has run before the token source is disposed.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        try { _readLoopCts?.Cancel(); } catch { }
        try { _stream?.Dispose(); } catch { }
        try { if (_pipe is not null) await _pipe.DisposeAsync().ConfigureAwait(false); } catch { }
        try { if (_readLoop is not null) await _readLoop.ConfigureAwait(false); } catch { }
        _readLoopCts?.Dispose();
    }
}
