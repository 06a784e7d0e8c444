using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Foundation.Shell.Engine.Internal;

/// <summary>Moves a file or directory to the Windows Recycle Bin (shell SHFileOperation, no UI).</summary>
[SupportedOSPlatform("windows")]
internal static class WindowsRecycleBin
{
    private const uint FO_DELETE = 0x0003;
    private const ushort FOF_SILENT = 0x0004;
    private const ushort FOF_NOCONFIRMATION = 0x0010;
    private const ushort FOF_ALLOWUNDO = 0x0040;
    private const ushort FOF_NOERRORUI = 0x0400;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct SHFILEOPSTRUCT
    {
        public IntPtr hwnd;
        public uint wFunc;
        public string pFrom;
        public string? pTo;
        public ushort fFlags;
        public int fAnyOperationsAborted;
        public IntPtr hNameMappings;
        public string? lpszProgressTitle;
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

    /// <summary>Throws <see cref="IOException"/> when the shell refuses or the user aborts.</summary>
    public static void SendToRecycleBin(string path)
    {
        var op = new SHFILEOPSTRUCT
        {
            wFunc = FO_DELETE,
            // The source list is double-null terminated.
            pFrom = Path.GetFullPath(path) + "\0\0",
            fFlags = FOF_ALLOWUNDO | FOF_NOCONFIRMATION | FOF_SILENT | FOF_NOERRORUI,
        };
        var rc = SHFileOperation(ref op);
        if (rc != 0)
            throw new IOException($"Recycle bin delete failed for {path} (code 0x{rc:X}).");
        if (op.fAnyOperationsAborted != 0)
            throw new IOException($"Recycle bin delete aborted for {path}.");
    }
}
