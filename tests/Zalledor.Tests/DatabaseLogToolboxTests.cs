using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zalledor.Data.DB;
using Zalledor.UI.Forms.CommonDialogs;

namespace Zalledor.Tests
{
    /// <summary>
    /// The SQL log toolbox against the PostgreSQL of the PG* variables (as CoreTests), under Xvfb.
    /// </summary>
    public class DatabaseLogToolboxTests
    {
        [Fact]
        public void QueriesRunThroughDbManagerOnAnotherThreadAreListedNewestFirst()
        {
            string[] ok = null, failed = null;
            Exception error = null;
            // As in the platform tests, the WinForms thread stays alive until the process ends:
            // under Mono a WinForms thread that exits after making handles can crash the test host.
            var done = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                try
                {
                    DbManager.Initialize();
                    var log = new DatabaseLogToolbox();
                    Assert.NotEqual(IntPtr.Zero, log.Handle);

                    Task.Run(() => DbManager.ExecuteScalar<int>("SELECT {0}::int + 1", 41)).Wait();
                    Assert.ThrowsAny<Exception>(() => Task.Run(() => DbManager.Execute("SELECT * FROM zalledor_no_such_table")).GetAwaiter().GetResult());

                    var until = DateTime.UtcNow.AddSeconds(10);
                    while (log.Entries.Count < 2 && DateTime.UtcNow < until)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }

                    Assert.Equal(2, log.Entries.Count);
                    failed = new[] { log.Entries[0].SubItems[2].Text, log.Entries[0].SubItems[3].Text };
                    ok = new[] { log.Entries[1].SubItems[2].Text, log.Entries[1].SubItems[3].Text };
                    log.Dispose();
                }
                catch (Exception ex) { error = ex; }
                finally { CoreDb.Provider = null; }
                done.Set();
                Thread.Sleep(Timeout.Infinite);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            done.Wait();

            Assert.Null(error);
            Assert.Equal(new[] { "1", "SELECT 41::int + 1" }, ok);
            Assert.Contains("zalledor_no_such_table", failed[0]);
            Assert.Equal("SELECT * FROM zalledor_no_such_table", failed[1]);
        }
    }
}
