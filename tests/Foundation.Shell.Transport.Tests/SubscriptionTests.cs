/*
 * Tests the subscription path. A handler answers the subscribe request with a response and a
 * subscription id, then pushes events tied to that subscription until it closes. The Ticker helper
 * starts a background push loop for each subscription and uses ServerSawClose to record whether
 * the loop ended because ClosedToken was cancelled. The tests check event order and payloads,
 * isolation between two subscriptions, refusal codes, and that both a client close and a server
 * stop end the server loop and the client's event stream.
 */
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Transport;
using Xunit;

namespace Foundation.Shell.Transport.Tests;

public record TickSubscribeRequest(string Name);
public record TickSubscribeResponse(string SubscriptionId, string Name);
public record TickEvent(int N);

public class SubscriptionTests
{
    /// <summary>
    /// A ticking subscription: its handler answers with the subscription id, then pushes
    /// "test.tick" events until the subscription closes, and reports that close.
    /// </summary>
    private sealed class Ticker
    {
        /// <summary>
        /// RunContinuationsAsynchronously keeps the waiting test's continuation off the push-loop
        /// thread that completes it. It is shared by every loop this Ticker starts: the first loop
        /// to end sets it, and later TrySet calls have no effect.
        /// </summary>
        public readonly TaskCompletionSource<string> ServerSawClose = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public void Register(NamedPipeServerTransport server)
        {
            server.RegisterSubscriptionHandler("test.ticks", (ctx, ct) =>
            {
                var req = ctx.DeserializePayload<TickSubscribeRequest>()!;
                // The push loop is not awaited, so the handler can return the subscribe response
                // at once; events start at n = 1 and go out every 10 ms.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        for (var n = 1; !ctx.ClosedToken.IsCancellationRequested; n++)
                        {
                            await ctx.PushEventAsync("test.tick", new TickEvent(n), ctx.ClosedToken);
                            await Task.Delay(10, ctx.ClosedToken);
                        }
                    }
                    catch (OperationCanceledException) { }
                    catch (ObjectDisposedException) { /* the session's stream went away under a push */ }
                    finally
                    {
                        // Completing with the id only when ClosedToken is cancelled separates a
                        // real close from the loop ending any other way, which makes awaiting
                        // ServerSawClose throw.
                        if (ctx.ClosedToken.IsCancellationRequested) ServerSawClose.TrySetResult(ctx.SubscriptionId);
                        else ServerSawClose.TrySetException(new InvalidOperationException("push loop ended while the subscription was open"));
                    }
                });
                return Task.FromResult(SubscriptionResult.Ok(new TickSubscribeResponse(ctx.SubscriptionId, req.Name)));
            });
            server.RegisterSubscriptionHandler("test.refused", (ctx, ct) =>
                Task.FromResult(SubscriptionResult.Fail(ErrorCodes.Forbidden, "no ticks for you")));
        }
    }

    [Fact]
    public async Task Subscription_receives_pushed_events_and_ends_when_the_client_unsubscribes()
    {
        var ticker = new Ticker();
        await using var pipe = await new PipeServer(ticker.Register).StartAsync();
        var client = await pipe.ConnectAsync();

        var subscribed = await client.SubscribeAsync<TickSubscribeRequest, TickSubscribeResponse>(
            "test.ticks", new TickSubscribeRequest("clock"), PipeServer.Timeout());
        Assert.Equal("clock", subscribed.Response.Name);
        Assert.Equal(subscribed.Response.SubscriptionId, subscribed.Subscription.SubscriptionId);

        // The enumerator carries a 15-second token, so a missing event fails the test instead of
        // hanging it.
        var events = subscribed.Subscription.Events.GetAsyncEnumerator(PipeServer.Timeout());
        for (var expected = 1; expected <= 5; expected++)
        {
            Assert.True(await events.MoveNextAsync());
            Assert.Equal("test.tick", events.Current.EventType);
            Assert.Equal(expected, events.Current.DeserializePayload<TickEvent>()!.N);
        }

        // Disposing the client-side subscription has to cancel the server's ClosedToken, and
        // ServerSawClose must report that within 10 seconds.
        await subscribed.Subscription.DisposeAsync();

        // The server side sees the subscription closed...
        var closedId = await ticker.ServerSawClose.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(subscribed.Subscription.SubscriptionId, closedId);
        // ...and the client's event stream ends after whatever was already delivered.
        while (await events.MoveNextAsync())
            Assert.Equal("test.tick", events.Current.EventType);
        await events.DisposeAsync();

        // The session goes on after the unsubscribe.
        var again = await client.SubscribeAsync<TickSubscribeRequest, TickSubscribeResponse>(
            "test.ticks", new TickSubscribeRequest("again"), PipeServer.Timeout());
        // A new subscription on the same session gets a fresh id and its own loop, which starts
        // again at 1.
        Assert.NotEqual(closedId, again.Subscription.SubscriptionId);
        await using var more = again.Subscription.Events.GetAsyncEnumerator(PipeServer.Timeout());
        Assert.True(await more.MoveNextAsync());
        Assert.Equal(1, more.Current.DeserializePayload<TickEvent>()!.N);
        await again.Subscription.CloseAsync();
    }

    [Fact]
    public async Task Two_subscriptions_get_only_their_own_events()
    {
        var ticker = new Ticker();
        await using var pipe = await new PipeServer(ticker.Register).StartAsync();
        var client = await pipe.ConnectAsync();

        var a = await client.SubscribeAsync<TickSubscribeRequest, TickSubscribeResponse>("test.ticks", new TickSubscribeRequest("a"), PipeServer.Timeout());
        var b = await client.SubscribeAsync<TickSubscribeRequest, TickSubscribeResponse>("test.ticks", new TickSubscribeRequest("b"), PipeServer.Timeout());

        // Each subscription is read in turn and must yield 1, 2, 3 from its own loop, so a tick
        // from the other one would break the count.
        foreach (var sub in new[] { a, b })
        {
            var n = 0;
            await foreach (var ev in sub.Subscription.Events.WithCancellation(PipeServer.Timeout()))
            {
                Assert.Equal(++n, ev.DeserializePayload<TickEvent>()!.N);
                if (n == 3) break;
            }
        }
        await a.Subscription.CloseAsync();
        await b.Subscription.CloseAsync();
    }

    [Fact]
    public async Task A_refused_subscription_throws_with_the_handlers_code()
    {
        // Only the refusal path is used here: test.refused fails with Forbidden, and the client's
        // exception carries that code.
        await using var pipe = await new PipeServer(new Ticker().Register).StartAsync();
        var client = await pipe.ConnectAsync();

        var ex = await Assert.ThrowsAsync<TransportException>(() =>
            client.SubscribeAsync<TickSubscribeRequest, TickSubscribeResponse>("test.refused", new TickSubscribeRequest("x"), PipeServer.Timeout()));
        Assert.Equal(ErrorCodes.Forbidden, ex.Code);
    }

    [Fact]
    public async Task Open_subscriptions_end_when_the_server_stops()
    {
        var ticker = new Ticker();
        // There is no await using here, because the fixture is disposed explicitly at the end,
        // after the server has been stopped.
        var pipe = await new PipeServer(ticker.Register).StartAsync();
        var client = await pipe.ConnectAsync();
        var sub = await client.SubscribeAsync<TickSubscribeRequest, TickSubscribeResponse>("test.ticks", new TickSubscribeRequest("s"), PipeServer.Timeout());

        // Stopping the server has to close the open subscription on the server side, which cancels
        // ClosedToken and completes ServerSawClose.
        await pipe.Server.StopAsync();
        await ticker.ServerSawClose.Task.WaitAsync(TimeSpan.FromSeconds(10));

        // The client's stream ends (with connectionLost) instead of hanging.
        var ended = await Record.ExceptionAsync(async () =>
        {
            await foreach (var _ in sub.Subscription.Events.WithCancellation(PipeServer.Timeout())) { }
        });
        // Either a plain end of stream or connectionLost passes; any other exception is shown in
        // the failure message.
        Assert.True(ended is null || (ended is TransportException t && t.Code == "connectionLost"), ended?.ToString());
        await pipe.DisposeAsync();
    }
}
