/*
 * Logs a message at Information level, doing nothing when the logger is null.
 */
using Microsoft.Extensions.Logging;

namespace Foundation.S3.Drive
{
    internal static class CrawlerLogExt
    {
        public static void LogSystemOrInfo(this ILogger? log, string message)
        {
            if (log is null) return;
            // Passed as an argument, so braces in the message aren't treated as placeholders.
            log.LogInformation("{Message}", message);
        }
    }
}
