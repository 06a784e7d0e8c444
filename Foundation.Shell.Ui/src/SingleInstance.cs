using System.IO.Pipes;
using System.Text.Json;

namespace Foundation.Shell.Ui;

/// <summary>
/// One UI process per user session. The first launch owns a named mutex and listens on a named
/// pipe; a later launch sends its path arguments (JSON string array) to it and exits.
/// </summary>
public static class SingleInstance
{
    private const string MutexName = @"Local\Foundation.Shell.Ui.v1.singleton";
    private static readonly string PipeName = "Foundation.Shell.Ui.v1." + Environment.UserName;

    private static Mutex? s_mutex;
    private static CancellationTokenSource? s_serverCts;

    /// <summary>True when this process is now the primary instance.</summary>
    public static bool TryBecomePrimary()
    {
        var mutex = new Mutex(initiallyOwned: true, MutexName, out bool createdNew);
        if (!createdNew)
        {
            mutex.Dispose();
            return false;
        }
        s_mutex = mutex;
        return true;
    }

    /// <summary>Hands the arguments to the primary instance (an empty list just wakes it).</summary>
    public static void SendToPrimary(List<string> args)
    {
        try
        {
            using var client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out);
            client.Connect(3000);
            using var writer = new StreamWriter(client);
            writer.WriteLine(JsonSerializer.Serialize(args ?? new List<string>()));
            writer.Flush();
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger()?.LogWarning("[SingleInstance] could not reach the primary instance: " + ex.Message);
        }
    }

    /// <summary>Listens for redirected launches; <paramref name="onArgs"/> runs on a worker thread.</summary>
    public static void StartServer(Action<string[]> onArgs)
    {
        s_serverCts = new CancellationTokenSource();
        var ct = s_serverCts.Token;
        _ = Task.Run(async () =>
        {
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    await using var server = new NamedPipeServerStream(PipeName, PipeDirection.In, 1,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous | PipeOptions.CurrentUserOnly);
                    await server.WaitForConnectionAsync(ct);
                    using var reader = new StreamReader(server);
                    var line = await reader.ReadLineAsync(ct);
                    var args = string.IsNullOrEmpty(line)
                        ? Array.Empty<string>()
                        : JsonSerializer.Deserialize<string[]>(line) ?? Array.Empty<string>();
                    onArgs(args);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    Logger.GetCommonLogger()?.LogWarning("[SingleInstance] redirect listener: " + ex.Message);
                }
            }
        }, ct);
    }

    /// <summary>Stops listening and gives up the primary slot.</summary>
    public static void Release()
    {
        try { s_serverCts?.Cancel(); } catch { }
        try { s_mutex?.ReleaseMutex(); } catch { }
        s_mutex?.Dispose();
        s_mutex = null;
    }
}
