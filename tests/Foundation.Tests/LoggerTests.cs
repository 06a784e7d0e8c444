using System.Reflection;
using Foundation;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Foundation.Tests;

public class LoggerTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "foundation-log-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        Logger.TerminateApplicationLogging();
        if (Directory.Exists(_dir))
            Directory.Delete(_dir, true);
    }

    private Logger NewLogger(Logger.LogLevels level, Logger.LogLevels console = Logger.LogLevels.System) =>
        new() { FileName = "app", Directory = _dir, Level = level, ConsoleWriteLevel = console };

    private string ReadLog()
    {
        Logger.TerminateApplicationLogging();
        return string.Concat(Directory.GetFiles(_dir, "app*.log").Select(File.ReadAllText));
    }

    [Fact]
    public void Messages_below_Level_are_dropped_others_land_in_the_file_scrubbed()
    {
        var log = NewLogger(Logger.LogLevels.Warning);
        log.LogDebug("dbg-msg");
        log.LogInformation("info-msg");
        log.LogWarning("warn-msg");
        log.LogError("err-msg Authorization: Bearer abc.def-123");
        log.LogSystem("sys-msg");

        var text = ReadLog();
        Assert.DoesNotContain("dbg-msg", text);
        Assert.DoesNotContain("info-msg", text);
        Assert.Contains("[Warning] warn-msg", text);
        Assert.Contains("[Error] err-msg Authorization: Bearer ***", text);
        Assert.DoesNotContain("abc.def-123", text);
        Assert.Contains("[System] sys-msg", text);
    }

    [Fact]
    public void Console_echo_starts_at_ConsoleWriteLevel()
    {
        var log = NewLogger(Logger.LogLevels.Trace, console: Logger.LogLevels.Error);
        var original = Console.Out;
        var captured = new StringWriter();
        Console.SetOut(captured);
        try
        {
            log.LogWarning("quiet-msg");
            log.LogError("loud-msg");
        }
        finally { Console.SetOut(original); }

        Assert.DoesNotContain("quiet-msg", captured.ToString());
        Assert.Contains("loud-msg", captured.ToString());
        Assert.Contains("quiet-msg", ReadLog());
    }

    [Fact]
    public void Extensions_logging_path_reaches_the_same_file()
    {
        var log = NewLogger(Logger.LogLevels.Information);
        using (var factory = LoggerFactory.Create(b =>
        {
            b.SetMinimumLevel(LogLevel.Trace);
            b.AddProvider(log);
        }))
        {
            var mel = factory.CreateLogger<LoggerTests>();
            mel.LogDebug("mel-debug");
            mel.LogInformation("Engine starting (logs at {LogDir})", "X:/logs");
            mel.LogCritical(new InvalidOperationException("boom"), "mel-critical");
        }
        log.LogInformation("direct-msg");

        var text = ReadLog();
        Assert.DoesNotContain("mel-debug", text);
        Assert.Contains($"[Information] [{typeof(LoggerTests).FullName}] Engine starting (logs at X:/logs)", text);
        Assert.Contains("[Error] [" + typeof(LoggerTests).FullName + "] mel-critical", text);
        Assert.Contains("InvalidOperationException: boom", text);
        Assert.Contains("direct-msg", text);
    }

    [Fact]
    public async Task Retention_deletes_only_old_log_files_of_the_logger()
    {
        var log = NewLogger(Logger.LogLevels.Trace);
        Logger.SetCommonLogger(log);
        Directory.CreateDirectory(_dir);
        var old = DateTime.Now.AddDays(-40);
        string Make(string name, bool isOld)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, "x");
            if (isOld)
                File.SetLastWriteTime(path, old);
            return path;
        }
        var oldLog = Make("app_20200101.log", true);
        var newLog = Make("app_old-but-touched.log", false);
        var oldTxt = Make("app_20200101.txt", true);
        var otherLog = Make("other_20200101.log", true);

        var cleanup = typeof(LogRetentionService).GetMethod("CleanupOldLogsAsync", BindingFlags.NonPublic | BindingFlags.Static)!;
        await (Task)cleanup.Invoke(null, null)!;

        Assert.False(File.Exists(oldLog));
        Assert.True(File.Exists(newLog));
        Assert.True(File.Exists(oldTxt));
        Assert.True(File.Exists(otherLog));
        Assert.Contains("Deleted old log file: app_20200101.log", ReadLog());
    }
}
