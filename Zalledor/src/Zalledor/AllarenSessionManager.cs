using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Zalledor
{
    /// <summary>
    /// A run of the program: its session folder holds session.txt (start, version, profile,
    /// machine and, at the end, the end reason) beside the run's logs.
    /// </summary>
    public static class AllarenSessionManager
    {
        private static readonly object s_lock = new object();
        private static readonly AllarenSession s_current = new AllarenSession(DateTime.Now);

        /// <summary>
        /// Raised before the session folder is packed into a dump, so writers can start new files.
        /// </summary>
        public static event EventHandler CurrentSessionDumping;

        public static AllarenSession GetCurrentSession() => s_current;

        public static void CreateSessionFile()
        {
            var text = new StringBuilder()
                .AppendLine("Start: " + s_current.Start.ToString("yyyy-MM-dd HH:mm:ss"))
                .AppendLine("Version: " + ApplicationInfo.AllarenBuildVersionWithPatchString)
                .AppendLine("Profile: " + ApplicationInfo.ProfileName)
                .AppendLine("Machine: " + Environment.MachineName)
                .AppendLine("User: " + Environment.UserName)
                .ToString();
            Write(text, false);
        }

        public static void FinishSession(AllarenSessionEndReason endReason, string endReasonDetails)
        {
            Write($"End: {DateTime.Now:yyyy-MM-dd HH:mm:ss} {endReason} {endReasonDetails}{Environment.NewLine}", true);
        }

        private static void Write(string text, bool append)
        {
            lock (s_lock)
            {
                Directory.CreateDirectory(s_current.Directory);
                var fileName = Path.Combine(s_current.Directory, "session.txt");
                if (append)
                    File.AppendAllText(fileName, text, Encoding.UTF8);
                else
                    File.WriteAllText(fileName, text, Encoding.UTF8);
            }
        }

        internal static void OnDumping() => CurrentSessionDumping?.Invoke(null, EventArgs.Empty);
    }

    public class AllarenSession
    {
        public DateTime Start { get; }
        public string Directory => ApplicationInfo.Folders.SessionDirectory;

        internal AllarenSession(DateTime start) => Start = start;

        public string GetDefaultDumpFileName() => $"session_{Start:yyyyMMdd_HHmmss}.zip";

        /// <summary>
        /// Packs the session folder into a zip file (replacing it).
        /// </summary>
        public void CreateDumpFile(string fileName)
        {
            AllarenSessionManager.OnDumping();
            if (File.Exists(fileName))
                File.Delete(fileName);
            ZipFile.CreateFromDirectory(Directory, fileName);
        }
    }

    public enum AllarenSessionEndReason
    {
        Normal,
        SwitchUser,
        ManuallyOnCloseCountdown,
        ManuallyOnReconnectScreen,
        OdlaczCzasowyNnieMaKontoAdministratora
    }
}
