using System;
using System.IO;
using Foundation.Logging.Internal;
using Microsoft.Extensions.Logging;

namespace Foundation;

/// <summary>
/// File logger shared by the engine, the drives and the UI. Each instance writes one file per day,
/// <c>&lt;Directory&gt;/&lt;FileName&gt;_yyyyMMdd.log</c> (the pattern LogRetentionService sweeps), and
/// echoes to the console at or above <see cref="ConsoleWriteLevel"/>. As an
/// <see cref="ILoggerProvider"/> it also serves Microsoft.Extensions.Logging into the same file.
/// </summary>
public sealed class Logger : ILoggerProvider
{
    public enum LogLevels
    {
        Trace,
        Debug,
        Information,
        Warning,
        Error,
        System,
    }

    private static Logger s_commonLogger = null!;

    /// <summary>Every logger created in this process; LogRetentionService sweeps their directories.</summary>
    public static ConcurrentList<Logger> Loggers { get; } = new();

    private readonly object _writeLock = new();
    private StreamWriter? _writer;
    private string? _writerPath;

    public string FileName { get; set; } = "log";
    public string Directory { get; set; } = Path.Combine(AppContext.BaseDirectory, "Log");
    /// <summary>Messages below this level are dropped.</summary>
    public LogLevels Level { get; set; } = LogLevels.Information;
    public LogLevels ConsoleWriteLevel { get; set; } = LogLevels.Warning;

    static Logger()
    {
        // Touching the retention service starts its cleanup loop once per process.
        LogRetentionService.Instance = new LogRetentionService();
    }

    public Logger()
    {
        Loggers.Add(this);
    }

    public static void SetCommonLogger(Logger logger) => s_commonLogger = logger;

    public static Logger GetCommonLogger() => s_commonLogger;

    /// <summary>Flushes and closes the files of every logger, for a process about to end.</summary>
    public static void TerminateApplicationLogging()
    {
        foreach (var logger in Loggers)
            logger.CloseFile();
    }

    public void LogSystem(string message) => Write(LogLevels.System, message);
    public void LogDebug(string message) => Write(LogLevels.Debug, message);
    public void LogInformation(string message) => Write(LogLevels.Information, message);
    public void LogWarning(string message) => Write(LogLevels.Warning, message);
    public void LogError(string message) => Write(LogLevels.Error, message);

    private void Write(LogLevels level, string message)
    {
        if (level < Level)
            return;

        var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {LogScrubber.ScrubSecrets(message)}";
        lock (_writeLock)
        {
            // The file name carries the date, so the first message of a new day opens a new file.
            var path = Path.Combine(Directory, $"{FileName}_{DateTime.Now:yyyyMMdd}.log");
            if (_writer is null || _writerPath != path)
            {
                _writer?.Dispose();
                System.IO.Directory.CreateDirectory(Directory);
                var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
                _writer = new StreamWriter(stream) { AutoFlush = true };
                _writerPath = path;
            }
            _writer.WriteLine(line);
        }

        if (level >= ConsoleWriteLevel)
            Console.WriteLine(line);
    }

    private void CloseFile()
    {
        lock (_writeLock)
        {
            _writer?.Dispose();
            _writer = null;
            _writerPath = null;
        }
    }

    public ILogger CreateLogger(string categoryName) => new CategoryLogger(this, categoryName);

    public void Dispose() => CloseFile();

    private static LogLevels? ToLogLevels(LogLevel logLevel) => logLevel switch
    {
        LogLevel.Trace => LogLevels.Trace,
        LogLevel.Debug => LogLevels.Debug,
        LogLevel.Information => LogLevels.Information,
        LogLevel.Warning => LogLevels.Warning,
        LogLevel.Error or LogLevel.Critical => LogLevels.Error,
        _ => null,
    };

    /// <summary>The Microsoft.Extensions.Logging face of a logger: one per category, same file.</summary>
    private sealed class CategoryLogger(Logger owner, string category) : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => ToLogLevels(logLevel) is { } level && level >= owner.Level;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (ToLogLevels(logLevel) is not { } level)
                return;

            var message = $"[{category}] {formatter(state, exception)}";
            if (exception != null)
                message += Environment.NewLine + exception;
            owner.Write(level, message);
        }
    }
}
