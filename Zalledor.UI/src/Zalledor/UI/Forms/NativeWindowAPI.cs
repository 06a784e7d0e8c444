/*
 * Thin wrappers over user32 window functions. One reads which window holds the keyboard focus on
 * the foreground thread, one reads a window's class name, and one restores and activates a window.
 * Failures come back as zero, null or false.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalledor.UI.Forms
{
    /// <summary>
    /// Windows calls on window handles of any thread or process.
    /// </summary>
    public static class NativeWindowAPI
    {
        /// <summary>
        /// The Win32 ShowWindow command that restores a minimized window to its previous size and
        /// position.
        /// </summary>
        private const int SW_RESTORE = 9;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct GUITHREADINFO
        {
            public int cbSize;
            public int flags;
            public IntPtr hwndActive;
            public IntPtr hwndFocus;
            public IntPtr hwndCapture;
            public IntPtr hwndMenuOwner;
            public IntPtr hwndMoveSize;
            public IntPtr hwndCaret;
            public RECT rcCaret;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetGUIThreadInfo(uint idThread, ref GUITHREADINFO lpgui);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The control that has the keyboard focus on the foreground thread, or zero.
        /// </summary>
        public static IntPtr GetFocusControlHandle()
        {
            // cbSize must hold the structure's size before the call. Thread id 0 asks for the
            // foreground thread, and a failed call yields zero.
            var info = new GUITHREADINFO { cbSize = Marshal.SizeOf(typeof(GUITHREADINFO)) };
            return GetGUIThreadInfo(0, ref info) ? info.hwndFocus : IntPtr.Zero;
        }
        public static string GetWindowClassName(this IntPtr hWnd)
        {
            var name = new StringBuilder(256);
            // The buffer takes up to 255 characters plus the terminator. A return of zero means
            // failure, which is reported as null.
            return GetClassName(hWnd, name, name.Capacity) > 0 ? name.ToString() : null;
        }
        /// <summary>
        /// Restores the window if it is minimized and brings it to the front.
        /// </summary>
        public static bool BringToForeground(IntPtr hWnd)
        {
            if (IsIconic(hWnd))
                ShowWindow(hWnd, SW_RESTORE);
            // Windows may refuse to change the foreground window, and then false is returned even
            // after the restore.
            return SetForegroundWindow(hWnd);
        }
    }
}
