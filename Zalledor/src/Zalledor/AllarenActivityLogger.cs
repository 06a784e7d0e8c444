/*
 * Appends one timestamped line per user action to activity.txt in the session folder. The four
 * public Log methods differ only in the kind tag and in how their object becomes text, and each
 * hands off to Write. A counter raised by Suppress and lowered by Resume mutes writing while above
 * zero, so the calls must be paired and may nest.
 */
using System;

namespace Zalledor
{
    /// <summary>
    /// Records what the user does (commands run, pages shown) in activity.txt of the session
    /// folder; Suppress/Resume pause it while pages are created in bulk.
    /// </summary>
    public static class AllarenActivityLogger
    {
        private static readonly object s_lock = new object();
        /// <summary>
        /// Nesting depth: after two Suppress calls, both Resume calls are needed before lines are
        /// written again.
        /// </summary>
        private static int s_suppressed;

        public static void Suppress() => System.Threading.Interlocked.Increment(ref s_suppressed);
        public static void Resume() => System.Threading.Interlocked.Decrement(ref s_suppressed);

        public static void LogCommandInvoke(string commandType, string caption) => Write("Command", commandType, caption);
        public static void LogNativePageShown(object viewContext, string caption) => Write("NativePage", viewContext?.ToString(), caption);
        public static void LogViewModelPageShown(object model, string caption) => Write("ViewModelPage", model?.GetType().FullName, caption);
        public static void LogCustomPageShown(object content, string caption) => Write("CustomPage", content?.GetType().FullName, caption);

        private static void Write(string kind, string what, string caption)
        {
            if (s_suppressed > 0 || ApplicationInfo.NoLogs)
                return;

            // Makes appends one at a time, so lines from different threads do not interleave in
            // the file.
            lock (s_lock)
            {
                // Created on every write, so the append still works if the folder was not made yet
                // or was removed.
                System.IO.Directory.CreateDirectory(ApplicationInfo.Folders.SessionDirectory);
                // A null object gives an empty what field.
                System.IO.File.AppendAllText(System.IO.Path.Combine(ApplicationInfo.Folders.SessionDirectory, "activity.txt"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {kind} {what} '{caption}'{Environment.NewLine}");
            }
        }
    }
}
