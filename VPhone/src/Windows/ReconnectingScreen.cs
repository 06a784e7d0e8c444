/*
 * Keeps one status window open while the database manager retries its connection.
 * RegisterOnDbManager hooks the static handlers. Each Reconnecting event marks the database lost
 * and, on the dispatcher, creates the window when none exists and updates its text. Reconnected
 * marks the database connected and closes and forgets the window.
 */
using System;
using System.Windows;
using VPhone.Data;

namespace VPhone.Windows
{
    /// <summary>
    /// Shows, while the database connection is being made again, which attempt is running; the
    /// window closes once the connection is back.
    /// </summary>
    internal sealed class ReconnectingScreen : Window
    {
        /// <summary>
        /// The window shared by both handlers; null while none is showing.
        /// </summary>
        private static ReconnectingScreen s_instance;

        private readonly System.Windows.Controls.TextBlock m_status = new System.Windows.Controls.TextBlock { Margin = new Thickness(16) };

        private ReconnectingScreen()
        {
            Title = $"{ApplicationInfo.ProductName} - Łączenie z bazą danych ...";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;
            Content = m_status;
        }

        public static void RegisterOnDbManager()
        {
            DbManager.Reconnecting += DbManager_Reconnecting;
            DbManager.Reconnected += DbManager_Reconnected;
        }

        private static void DbManager_Reconnecting(object sender, Zalledor.Data.DB.DbLinkReconnectEventArgs e)
        {
            Program.DatabaseStatus = DatabaseStatus.Lost;
            // The status changes even when there is no dispatcher; the window work is then
            // skipped.
            Program.CurrentDispatcher?.BeginInvoke(new Action(() =>
            {
                if (s_instance == null)
                {
                    s_instance = new ReconnectingScreen();
                    s_instance.Show();
                }
                // Attempt 0 with 4.7 s to wait shows "Próba 1: 4s".
                s_instance.m_status.Text = $"Próba {e.ReconnectAttempt + 1}: {(int)e.TimeToNextReconnect.TotalSeconds}s";
            }));
        }

        private static void DbManager_Reconnected(object sender, EventArgs e)
        {
            Program.DatabaseStatus = DatabaseStatus.Connected;
            Program.CurrentDispatcher?.BeginInvoke(new Action(() =>
            {
                s_instance?.Close();
                // Cleared so that the next loss creates a new window, because a closed WPF window
                // cannot be shown again.
                s_instance = null;
            }));
        }
    }
}
