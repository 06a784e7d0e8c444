/*
 * Tests the length-prefixed frame format and how both ends handle a frame over
 * FrameStream.MaxFrameSize. Each frame is a 4-byte big-endian length followed by a JSON body. A
 * client refuses to send an oversized frame and keeps its session. A server drops a session whose
 * peer announces an oversized frame and keeps serving its other clients. The server tests register
 * one handler, "test.length", which returns the length of the string it receives.
 */
using System.Buffers.Binary;
using System.IO.Pipes;
using System.Text.Json;
using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Transport;
using Xunit;

namespace Foundation.Shell.Transport.Tests;

public class FrameSizeTests
{
    /// <summary>
    /// The test server answers "test.length" with the character count of the string payload.
    /// </summary>
    private static PipeServer NewServer() => new(server =>
    {
        server.RegisterRequestHandler("test.length", (ctx, ct) =>
            Task.FromResult(RequestResult.Ok(ctx.DeserializePayload<string>()!.Length)));
    });

    [Fact]
    public async Task Frame_stream_round_trips_and_refuses_a_length_prefix_over_the_limit()
    {
        var ms = new MemoryStream();
        using (var frames = new FrameStream(ms, ownsStream: false))
            await frames.WriteFrameAsync(new PingResponse(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc)), default);
        var written = ms.ToArray();
        // The 4-byte big-endian prefix equals the total written minus those 4 bytes, so it counts
        // only the body.
        Assert.Equal(written.Length - 4, BinaryPrimitives.ReadInt32BigEndian(written));

        ms.Position = 0;
        using (var frames = new FrameStream(ms, ownsStream: false))
        {
            var body = await frames.ReadFrameAsync(default);
            // Reading returns the body alone, without the prefix: camelCase JSON with the UTC date
            // in ISO form.
            Assert.Equal("{\"serverTimeUtc\":\"2020-01-01T00:00:00Z\"}", System.Text.Encoding.UTF8.GetString(body));
        }

        var header = new byte[4];
        // A lone header claiming MaxFrameSize + 1 bytes is refused with "frameTooLarge" from the
        // header alone, with no body present.
        BinaryPrimitives.WriteUInt32BigEndian(header, FrameStream.MaxFrameSize + 1u);
        using var oversized = new FrameStream(new MemoryStream(header));
        var ex = await Assert.ThrowsAsync<TransportException>(() => oversized.ReadFrameAsync(default));
        Assert.Equal("frameTooLarge", ex.Code);
    }

    [Fact]
    public async Task Client_refuses_to_send_a_request_over_the_limit_and_the_session_goes_on()
    {
        await using var pipe = await NewServer().StartAsync();
        var client = await pipe.ConnectAsync();

        // A string of exactly MaxFrameSize characters still overflows once serialized, because the
        // JSON quotes alone add 2 bytes; the longer timeout allows for that serialization.
        var tooBig = new string('x', FrameStream.MaxFrameSize);
        var ex = await Assert.ThrowsAsync<TransportException>(() =>
            client.RequestAsync<string, int>("test.length", tooBig, PipeServer.Timeout(60)));
        Assert.Equal("frameTooLarge", ex.Code);

        // Nothing was written, so the same session still answers, here with a 1 MB frame.
        var fits = new string('y', 1024 * 1024);
        // The client refused before writing anything, so the same session still serves a 1 MB
        // request afterwards.
        Assert.Equal(fits.Length, await client.RequestAsync<string, int>("test.length", fits, PipeServer.Timeout()));
    }

    [Fact]
    public async Task Server_drops_a_session_that_announces_a_frame_over_the_limit()
    {
        await using var pipe = await NewServer().StartAsync();

        // A raw peer: a proper handshake through FrameStream, then a bare length prefix past the limit.
        await using var raw = new NamedPipeClientStream(".", pipe.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        await raw.ConnectAsync(PipeServer.Timeout());
        using var frames = new FrameStream(raw, ownsStream: false);
        // A valid handshake first, so that the server treats what follows as a frame inside an
        // accepted session.
        await frames.WriteFrameAsync(new SessionHandshake(new[] { 1 }, "raw", null, PipeServer.Token), PipeServer.Timeout());
        var accepted = JsonSerializer.Deserialize<SessionAccepted>(await frames.ReadFrameAsync(PipeServer.Timeout()), WireJson.Default);
        Assert.NotNull(accepted);

        var header = new byte[4];
        BinaryPrimitives.WriteUInt32BigEndian(header, FrameStream.MaxFrameSize + 1u);
        // Only the 4-byte oversized length prefix is sent, with no body after it.
        await raw.WriteAsync(header, PipeServer.Timeout());
        await raw.FlushAsync();

        // The server reads no body and closes the connection: the next read ends the stream.
        var ex = await Assert.ThrowsAsync<TransportException>(() => frames.ReadFrameAsync(PipeServer.Timeout()));
        // The server closes the pipe instead of replying, so the client's next read ends with
        // "connectionClosed".
        Assert.Equal("connectionClosed", ex.Code);

        // Other clients are unaffected.
        var client = await pipe.ConnectAsync();
        // A new client on the same server still gets 3 for "abc", so only the offending session
        // was dropped.
        Assert.Equal(3, await client.RequestAsync<string, int>("test.length", "abc", PipeServer.Timeout()));
    }
}
