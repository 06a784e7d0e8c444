using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Transport;
using Xunit;

namespace Foundation.Shell.Transport.Tests;

/// <summary>
/// The token file lives under LocalApplicationData, which on Linux follows XDG_DATA_HOME; the
/// tests point it at a folder of their own, not yet created (as on a fresh account), and put it
/// back afterwards.
/// </summary>
public sealed class EngineDiscoveryTests : IDisposable
{
    private readonly string? _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "fst-data-" + Guid.NewGuid().ToString("N"));

    public EngineDiscoveryTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
        try { Directory.Delete(_dataHome, recursive: true); } catch (DirectoryNotFoundException) { }
    }

    [Fact]
    public void Token_is_stored_read_back_and_deleted()
    {
        Assert.Equal(Path.Combine(_dataHome, "Foundation.Shell", "engine-session.tok"), EngineDiscovery.TokenFilePath);
        Assert.Throws<FileNotFoundException>(() => EngineDiscovery.ReadStoredToken());

        var first = EngineDiscovery.GenerateAndStoreToken();
        Assert.Equal(32, Convert.FromBase64String(first).Length);
        Assert.Equal(first, EngineDiscovery.ReadStoredToken());

        // A new start replaces the token; a hand-edited trailing newline is tolerated.
        var second = EngineDiscovery.GenerateAndStoreToken();
        Assert.NotEqual(first, second);
        File.AppendAllText(EngineDiscovery.TokenFilePath, "\n");
        Assert.Equal(second, EngineDiscovery.ReadStoredToken());

        EngineDiscovery.DeleteStoredToken();
        Assert.False(File.Exists(EngineDiscovery.TokenFilePath));
        EngineDiscovery.DeleteStoredToken(); // twice is harmless
    }

    [Fact]
    public async Task A_client_that_reads_the_stored_token_gets_in_as_the_engine_and_ui_do()
    {
        // Engine side (026 Program.cs): store a token, validate handshakes against it.
        var token = EngineDiscovery.GenerateAndStoreToken();
        var pipeName = "fst-" + Guid.NewGuid().ToString("N");
        await using var server = new NamedPipeServerTransport(pipeName, t => t == token, "1.0.0");
        server.RegisterRequestHandler(WireOps.Ping, (ctx, ct) =>
            Task.FromResult(RequestResult.Ok(new PingResponse(DateTime.UtcNow))));
        await server.StartAsync();

        // UI side (016 EngineSession): read the token file and connect with it.
        await using var client = new NamedPipeClientTransport(pipeName);
        await client.ConnectAsync(new SessionHandshake(new[] { 1 }, "ui", "1.0", EngineDiscovery.ReadStoredToken()), PipeServer.Timeout());
        var pong = await client.RequestAsync<PingRequest, PingResponse>(WireOps.Ping, new PingRequest(), PipeServer.Timeout());
        Assert.True(pong.ServerTimeUtc > DateTime.UtcNow.AddMinutes(-1));
    }
}
