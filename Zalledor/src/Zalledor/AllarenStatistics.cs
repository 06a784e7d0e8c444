/*
 * Holds plain static counters for the diagnostic status. Code outside this class adds to the
 * database, notify and API totals through the public setters; this class does not lock them.
 * SetAppLoadTicks copies the database totals once to record what the load used, while the totals
 * keep growing afterwards. Background-thread figures are not stored: they are the total minus the
 * main-thread part. Memory and GUI-handle figures are read fresh on each get, and two helpers
 * format ticks and byte counts as short strings.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Zalledor
{
    /// <summary>
    /// Counters of the running program shown by the diagnostic status; the data layer adds to
    /// the database, notify and API counters.
    /// </summary>
    public static class AllarenStatistics
    {
        /// <summary>
        /// Only SetAppLoadTicks can set these, because their setters are private.
        /// </summary>
        public static long AppLoadTicks { get; private set; }
        public static long AppLoadTotalDatabaseQueryCount { get; private set; }
        public static long AppLoadTotalDatabaseQueriesTicks { get; private set; }
        public static long AppLoadTotalDatabaseMainThreadQueryCount { get; private set; }
        public static long AppLoadTotalDatabaseMainThreadQueriesTicks { get; private set; }
        public static long AppLoadTotalDatabaseBackgroundThreadsQueryCount { get; private set; }
        public static long AppLoadTotalDatabaseBackgroundThreadsQueriesTicks { get; private set; }

        /// <summary>
        /// Main-thread figures are part of the totals, which is what lets the background figures
        /// below be derived.
        /// </summary>
        public static long TotalDatabaseQueryCount { get; set; }
        public static long TotalDatabaseQueriesTicks { get; set; }
        public static long TotalDatabaseQueriesRows { get; set; }
        public static long TotalDatabaseMainThreadQueryCount { get; set; }
        public static long TotalDatabaseMainThreadQueriesTicks { get; set; }
        public static long TotalDatabaseMainThreadQueriesRows { get; set; }
        /// <summary>
        /// For example, 120 queries in all with 80 on the main thread gives 40 on background
        /// threads.
        /// </summary>
        public static long TotalDatabaseBackgroundThreadsQueryCount => TotalDatabaseQueryCount - TotalDatabaseMainThreadQueryCount;
        public static long TotalDatabaseBackgroundThreadsQueriesTicks => TotalDatabaseQueriesTicks - TotalDatabaseMainThreadQueriesTicks;
        public static long TotalDatabaseBackgroundThreadsQueriesRows => TotalDatabaseQueriesRows - TotalDatabaseMainThreadQueriesRows;
        public static long TotalDatabaseGlobalNotifyReceived { get; set; }
        public static long TotalDatabaseTransactionNotifyReceived { get; set; }

        public static long TotalApiRemoteQueryCount { get; set; }
        public static long TotalApiRemoteQueryTicks { get; set; }
        /// <summary>
        /// With no queries the result is zero instead of a division by zero. The division is
        /// integer, so for example 1,000,005 ticks over 10 queries gives 100,000 ticks, which is 10
        /// ms.
        /// </summary>
        public static TimeSpan AverageApiRemoteQueryTime => TimeSpan.FromTicks(TotalApiRemoteQueryCount == 0 ? 0 : TotalApiRemoteQueryTicks / TotalApiRemoteQueryCount);

        public static long NotifyThreadSerialNo { get; set; }
        public static bool NotifyThreadIsConnected { get; set; }
        public static DateTime? NotifyThreadLastConnectDate { get; set; }

        public static long DTObjectsCount { get; set; }
        public static long DTRecordsCount { get; set; }
        public static long DTTotalObjectsCount { get; set; }

        /// <summary>
        /// How long the last window took to create.
        /// </summary>
        public static TimeSpan LastWindowCreationTime { get; set; }
        public static long CustomCounter { get; set; }

        /// <summary>
        /// The process's private bytes. Each read makes a new Process object and disposes it.
        /// </summary>
        public static long CurrentMemoryUsage
        {
            get
            {
                using (var process = Process.GetCurrentProcess())
                    return process.PrivateMemorySize64;
            }
        }
        /// <summary>
        /// Passing false does not force a collection, so objects that are unreachable but not yet
        /// collected are counted.
        /// </summary>
        public static long CurrentManagedMemoryUsage => GC.GetTotalMemory(false);
        /// <summary>
        /// Flags 0 and 1 ask Win32 GetGuiResources for the GDI object count and the USER object
        /// count.
        /// </summary>
        public static long CurrentGdiCount => GetGuiResources(0);
        public static long CurrentUserObjectCount => GetGuiResources(1);

        /// <summary>
        /// Records the load time and takes the database counters so far as the load's.
        /// </summary>
        public static void SetAppLoadTicks(long ticks)
        {
            AppLoadTicks = ticks;
            // This is a snapshot at the time of the call: queries counted before it belong to the
            // load, and later ones do not.
            AppLoadTotalDatabaseQueryCount = TotalDatabaseQueryCount;
            AppLoadTotalDatabaseQueriesTicks = TotalDatabaseQueriesTicks;
            AppLoadTotalDatabaseMainThreadQueryCount = TotalDatabaseMainThreadQueryCount;
            AppLoadTotalDatabaseMainThreadQueriesTicks = TotalDatabaseMainThreadQueriesTicks;
            // These values are read from the derived properties, so they are total minus main
            // thread at this same moment.
            AppLoadTotalDatabaseBackgroundThreadsQueryCount = TotalDatabaseBackgroundThreadsQueryCount;
            AppLoadTotalDatabaseBackgroundThreadsQueriesTicks = TotalDatabaseBackgroundThreadsQueriesTicks;
        }

        /// <summary>
        /// e.g. "850 ms", "1.25 s".
        /// </summary>
        public static string GetTimeString(long ticks)
        {
            // Dividing as a double keeps fractions. 8,500,000 ticks is 850 ms and gives "850 ms";
            // 12,500,000 ticks gives "1.25 s". At 999.6 ms the unrounded test chooses ms, so the
            // text is "1000 ms".
            var ms = ticks / (double)TimeSpan.TicksPerMillisecond;
            return ms < 1000 ? $"{ms:0} ms" : $"{ms / 1000:0.00} s";
        }

        /// <summary>
        /// e.g. "512 KB", "12.3 MB".
        /// </summary>
        public static string GetMemoryString(long bytes)
        {
            // Units are binary and the text uses the current culture's decimal separator. For
            // example, 524,288 bytes gives "512 KB" and 12,897,485 bytes gives "12.3 MB".
            if (bytes < 1024 * 1024)
                return $"{bytes / 1024.0:0} KB";
            if (bytes < 1024L * 1024 * 1024)
                return $"{bytes / (1024.0 * 1024):0.0} MB";
            return $"{bytes / (1024.0 * 1024 * 1024):0.00} GB";
        }

        /// <summary>
        /// This is a P/Invoke into user32, so it only works on Windows.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

        /// <summary>
        /// Passes the current process's handle and disposes the Process object after the call.
        /// </summary>
        private static long GetGuiResources(int flags)
        {
            using (var process = Process.GetCurrentProcess())
                return GetGuiResources(process.Handle, flags);
        }
    }
}
