/*
 * Writes each line passed to OnLog through a BackgroundSplitFileLogger in the session bot logs
 * folder. Whenever the current session is dumped, the logger starts a new file.
 */
using System.Security.Cryptography.X509Certificates;

namespace Zalledor.App.Bot
{
    sealed class BotLogFileInterceptor
    {
        readonly BackgroundSplitFileLogger _logger;

        public bool Enabled { get; set; }

        public BotLogFileInterceptor()
        {
            _logger = new BackgroundSplitFileLogger(ApplicationInfo.Folders.SessionBotLogsDirectory);
            AllarenSessionManager.CurrentSessionDumping += (s, e) => { _logger.StartNewFile(); };
        }

        public void OnLog(string item)
        {
            _logger.WriteLine(item);
        }
    }
}
