using System.Diagnostics;
using System.Runtime.InteropServices;
using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Transport;
using Xunit;

namespace Foundation.Shell.Engine.Tests;

/// <summary>
/// The engine as a child process (<c>dotnet Foundation.Shell.Engine.dll</c>, copied here by the project
/// reference), its LocalApplicationData (XDG_DATA_HOME: token, mount store), HOME and logs in a temp root.
/// This process points XDG_DATA_HOME there too, so <see cref="EngineDiscovery"/> finds the token.
/// </summary>
public sealed class EngineProcess
{
    private readonly Process _proc;
    private readonly TaskCompletionSource _ready = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private TaskCompletionSource? _gc;

    private EngineProcess(string root)
    {
        Root = root;
        _proc = new Process { StartInfo = StartInfo(root), EnableRaisingEvents = true };
        _proc.OutputDataReceived += (_, e) =>
        {
            if (e.Data?.StartsWith("Engine ready") == true) _ready.TrySetResult();
            if (e.Data == "GC done") _gc?.TrySetResult();
        };
        _proc.Exited += (_, _) => { _ready.TrySetException(new Exception("engine exited early")); _gc?.TrySetException(new Exception("engine exited")); };
    }

    public string Root { get; }

    public static CancellationToken Timeout(int seconds = 20) => new CancellationTokenSource(TimeSpan.FromSeconds(seconds)).Token;

    private static ProcessStartInfo StartInfo(string root)
    {
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Foundation.Shell.Engine.dll"));
        psi.Environment["HOME"] = Directory.CreateDirectory(Path.Combine(root, "home")).FullName;
        psi.Environment["XDG_DATA_HOME"] = Path.Combine(root, "data");
        psi.Environment["FOUNDATION_SHELL_LOG_DIR"] = Path.Combine(root, "log");
        psi.Environment["DOTNET_STARTUP_HOOKS"] = typeof(StartupHook).Assembly.Location;
        return psi;
    }

    public static async Task<EngineProcess> StartAsync(string root)
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
        var engine = new EngineProcess(root);
        engine._proc.Start();
        engine._proc.BeginOutputReadLine();
        engine._proc.BeginErrorReadLine();
        await engine._ready.Task.WaitAsync(TimeSpan.FromSeconds(30));
        return engine;
    }

    /// <summary>Another engine on the same folders, run to its exit; returns what it printed.</summary>
    public async Task<string> RunSecondAsync()
    {
        using var second = Process.Start(StartInfo(Root))!;
        var output = await second.StandardOutput.ReadToEndAsync();
        await second.WaitForExitAsync(Timeout());
        return output;
    }

    public async Task<NamedPipeClientTransport> ConnectAsync()
    {
        var client = new NamedPipeClientTransport(EngineDiscovery.DefaultPipeName);
        await client.ConnectAsync(new SessionHandshake(new[] { 1 }, "engine-tests", "1.0", EngineDiscovery.ReadStoredToken()), Timeout());
        return client;
    }

    [DllImport("libc", SetLastError = true)]
    private static extern int kill(int pid, int sig);

    /// <summary>SIGUSR1: the engine's <see cref="StartupHook"/> runs a full GC with finalizers.</summary>
    public async Task CollectGarbageAsync()
    {
        _gc = new(TaskCreationOptions.RunContinuationsAsynchronously);
        kill(_proc.Id, 10);
        await _gc.Task.WaitAsync(TimeSpan.FromSeconds(20));
    }

    /// <summary>Ctrl-C (SIGINT), then waits for the exit.</summary>
    public async Task StopAsync()
    {
        if (_proc.HasExited) return;
        kill(_proc.Id, 2);
        try { await _proc.WaitForExitAsync(Timeout()); }
        catch (OperationCanceledException) { _proc.Kill(); }
    }
}

/// <summary>One engine for the whole collection, in a temp root removed at the end.</summary>
public sealed class EngineFixture : IAsyncLifetime
{
    public string Root { get; } = Directory.CreateTempSubdirectory("fse-").FullName;
    public EngineProcess Engine { get; private set; } = null!;

    public async Task InitializeAsync() => Engine = await EngineProcess.StartAsync(Root);

    public async Task RestartAsync() { await Engine.StopAsync(); Engine = await EngineProcess.StartAsync(Root); }

    public async Task DisposeAsync()
    {
        await Engine.StopAsync();
        try { Directory.Delete(Root, recursive: true); } catch (IOException) { }
    }
}

/// <summary>The named mutex is machine-wide here, so every engine test runs in this one collection.</summary>
[CollectionDefinition("engine")]
public sealed class EngineCollection : ICollectionFixture<EngineFixture> { }

internal static class Wire
{
    public static async Task<string> Code(Func<Task> call) => (await Assert.ThrowsAsync<TransportException>(call)).Code;

    public static Task<TResp> Ask<TReq, TResp>(this IClientTransport c, string op, TReq req)
        => c.RequestAsync<TReq, TResp>(op, req, EngineProcess.Timeout());

    public static Task<SubscribedResponse<TResp>> Sub<TReq, TResp>(this IClientTransport c, string op, TReq req)
        => c.SubscribeAsync<TReq, TResp>(op, req, EngineProcess.Timeout());

    /// <summary>Next event of this type that matches; others are skipped.</summary>
    public static async Task<T> NextAsync<T>(this IClientSubscription sub, string type, Func<T, bool>? match = null)
    {
        await foreach (var ev in sub.Events.WithCancellation(EngineProcess.Timeout()))
        {
            if (ev.EventType != type) continue;
            var payload = ev.DeserializePayload<T>()!;
            if (match is null || match(payload)) return payload;
        }
        throw new InvalidOperationException("subscription closed before " + type);
    }
}
