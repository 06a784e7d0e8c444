/*
 * Runs the WPF application loop and releases shared resources when it ends. When the application
 * starts, the database notification handler is attached, the VoIP or chat work permitted by the
 * user's rights starts in the background, the main window is stored and an optional start page is
 * opened. Another helper restores the windows of other running instances.
 */
using System.Diagnostics;
using System.Windows;
using FenraNix.DB.Postgres;
using VPhone.Data;
using VPhone.Framework;
using VPhone.Framework.Runtime;
using VPhone.Logic.Media;
using VPhone.Settings;
using VPhone.Windows;

namespace VPhone {
    partial class Program {
        public static IMainWindow MainWindow { get; private set; }

        private static void MainInner() {
            try {
                var app = new App();
                app.InitializeComponent();
                app.Startup += MainInner_Startup;
                app.Run();
            }
            finally {
                try {
                    DbManager.NotifyManager.Dispose();
                }
                catch { }
                try {
                    if (Voip != null) {
                        Voip.Dispose();
                        Voip = null;
                    }
                }
                catch { }
                try {
                    MediaManager.Default.Dispose();
                }
                catch { }
                try {
                    ApplicationSettings.SaveSettings();
                }
                catch { }
            }
        }
        private static void MainInner_Startup(object sender, StartupEventArgs e) {
            // Attached here rather than during database setup, so notifications are handled only
            // once the application is running.
            DbManager.NotifyManager.Notification += NotifyManager_Notification;

            if (CanAccessVoip)
                LoginVoipOnBackground();
            // Without chat the employee list is still loaded, with the first argument set to true
            // instead of false.
            if (CanAccessChat)
                LoadChatOnBackground();
            else
                LoadAllarenDataOnBackground();

            MainWindow = (IMainWindow)((App)sender).MainWindow;

            if (ApplicationInfo.StartView != null)
                MainWindow.GoToPage(ApplicationInfo.StartView.Value, null);
        }

        /// <summary>
        /// Restores every window of each other process named "vphone", skipping the current
        /// process.
        /// </summary>
        private static void FindCurrentProcessAndRestoreMainWindow() {
            var currentProcess = Process.GetCurrentProcess();

            foreach (var p in Process.GetProcessesByName("vphone")) {
                if (p.Id == currentProcess.Id)
                    continue;

                foreach (var hWnd in Win32Native.EnumerateProcessWindowHandles(p))
                    Win32Native.Restore(hWnd);
            }
        }
    }
}
