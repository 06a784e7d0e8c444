/*
 * Sets up the plug-in composition and a separate PostgreSQL database for the plug-in tests.
 * PluginHost builds a single catalog on first use. The catalog holds the plug-ins that
 * AllarenPluginManager loads plus the test assembly, and it is installed as
 * ApplicationComponentManager.Manager. PluginsDatabaseFixture creates a uniquely named database
 * and points DbManager at it. It then sets the current user and company to 1 and composes. Dispose
 * drops that database again.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using FenraNix.ComponentModel.Composition;
using Npgsql;
using FenraNix.DB.Postgres;
using Zalledor.Data.DB;
using Zalledor.Data.DB.ServiceMode;
using Zalledor.Plugins;

namespace Zalledor.Plugins.Tests
{
    // The app's part: its plug-in manager loads the plug-ins from the program (test) folder.
    public static class PluginHost
    {
        /// <summary>
        /// Lazy uses its default thread-safe mode, so the factory runs at most once per process
        /// even with concurrent callers. Later Compose calls return the same catalog and leave the
        /// installed manager as it is.
        /// </summary>
        private static readonly Lazy<AggregateCatalog> s_catalog = new Lazy<AggregateCatalog>(() =>
        {
            var catalog = new AggregateCatalog();
            AllarenPluginManager.LoadPlugins(catalog);
            // The test assembly's own exports are added after the loaded plug-ins, so its parts
            // are composed alongside them.
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(PluginHost).Assembly));
            ApplicationComponentManager.Manager = new ExportComponentManager(catalog);
            return catalog;
        });

        /// <summary>
        /// The discard only reads Value, which triggers the one-time build.
        /// </summary>
        public static void Compose() => _ = s_catalog.Value;
    }

    // A database of its own by the create_db path; the administrator of company 1 logged in.
    public sealed class PluginsDatabaseFixture : IDisposable
    {
        /// <summary>
        /// The name is the prefix plus the first 12 hex digits of a dashless GUID, giving 29
        /// lower-case characters. That fits the identifier length limit and can be quoted as is in
        /// the DROP statement.
        /// </summary>
        private readonly string m_name = "zalledor_plugins_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public PluginsDatabaseFixture()
        {
            // Only the database name changes. Host, user and password come from the default
            // connection string.
            var connectionString = new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString()) { Database = m_name }.ConnectionString;
            DbVersionManager.CreateDatabaseStructure(connectionString, true);
            DbManager.Initialize(connectionString);
            AllarenAppContext.UserID = 1;
            AllarenAppContext.CompanyID = 1;
            PluginHost.Compose();
        }

        public void Dispose()
        {
            // Notifications are stopped and the pools are cleared first, so no pooled connection
            // of this process is still open on the database being dropped.
            DbManager.NotifyManager.Dispose();
            NpgsqlConnection.ClearAllPools();
            // This connects to the postgres database, because a database cannot be dropped from a
            // session connected to it. Pooling is off so this connection is not kept afterwards.
            var builder = new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString()) { Database = "postgres", Pooling = false };
            using (var link = new PgSqlLinkProvider(builder.ConnectionString).CreateLink())
                link.ExecuteNonQuery("DROP DATABASE IF EXISTS \"" + m_name + "\" WITH (FORCE)");
        }
    }
}
