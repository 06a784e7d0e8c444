/*
 * Asks the Windows Restart Manager which processes hold a given file open and maps its records to
 * ProcessLockInfo. Each call opens a session, registers the single path, calls RmGetList once to
 * learn the count and again to fill a buffer, then ends the session. Any nonzero return code gives
 * an empty list instead of an exception.
 */
using System.Runtime.InteropServices;

namespace Foundation.Shell.Ui;

/// <summary>One process holding a file open, as the Restart Manager reports it.</summary>
public sealed class ProcessLockInfo
{
    public int ProcessId { get; init; }
    public string ProcessName { get; init; } = string.Empty;
    public ProcessLockAppType AppType { get; init; }
    /// <summary>Service short name when <see cref="AppType"/> is Service.</summary>
    public string? ServiceShortName { get; init; }
    /// <summary>Critical system process; ending it would bring the OS down.</summary>
    public bool IsCritical => AppType == ProcessLockAppType.Critical;
}

/// <summary>"Who's using this file?" through the Windows Restart Manager (rstrtmgr.dll).</summary>
public static class ProcessLockService
{
    /// <summary>
    /// Code RmGetList returns when the buffer is too small for the process list.
    /// </summary>
    private const int ERROR_MORE_DATA = 234;
    private const int CCH_RM_MAX_APP_NAME = 255;
    private const int CCH_RM_MAX_SVC_NAME = 63;

    [StructLayout(LayoutKind.Sequential)]
    private struct RM_UNIQUE_PROCESS
    {
        public int dwProcessId;
        public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct RM_PROCESS_INFO
    {
        public RM_UNIQUE_PROCESS Process;
        /// <summary>
        /// The sizes add one character for the terminating null that the fixed-length native string
        /// fields hold.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)] public string strAppName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)] public string strServiceShortName;
        public int ApplicationType;
        public uint AppStatus;
        public uint TSSessionId;
        [MarshalAs(UnmanagedType.Bool)] public bool bRestartable;
    }

    [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
    private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

    [DllImport("rstrtmgr.dll")]
    private static extern int RmEndSession(uint pSessionHandle);

    [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
    private static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames,
        uint nApplications, RM_UNIQUE_PROCESS[]? rgApplications, uint nServices, string[]? rgsServiceNames);

    [DllImport("rstrtmgr.dll")]
    private static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo,
        [In, Out] RM_PROCESS_INFO[]? rgAffectedApps, ref uint lpdwRebootReasons);

    /// <summary>The processes holding <paramref name="path"/> open; empty when none (or when the query fails).</summary>
    public static IReadOnlyList<ProcessLockInfo> GetLocks(string path)
    {
        var result = new List<ProcessLockInfo>();
        if (string.IsNullOrEmpty(path) || !OperatingSystem.IsWindows()) return result;

        // A new key for every call keeps concurrent queries in separate sessions.
        string key = Guid.NewGuid().ToString();
        // A failed start returns early, before the try, so no session is ended.
        if (RmStartSession(out uint session, 0, key) != 0) return result;
        try
        {
            if (RmRegisterResources(session, 1, new[] { path }, 0, null, 0, null) != 0) return result;

            uint needed, count = 0, reasons = 0;
            // The first call passes no buffer and a count of zero, only to learn how many entries
            // are needed.
            int rc = RmGetList(session, out needed, ref count, null, ref reasons);
            // A zero return means the list fit in an empty buffer, so no process holds the file;
            // any code other than ERROR_MORE_DATA is a failure.
            if (rc == 0 || rc != ERROR_MORE_DATA) return result;

            var infos = new RM_PROCESS_INFO[needed];
            // On input the count gives the buffer's capacity. If more processes open the file
            // between the two calls, the second call fails and the result is empty.
            count = needed;
            if (RmGetList(session, out needed, ref count, infos, ref reasons) != 0) return result;

            // After the second call, count holds the number of entries actually filled, which can
            // be fewer than were allocated.
            for (int i = 0; i < count; i++)
            {
                var info = infos[i];
                result.Add(new ProcessLockInfo
                {
                    ProcessId = info.Process.dwProcessId,
                    ProcessName = info.strAppName ?? string.Empty,
                    AppType = Enum.IsDefined(typeof(ProcessLockAppType), info.ApplicationType)
                        ? (ProcessLockAppType)info.ApplicationType
                        : ProcessLockAppType.Unknown,
                    ServiceShortName = string.IsNullOrEmpty(info.strServiceShortName) ? null : info.strServiceShortName,
                });
            }
        }
        finally
        {
            // Runs on every path after a successful start, including the early returns inside the
            // try.
            RmEndSession(session);
        }
        return result;
    }
}
