using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Npgsql;
using Xunit;
using Zalledor.Data.DB;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The reconnect screen of the started app: shown while its database connection is lost.
    /// </summary>
    [Collection("App")]
    public class ReconnectTests
    {
        private readonly StartedApp m_app;

        public ReconnectTests(StartedApp app) => m_app = app;

        [Fact]
        public void ALostConnection_ShowsTheReconnectScreen_UntilItIsBack()
        {
            // The server drops the connection of the app's thread: its next query waits on the
            // reconnect screen (on a thread of its own: the app's is held) and runs once connected
            // again, and the screen goes.
            var result = 0;
            var query = m_app.Begin(() =>
            {
                using (var link = DbManager.CreateLink())
                {
                    var pid = link.ExecuteScalar<int>("SELECT pg_backend_pid()");
                    using (var connection = new NpgsqlConnection(m_app.Database.ConnectionString))
                    using (var command = new NpgsqlCommand("SELECT pg_terminate_backend(@pid)", connection))
                    {
                        connection.Open();
                        command.Parameters.AddWithValue("pid", pid);
                        command.ExecuteScalar();
                    }
                    result = link.ExecuteScalar<int>("SELECT 7");
                }
            });
            Form screen = null;
            StartedApp.WaitFor(() => (screen = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Name == "ReconnectingScreen")) != null, "the reconnect screen", 20);
            Assert.EndsWith("Łączenie z bazą danych ...", screen.Text);
            Assert.Contains(screen.Controls.Cast<Control>(), x => x.Text.StartsWith("Utracono połączenie z bazą danych."));
            StartedApp.WaitFor(() => query.IsCompleted, "the query", 30);
            Assert.Equal(7, result);
            // Closed, its thread leaves its loop and disposes it.
            StartedApp.WaitFor(() => screen.IsDisposed, "the reconnect screen to go", 10);

            // The link back before the screen's thread has shown it: the screen does not stay.
            Raise("OnReconnecting", new DbLinkReconnectEventArgs(0, TimeSpan.FromSeconds(1)));
            Raise("OnReconnected");
            Assert.False(SpinWait.SpinUntil(() => Application.OpenForms.Cast<Form>().Any(x => x.Name == "ReconnectingScreen"), 3000));
        }

        private static void Raise(string name, params object[] args) =>
            typeof(DbManager).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
    }
}
