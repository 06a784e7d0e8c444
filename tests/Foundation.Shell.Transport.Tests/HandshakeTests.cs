/*
 * Exercises the session handshake of the named-pipe transport through the PipeServer fixture. A
 * client sends a SessionHandshake carrying its offered protocol versions, client name, client
 * version and token. The server either accepts with a session id, protocol version, engine version
 * and limits, or refuses with a TransportException whose Code names the reason. The tests also
 * check that refusals and cancelled connects leave both the server and the client usable.
 */
using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Transport;
using Xunit;

namespace Foundation.Shell.Transport.Tests;

public class HandshakeTests
{
    [Fact]
    public async Task Right_token_is_accepted_with_session_and_limits()
    {
        await using var pipe = await new PipeServer().StartAsync();
        var client = pipe.NewClient();

        var accepted = await client.ConnectAsync(
            new SessionHandshake(new[] { 1 }, "tests", "1.0", PipeServer.Token), PipeServer.Timeout());

        Assert.True(client.IsConnected);
        // The session id is checked only by its length of 32 characters; "9.9.9" is the engine
        // version that PipeServer hands to the server.
        Assert.Equal(32, accepted.SessionId.Length);
        Assert.Equal(1, accepted.ProtocolVersion);
        Assert.Equal("9.9.9", accepted.EngineVersion);
        Assert.Equal(new SessionLimits(32, 64, 256, 30), accepted.Limits);
    }

    [Fact]
    public async Task Wrong_token_is_refused_and_the_server_keeps_serving()
    {
        await using var pipe = await new PipeServer().StartAsync();
        var bad = pipe.NewClient();

        var ex = await Assert.ThrowsAsync<TransportException>(() =>
            bad.ConnectAsync(new SessionHandshake(new[] { 1 }, "tests", null, "wrong-token"), PipeServer.Timeout()));

        // After an unauthorized refusal the client stays disconnected, and a request on it throws
        // instead of being sent.
        Assert.Equal("unauthorized", ex.Code);
        Assert.False(bad.IsConnected);
        await Assert.ThrowsAsync<TransportException>(() =>
            bad.RequestAsync<PingRequest, PingResponse>(WireOps.Ping, new PingRequest()));

        // A refused client does not take the server down: the next one with the right token gets in.
        var good = await pipe.ConnectAsync();
        Assert.True(good.IsConnected);
    }

    [Fact]
    public async Task Empty_token_is_refused()
    {
        await using var pipe = await new PipeServer().StartAsync();
        var ex = await Assert.ThrowsAsync<TransportException>(() => pipe.ConnectAsync(token: ""));
        Assert.Equal("unauthorized", ex.Code);
    }

    [Fact]
    public async Task Unsupported_protocol_version_is_refused()
    {
        await using var pipe = await new PipeServer().StartAsync();
        // Only version 1 is served, so offering 2 and 3 with no overlap gives incompatibleApi
        // rather than unauthorized, even though the token is right.
        var ex = await Assert.ThrowsAsync<TransportException>(() => pipe.ConnectAsync(versions: new[] { 2, 3 }));
        Assert.Equal("incompatibleApi", ex.Code);
    }

    [Fact]
    public async Task A_cancelled_connect_leaves_the_client_free_to_connect_later()
    {
        // The server is built but not started, so the first connect has nothing to reach and waits
        // until the 300 ms token cancels it.
        await using var pipe = new PipeServer();
        var client = pipe.NewClient();
        var handshake = new SessionHandshake(new[] { 1 }, "tests", "1.0", PipeServer.Token);

        using (var cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(300)))
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.ConnectAsync(handshake, cts.Token));
        Assert.False(client.IsConnected);

        // Starting the server only after the cancelled attempt shows that the same client object
        // can still connect.
        await pipe.StartAsync();
        await client.ConnectAsync(handshake, PipeServer.Timeout());
        Assert.True(client.IsConnected);
    }

    [Fact]
    public async Task Connecting_to_a_pipe_nobody_serves_fails()
    {
        // A fresh GUID name means no server listens on this pipe; no cancellation token is passed,
        // so the transport ends the attempt itself, and either of the two codes is accepted.
        var client = new NamedPipeClientTransport("fst-none-" + Guid.NewGuid().ToString("N"));
        await using var _ = client;
        var ex = await Assert.ThrowsAsync<TransportException>(() =>
            client.ConnectAsync(new SessionHandshake(new[] { 1 }, "tests", null, PipeServer.Token)));
        Assert.Contains(ex.Code, new[] { "connectTimeout", "connectFailed" });
        Assert.False(client.IsConnected);
    }
}
