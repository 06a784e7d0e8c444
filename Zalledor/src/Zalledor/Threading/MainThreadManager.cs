using System.Threading;

namespace Zalledor.Threading
{
    /// <summary>
    /// Remembers the thread that runs the UI.
    /// </summary>
    public static class MainThreadManager
    {
        public static Thread MainThread { get; private set; }

        public static void SetMainThreadDispatcher()
        {
            MainThread = Thread.CurrentThread;
        }
    }
}
