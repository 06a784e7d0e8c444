using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zalledor
{
    /// <summary>
    /// Catches the exceptions nobody handled, keeps the recent ones and writes them to
    /// exceptions.txt of the session folder.
    /// </summary>
    public static class AllarenExceptionHandler
    {
        private const int MaxLastExceptions = 50;
        private const string LogScopeKey = "AllarenLogScope";

        private static readonly object s_lock = new object();
        private static readonly List<ExceptionInfo> s_lastExceptions = new List<ExceptionInfo>();
        private static Action<Exception> s_showException;

        public class ExceptionInfo
        {
            public DateTime Time { get; }
            public Exception Exception { get; }

            public ExceptionInfo(DateTime time, Exception exception)
            {
                Time = time;
                Exception = exception;
            }
        }

        /// <summary>
        /// Installs the handlers of unhandled exceptions; showException shows one to the user.
        /// With handleUIThreadExceptions the WinForms thread exceptions come here too.
        /// </summary>
        public static void InitializeExceptionHandlers(bool handleUIThreadExceptions, Action<Exception> showException)
        {
            s_showException = showException;
            AppDomain.CurrentDomain.UnhandledException += (s, e) => OnException("Unhandled", e.ExceptionObject as Exception, false);
            TaskScheduler.UnobservedTaskException += (s, e) => OnException("UnobservedTask", e.Exception, false);
            if (handleUIThreadExceptions)
            {
                System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
                System.Windows.Forms.Application.ThreadException += (s, e) => OnException("UIThread", e.Exception, true);
            }
        }

        /// <summary>
        /// An exception that stops the program's work (context: "AppLoad", "AppRun"): it is
        /// recorded and, with show, shown.
        /// </summary>
        public static void OnFatalAppException(string context, Exception exception, bool show) => OnException(context, exception, show);

        public static DateTime GetLastExceptionTime()
        {
            lock (s_lock)
                return s_lastExceptions.Count > 0 ? s_lastExceptions[s_lastExceptions.Count - 1].Time : DateTime.MinValue;
        }

        public static IList<ExceptionInfo> GetLastExceptions()
        {
            lock (s_lock)
                return s_lastExceptions.ToList();
        }

        /// <summary>
        /// The log scope the exception carries, if any.
        /// </summary>
        public static AllarenLogScope GetLogScope(Exception exception) => exception?.Data[LogScopeKey] as AllarenLogScope;

        /// <summary>
        /// Makes Windows Error Reporting keep a full dump of this program's crashes in the
        /// session folder's parent (needs administrator rights).
        /// </summary>
        public static void RegisterDumpCollector()
        {
            var exeName = Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            var key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps\" + exeName;
            Microsoft.Win32.Registry.SetValue(key, "DumpFolder", Path.GetDirectoryName(ApplicationInfo.Folders.SessionDirectory), Microsoft.Win32.RegistryValueKind.ExpandString);
            Microsoft.Win32.Registry.SetValue(key, "DumpType", 2, Microsoft.Win32.RegistryValueKind.DWord);
        }

        private static void OnException(string context, Exception exception, bool show)
        {
            if (exception == null)
                return;

            lock (s_lock)
            {
                s_lastExceptions.Add(new ExceptionInfo(DateTime.Now, exception));
                if (s_lastExceptions.Count > MaxLastExceptions)
                    s_lastExceptions.RemoveAt(0);

                if (!ApplicationInfo.NoLogs)
                {
                    Directory.CreateDirectory(ApplicationInfo.Folders.SessionDirectory);
                    File.AppendAllText(Path.Combine(ApplicationInfo.Folders.SessionDirectory, "exceptions.txt"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{context}] {exception}{Environment.NewLine}");
                }
            }

            if (show)
                s_showException?.Invoke(exception);
        }
    }
}
