using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using Zalledor.App.Commands.Diagnostics;
using Zalledor.Data.DB;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Diagnostics commands' jobs that need no window, against the PostgreSQL of the PG*
    /// variables.
    /// </summary>
    public class DiagnosticsTests
    {
        [Fact]
        public void LogDatabaseTransactionsToFile_WritesEachTransactionsSqlToItsOwnFile()
        {
            var directory = Path.Combine(Path.GetTempPath(), "sqllogs_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            // The switch the command's Start and Stop turn (its folder is given here, not read from
            // the settings table).
            var logger = typeof(LogDatabaseTransactionsToFileCommand).GetNestedType("FileLoger", BindingFlags.NonPublic);
            logger.GetField("_directory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, directory);
            var enabled = logger.GetProperty("Enabled", BindingFlags.Public | BindingFlags.Static);
            DbManager.Initialize();
            try
            {
                enabled.SetValue(null, true);
                DbManager.ExecuteScalar<int>("SELECT 1");
                using (var link = DbManager.CreateLink())
                using (var transaction = link.Begin())
                {
                    Assert.Equal(42, link.ExecuteScalar<int>("SELECT {0}::int + 1", 41));
                    transaction.Commit();
                }
            }
            finally
            {
                enabled.SetValue(null, false);
            }

            var file = Assert.Single(Directory.GetFiles(directory, "*.sql"));
            var lines = File.ReadAllLines(file);
            Directory.Delete(directory, true);
            Assert.Equal(new[] { "BEGIN", ";" }, lines.Take(2));
            Assert.Equal("SELECT 41::int + 1", lines[2]);
            Assert.StartsWith("; -- Idle: ", lines[3]);
            Assert.Contains(", Rows: 1", lines[3]);
            Assert.Equal("Committed;", lines[4]);
        }
    }
}
