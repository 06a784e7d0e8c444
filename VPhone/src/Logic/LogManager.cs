/*
 * Collects log entries in memory, appends each one as a line to a file named by the entry's date,
 * and then raises LogAdded. Adding to the list and writing the file happen under one lock, so
 * entries are stored and written in the same order. Readers get a copy of the list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VPhone.Logic
{
    /// <summary>
    /// One entry of the program's log.
    /// </summary>
    public class LogData
    {
        public DateTime Date { get; set; }
        public string Source { get; set; }
        public string Message { get; set; }
        public LogStatus Status { get; set; }
    }

    /// <summary>
    /// The program's log: kept in memory for the log list (LogAdded) and written to a daily file
    /// in ApplicationInfo.LogsFolder.
    /// </summary>
    public static class LogManager
    {
        private static readonly object s_locker = new object();
        private static readonly List<LogData> s_logs = new List<LogData>();

        public static event LogEventHandler LogAdded;

        public static IList<LogData> Logs
        {
            // Returns a snapshot array, so callers can enumerate it while other threads log.
            get { lock (s_locker) return s_logs.ToArray(); }
        }

        public static void Log(object sender, string message, LogStatus status = LogStatus.None)
        {
            // Source is the sender's type name, or null when the sender is null.
            var log = new LogData { Date = DateTime.Now, Source = sender?.GetType().Name, Message = message, Status = status };
            lock (s_locker)
            {
                s_logs.Add(log);
                try
                {
                    Directory.CreateDirectory(ApplicationInfo.LogsFolder);
                    // A line looks like "14:03:07 [Error] Phone: text". Any failure creating the
                    // folder or writing the file is swallowed, so the entry stays in memory only.
                    File.AppendAllText(Path.Combine(ApplicationInfo.LogsFolder, $"{log.Date:yyyy-MM-dd}.log"), $"{log.Date:HH:mm:ss} [{log.Status}] {log.Source}: {log.Message}{Environment.NewLine}");
                }
                catch { }
            }
            // Raised after the lock is released, on the logging thread.
            LogAdded?.Invoke(log);
        }
    }
}
