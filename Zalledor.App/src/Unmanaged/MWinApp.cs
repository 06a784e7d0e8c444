using System;

namespace Zalledor.App.Unmanaged
{
    /// <summary>
    /// Keeps the main window's handle for the parts that open windows over it.
    /// </summary>
    public static class MWinApp
    {
        public static IntPtr MainWindowHandle { get; private set; }

        public static void SetMainWindowHandle(IntPtr handle)
        {
            MainWindowHandle = handle;
        }
    }
}
