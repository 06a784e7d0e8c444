using System;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;

namespace FenraNix.DB.Postgres
{
    /// <summary>
    /// Listens on PostgreSQL channels (LISTEN/NOTIFY) over its own connection and raises
    /// Notification on its own thread for every NOTIFY received.
    /// </summary>
    public sealed class PgSqlNotifyManager : IDisposable
    {
        private readonly object m_sync = new object();
        private readonly string m_connectionString;
        private NpgsqlConnection m_connection;
        private Thread m_thread;
        private volatile bool m_disposed;

        public event EventHandler<PgSqlNotificationEventArgs> Notification;

        public PgSqlNotifyManager(string connectionString)
        {
            m_connectionString = connectionString;
        }

        public Task ListenAsync(params string[] channels)
        {
            return Task.Run(() =>
            {
                lock (m_sync)
                {
                    if (m_disposed)
                        throw new ObjectDisposedException(nameof(PgSqlNotifyManager));

                    if (m_connection == null)
                    {
                        m_connection = new NpgsqlConnection(m_connectionString);
                        m_connection.Notification += (s, e) => Notification?.Invoke(this, new PgSqlNotificationEventArgs(e.Channel, e.Payload, e.PID));
                        m_connection.Open();
                    }

                    foreach (var channel in channels)
                        using (var command = new NpgsqlCommand("LISTEN \"" + channel.Replace("\"", "\"\"") + "\"", m_connection))
                            command.ExecuteNonQuery();

                    if (m_thread == null)
                    {
                        m_thread = new Thread(WaitLoop) { IsBackground = true, Name = nameof(PgSqlNotifyManager) };
                        m_thread.Start();
                    }
                }
            });
        }

        /// <summary>
        /// Waits in short slices, so that ListenAsync and Dispose can take the connection between
        /// them. A broken connection ends the listening.
        /// </summary>
        private void WaitLoop()
        {
            try
            {
                while (!m_disposed)
                {
                    lock (m_sync)
                    {
                        if (!m_disposed)
                            m_connection.Wait(100);
                    }
                    Thread.Sleep(1);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            lock (m_sync)
            {
                if (m_disposed)
                    return;

                m_disposed = true;
                m_connection?.Dispose();
            }
        }
    }

    public class PgSqlNotificationEventArgs : EventArgs
    {
        public string Channel { get; }
        /// <summary>
        /// The payload; empty when NOTIFY sent none.
        /// </summary>
        public string Message { get; }
        /// <summary>
        /// The server process that sent the notification.
        /// </summary>
        public int ProcessId { get; }

        public PgSqlNotificationEventArgs(string channel, string message, int processId)
        {
            Channel = channel;
            Message = message;
            ProcessId = processId;
        }
    }
}
