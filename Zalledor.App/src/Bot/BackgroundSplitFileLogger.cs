using System;
using System.IO;

namespace Zalledor.App.Bot
{
    /// <summary>
    /// Appends lines to a log file in a directory; StartNewFile begins the next file.
    /// </summary>
    sealed class BackgroundSplitFileLogger
    {
        readonly string _directory;
        readonly object _lock = new object();
        string _fileName;

        public BackgroundSplitFileLogger(string directory)
        {
            _directory = directory;
            StartNewFile();
        }

        public void StartNewFile()
        {
            lock (_lock)
                _fileName = Path.Combine(_directory, $"{DateTime.Now:yyyyMMdd_HHmmss_fff}.log");
        }

        public void WriteLine(string line)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(_directory);
                File.AppendAllText(_fileName, line + Environment.NewLine);
            }
        }
    }
}
