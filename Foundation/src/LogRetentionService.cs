/*
 * Runs a background loop that deletes expired log files for every registered logger. After a
 * one-minute startup delay it runs a cleanup pass about every three hours. A failed pass is
 * written to the console and the loop keeps going. Each pass deletes at most 100 files in total
 * across all loggers, picking files last written before the retention window and the
 * oldest-created first.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Foundation;

internal sealed class LogRetentionService
{
    public static object Instance { get; internal set; } = null!;
    private static readonly TimeSpan CleanupInterval = TimeSpan.FromHours(3);
    private static readonly TimeSpan DefaultRetention = TimeSpan.FromDays(30);
    private static readonly int MaxFilesToDeletePerRun = 100;
    /// <summary>
    /// Assigning the task in a static initializer starts the loop as soon as the class's static
    /// fields are initialized, with no separate start call.
    /// </summary>
    private static readonly Task _retentionTask = Task.Run(RetentionLoopAsync);

    private static async Task RetentionLoopAsync()
    {
        // Wait for the logging system to initialize before running cleanup
        await Task.Delay(TimeSpan.FromMinutes(1)).ConfigureAwait(false);

        while (true)
        {
            try
            {
                await CleanupOldLogsAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[LogRetentionService] Error during cleanup: {ex}");
            }

            await Task.Delay(CleanupInterval).ConfigureAwait(false);
        }
    }

    private static async Task CleanupOldLogsAsync()
    {
        // The cutoff is local time minus 30 days; a file qualifies only when its last write time
        // is earlier than this.
        var cutoffDate = DateTime.Now - DefaultRetention;
        int totalDeleted = 0;

        foreach (var currentLogger in Logger.Loggers)
        {
            // The 100-file cap is shared across loggers: if the first logger's pass deletes 70
            // files, the Take below allows at most 30 for the next logger, and later loggers are
            // skipped once the cap is reached.
            if (totalDeleted >= MaxFilesToDeletePerRun)
                break;

            string logDirectory = currentLogger.Directory;
            if (!Directory.Exists(logDirectory))
                continue;

            // Get all expired log files for this logger, ordered by creation time to delete the oldest files first
            var logFiles = Directory.GetFiles(logDirectory, currentLogger.FileName + "*.log")
                .Select(f => new FileInfo(f))
                .Where(f => f.LastWriteTime < cutoffDate)
                .OrderBy(f => f.CreationTime)
                .Take(MaxFilesToDeletePerRun - totalDeleted)
                .ToList();

            foreach (var logFile in logFiles)
            {
                // Only a successful delete counts toward the cap; a failed one is logged as a
                // warning and the loop moves on to the next file.
                try
                {
                    logFile.Delete();
                    totalDeleted++;
                    currentLogger.LogSystem($"Deleted old log file: {logFile.Name}");
                    // The deletion is also reported to the common logger, unless the current
                    // logger is the common one, so the message is not written twice to the same
                    // log.
                    if (currentLogger != Logger.GetCommonLogger())
                        Logger.GetCommonLogger().LogSystem($"Deleted old log file: {logFile.Name}");
                }
                catch (Exception ex)
                {
                    Logger.GetCommonLogger().LogWarning($"Failed to delete log file {logFile.Name}: {ex.Message}");
                }
            }
        }

        if (totalDeleted > 0)
            Logger.GetCommonLogger().LogInformation($"Log cleanup completed. Deleted {totalDeleted} old log files.");
    }

}
