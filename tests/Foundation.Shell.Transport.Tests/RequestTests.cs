/*
 * Checks request and response over the pipe against a server with handlers for ping and three test
 * ops. The echo op repeats text and reports the session, the fail op returns an error result, and
 * the throw op raises a TransportException. The tests assert that each answer, error code and
 * message reaches the client, and that concurrent requests get their own replies. They also check
 * that the session survives errors and that registration rules are enforced.
 */
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Transport;
using Xunit;

namespace Foundation.Shell.Transport.Tests;

public record EchoRequest(string Text, int Times);
public record EchoResponse(string Text, string SessionId, string ClientName);

public class RequestTests
{
    private static readonly DateTime PingTime = new(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);

    /// <summary>
    /// Returns an unstarted fixture, because the handlers are registered in the constructor
    /// callback while registration is still allowed.
    /// </summary>
    private static PipeServer NewServer() => new(server =>
    {
        server.RegisterRequestHandler(WireOps.Ping, (ctx, ct) =>
            Task.FromResult(RequestResult.Ok(new PingResponse(PingTime))));
        server.RegisterRequestHandler("test.echo", (ctx, ct) =>
        {
            var req = ctx.DeserializePayload<EchoRequest>()!;
            // Example: Text "ab" with Times 3 gives "ababab".
            var text = string.Concat(Enumerable.Repeat(req.Text, req.Times));
            return Task.FromResult(RequestResult.Ok(new EchoResponse(text, ctx.SessionId, ctx.ClientName)));
        });
        server.RegisterRequestHandler("test.fail", (ctx, ct) =>
            Task.FromResult(RequestResult.Fail(ErrorCodes.NotFound, "no such thing")));
        server.RegisterRequestHandler("test.throw", (ctx, ct) =>
            throw new TransportException(ErrorCodes.AccessDenied, "not for you"));
    });

    [Fact]
    public async Task Registered_handler_answers_the_request()
    {
        await using var pipe = await NewServer().StartAsync();
        var client = await pipe.ConnectAsync();

        var pong = await client.RequestAsync<PingRequest, PingResponse>(WireOps.Ping, new PingRequest(), PipeServer.Timeout());
        Assert.Equal(PingTime, pong.ServerTimeUtc);

        var echo = await client.RequestAsync<EchoRequest, EchoResponse>("test.echo", new EchoRequest("ab", 3), PipeServer.Timeout());
        Assert.Equal("ababab", echo.Text);
        Assert.Equal("tests", echo.ClientName);
        Assert.Equal(32, echo.SessionId.Length);
    }

    [Fact]
    public async Task Concurrent_requests_get_their_own_answers()
    {
        await using var pipe = await NewServer().StartAsync();
        var client = await pipe.ConnectAsync();

        // The forty requests are all started before any is awaited, so they overlap on one
        // session. Each text is unique: for i = 7 the request sends "7," with Times 7 % 4 + 1 = 4
        // and expects "7,7,7,7,". A swapped reply would therefore fail the comparison.
        var calls = Enumerable.Range(1, 40).Select(i =>
            client.RequestAsync<EchoRequest, EchoResponse>("test.echo", new EchoRequest(i + ",", i % 4 + 1), PipeServer.Timeout()));
        // Task.WhenAll keeps the order in which the tasks were given, so answers[i - 1] belongs to
        // request i.
        var answers = await Task.WhenAll(calls);

        for (var i = 1; i <= 40; i++)
            Assert.Equal(string.Concat(Enumerable.Repeat(i + ",", i % 4 + 1)), answers[i - 1].Text);
    }

    [Fact]
    public async Task Handler_errors_reach_the_client_with_their_code()
    {
        await using var pipe = await NewServer().StartAsync();
        var client = await pipe.ConnectAsync();

        var failed = await Assert.ThrowsAsync<TransportException>(() =>
            client.RequestAsync<PingRequest, PingResponse>("test.fail", new PingRequest(), PipeServer.Timeout()));
        Assert.Equal(ErrorCodes.NotFound, failed.Code);
        Assert.Equal("no such thing", failed.Message);

        var thrown = await Assert.ThrowsAsync<TransportException>(() =>
            client.RequestAsync<PingRequest, PingResponse>("test.throw", new PingRequest(), PipeServer.Timeout()));
        Assert.Equal(ErrorCodes.AccessDenied, thrown.Code);

        // No handler exists for "test.nobody", and that comes back as NotImplemented.
        var unknown = await Assert.ThrowsAsync<TransportException>(() =>
            client.RequestAsync<PingRequest, PingResponse>("test.nobody", new PingRequest(), PipeServer.Timeout()));
        Assert.Equal(ErrorCodes.NotImplemented, unknown.Code);

        // The session is still usable after errors.
        var pong = await client.RequestAsync<PingRequest, PingResponse>(WireOps.Ping, new PingRequest(), PipeServer.Timeout());
        Assert.Equal(PingTime, pong.ServerTimeUtc);
    }

    [Fact]
    public async Task Handlers_cannot_be_registered_twice_for_reserved_ops_or_after_start()
    {
        await using var pipe = NewServer();
        // Ping is already registered by NewServer, so this is the duplicate case; Unsubscribe is
        // the reserved-op case.
        Assert.Throws<InvalidOperationException>(() =>
            pipe.Server.RegisterRequestHandler(WireOps.Ping, (c, ct) => Task.FromResult(RequestResult.Ok())));
        Assert.Throws<InvalidOperationException>(() =>
            pipe.Server.RegisterRequestHandler(WireOps.Unsubscribe, (c, ct) => Task.FromResult(RequestResult.Ok())));
        await pipe.StartAsync();
        Assert.Throws<InvalidOperationException>(() =>
            pipe.Server.RegisterRequestHandler("test.late", (c, ct) => Task.FromResult(RequestResult.Ok())));
    }
}
