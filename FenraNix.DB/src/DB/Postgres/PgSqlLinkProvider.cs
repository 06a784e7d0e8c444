using System;
using System.Threading;
using Npgsql;
using FenraNix.Sql;

namespace FenraNix.DB.Postgres
{
    /// <summary>
    /// Creates links to a PostgreSQL database. Each thread gets its own connection, shared by all
    /// links that thread has open.
    /// </summary>
    public class PgSqlLinkProvider : IDbLinkProvider
    {
        private readonly ThreadLocal<PgSqlLinkContext> m_current = new ThreadLocal<PgSqlLinkContext>();
        private int m_activeConnectionsCount;

        public string ConnectionString { get; }
        public SqlQueryResolver QueryResolver { get; set; } = SqlQueryResolver.DefaultToStringResolver;
        public int ActiveConnectionsCount => m_activeConnectionsCount;

        public event EventHandler<DbLinkQueryExecutedEventArgs> QueryExecuted;

        /// <summary>
        /// Connects as the environment says (see CreateConnectionString).
        /// </summary>
        public PgSqlLinkProvider()
            : this(CreateConnectionString())
        {
        }
        public PgSqlLinkProvider(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// PGHOST, PGPORT, PGUSER, PGPASSWORD and PGDATABASE, each defaulting to the local test
        /// server (127.0.0.1:5432, postgres/postgres, apps_test).
        /// </summary>
        public static string CreateConnectionString()
        {
            string Env(string name, string defaultValue)
            {
                var value = Environment.GetEnvironmentVariable(name);
                return string.IsNullOrEmpty(value) ? defaultValue : value;
            }

            return new NpgsqlConnectionStringBuilder
            {
                Host = Env("PGHOST", "127.0.0.1"),
                Port = int.Parse(Env("PGPORT", "5432")),
                Username = Env("PGUSER", "postgres"),
                Password = Env("PGPASSWORD", "postgres"),
                Database = Env("PGDATABASE", "apps_test")
            }.ConnectionString;
        }

        public IDbLink CreateLink()
        {
            var context = m_current.Value;
            // A connection released from another thread is closed; this thread then opens anew.
            if (context == null || context.IsClosed)
            {
                var connection = new NpgsqlConnection(ConnectionString);
                connection.Open();
                context = new PgSqlLinkContext(this, connection);
                m_current.Value = context;
                Interlocked.Increment(ref m_activeConnectionsCount);
            }

            context.References++;
            return new PgSqlLink(context);
        }

        internal void Release(PgSqlLinkContext context)
        {
            if (--context.References > 0)
                return;

            if (m_current.Value == context)
                m_current.Value = null;
            Interlocked.Decrement(ref m_activeConnectionsCount);
            context.Close();
        }

        internal void OnQueryExecuted(PgSqlLinkContext context, DbLinkQueryExecutedEventArgs e) => QueryExecuted?.Invoke(context, e);
    }
}
