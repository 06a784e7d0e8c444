using System.Runtime.CompilerServices;
using Xunit;

// Settings, the engine token and the tag cache are process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Foundation.Shell.Ui.Tests;

internal static class Sandbox
{
    private static string _root = "";

    // LocalApplicationData (XDG_DATA_HOME): settings, logs, engine token.
    public static string Data { get; private set; } = "";

    [ModuleInitializer]
    internal static void Init()
    {
        _root = Directory.CreateTempSubdirectory("fsui-").FullName;
        Data = Directory.CreateDirectory(_root + "/data").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
        Logger.SetCommonLogger(new Logger { Directory = AppPaths.LogDirectory, ConsoleWriteLevel = Logger.LogLevels.System }); // as App does
        AppDomain.CurrentDomain.ProcessExit += (_, _) => { try { Directory.Delete(_root, true); } catch (Exception) { } };
    }

    public static string Tree(params (string Path, string Content)[] files)
    {
        var root = Directory.CreateDirectory(_root + "/" + Guid.NewGuid().ToString("N")).FullName;
        foreach (var (p, content) in files)
            File.WriteAllText(Directory.CreateDirectory(Path.GetDirectoryName(root + "/" + p)!) + "/" + Path.GetFileName(p), content);
        return root;
    }

    public static async Task Until(Func<bool> condition)
    {
        for (var end = DateTime.UtcNow.AddSeconds(10); !condition(); await Task.Delay(100))
            if (DateTime.UtcNow > end) throw new TimeoutException();
    }
}

// Keeps the last report at once (Progress<T> would post it later).
internal sealed class Reports<T> : IProgress<T>
{
    public T Last { get; private set; } = default!;
    public void Report(T value) => Last = value;
}
