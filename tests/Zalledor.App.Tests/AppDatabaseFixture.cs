using System;
using FenraNix.DB.Postgres;
using Npgsql;
using Xunit;
using Zalledor.Data.DB;

// The command tests set the app's static context (DbManager, AllarenAppContext) in this process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalledor.App.Tests
{
    /// <summary>
    /// A database of its own made by the create_db path, the app's DbManager pointed at it; dropped
    /// afterwards.
    /// </summary>
    public sealed class AppDatabaseFixture : IDisposable
    {
        public string ConnectionString { get; }
        public string Name { get; } = "app_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public AppDatabaseFixture()
        {
            ConnectionString = new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString()) { Database = Name }.ConnectionString;
            DbVersionManager.CreateDatabaseStructure(ConnectionString, true);
            DbManager.Initialize(ConnectionString);
        }

        public void Dispose()
        {
            DbManager.NotifyManager.Dispose();
            NpgsqlConnection.ClearAllPools();
            var builder = new NpgsqlConnectionStringBuilder(ConnectionString) { Database = "postgres", Pooling = false };
            using (var link = new PgSqlLinkProvider(builder.ConnectionString).CreateLink())
                link.ExecuteNonQuery("DROP DATABASE IF EXISTS \"" + Name + "\" WITH (FORCE)");
        }
    }
}
