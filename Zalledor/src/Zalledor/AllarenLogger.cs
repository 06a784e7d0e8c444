/*
 * Builds and writes the program's log lines. An entry holds a type, the time it was created and an
 * ordered list of key/value arguments. It is made either directly from a type or through
 * AllarenLogBuilder, which collects the arguments before it creates or commits. Log turns each
 * entry into a single line and appends it to log.txt in the session folder. All writes from this
 * class go through one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Zalledor
{
    /// <summary>
    /// The program's log: each entry is a line in log.txt of the session folder (none with
    /// -nologs).
    /// </summary>
    public static class AllarenLogger
    {
        /// <summary>
        /// One lock for every append made through this class, so lines written from different
        /// threads at the same moment cannot interleave.
        /// </summary>
        private static readonly object s_lock = new object();

        /// <summary>
        /// Detailed diagnostic entries are written too.
        /// </summary>
        public static bool DetailedDiagnosticEnabled { get; set; }

        public static AllarenLogBuilder BuildLog(AllarenStandardLog log) => new AllarenLogBuilder(log);

        /// <summary>
        /// An entry with no arguments; AllarenLog replaces the null with an empty array.
        /// </summary>
        public static void Log(AllarenStandardLog log) => Log(new AllarenLog(log, null));

        public static void Log(AllarenLog log)
        {
            // Checked on each call, so entries written before SetNoLogs was called stay on disk.
            if (ApplicationInfo.NoLogs)
                return;

            lock (s_lock)
            {
                // The session folder is created on the first write of a run; the call returns at
                // once when it already exists.
                Directory.CreateDirectory(ApplicationInfo.Folders.SessionDirectory);
                // The line is AllarenLog.ToString: time to the millisecond, the type, then "
                // Key=Value" for each argument.
                File.AppendAllText(Path.Combine(ApplicationInfo.Folders.SessionDirectory, "log.txt"), log + Environment.NewLine, Encoding.UTF8);
            }
        }
    }

    public enum AllarenStandardLog
    {
        AllarenStarted,
        AllarenStopped,
        AllarenClosed
    }

    public enum AllarenStandardLogArgument
    {
        AppStartTime,
        Ip,
        Version
    }

    public class AllarenLog
    {
        /// <summary>
        /// Set when the entry is constructed, so a builder's entry takes its time at Create, not at
        /// BuildLog.
        /// </summary>
        public DateTime Time { get; } = DateTime.Now;
        public AllarenStandardLog Type { get; }
        public IReadOnlyList<KeyValuePair<AllarenStandardLogArgument, string>> Arguments { get; }

        public AllarenLog(AllarenStandardLog type, IReadOnlyList<KeyValuePair<AllarenStandardLogArgument, string>> arguments)
        {
            Type = type;
            // An empty list stands for null so that ToString and callers need no null check.
            Arguments = arguments ?? new KeyValuePair<AllarenStandardLogArgument, string>[0];
        }

        /// <summary>
        /// For AllarenStopped with the arguments (Ip, "x") and (Version, "y"), the text after the
        /// time is "AllarenStopped Ip=x Version=y". Values are written as given, with no quoting.
        /// </summary>
        public override string ToString() =>
            $"{Time:yyyy-MM-dd HH:mm:ss.fff} {Type}" + string.Concat(Arguments.Select(x => $" {x.Key}={x.Value}"));
    }

    public class AllarenLogBuilder
    {
        private readonly AllarenStandardLog m_type;
        /// <summary>
        /// Arguments are kept in call order, and the same key may appear more than once.
        /// </summary>
        private readonly List<KeyValuePair<AllarenStandardLogArgument, string>> m_arguments = new List<KeyValuePair<AllarenStandardLogArgument, string>>();

        internal AllarenLogBuilder(AllarenStandardLog type) => m_type = type;

        public AllarenLogBuilder Argument(AllarenStandardLogArgument argument, string value)
        {
            m_arguments.Add(new KeyValuePair<AllarenStandardLogArgument, string>(argument, value));
            // Returning the builder allows chaining: BuildLog(type).Argument(a, v).Argument(b,
            // w).Commit().
            return this;
        }

        /// <summary>
        /// ToArray takes a copy, so Argument calls after Create do not change an entry already
        /// made.
        /// </summary>
        public AllarenLog Create() => new AllarenLog(m_type, m_arguments.ToArray());

        /// <summary>
        /// Creates the entry and writes it.
        /// </summary>
        public void Commit() => AllarenLogger.Log(Create());
    }

    /// <summary>
    /// The log entries gathered while an operation ran; an exception of that operation carries
    /// it.
    /// </summary>
    public class AllarenLogScope
    {
        public IList<AllarenLog> Logs { get; } = new List<AllarenLog>();
    }
}
