/*
 * Wraps the PostgreSQL link provider so that links opened on one thread share one underlying
 * connection. The connection sits in a per-thread Holder with a count of open wrappers and is
 * closed when the last wrapper is disposed. Every query passes through Run, which records it in
 * DbManager's list of running queries. On a lost connection, Run has Reconnect swap the Holder's
 * link and retries once, and because the Holder is shared, all open wrappers on that thread move
 * to the new connection together.
 */
using System;
using System.Threading;
using FenraNix.DB;
using FenraNix.DB.Postgres;
using FenraNix.Sql;
using Npgsql;

namespace Zalledor.Data.DB
{
    /// <summary>
    /// The program's links: each thread holds one link of the PostgreSQL provider for as long as
    /// it has links open. A query that finds the connection dropped waits for the database to come
    /// back (DbManager raises Reconnecting before each attempt and Reconnected after it), then runs
    /// again on the new connection; inside a transaction the error is thrown once reconnected.
    /// </summary>
    internal sealed class AllarenDbLinkProvider : IDbLinkProvider
    {
        /// <summary>
        /// Per-thread slot, so nested CreateLink calls on one thread reuse a connection. Example:
        /// open A (References 1), open B (2), dispose B (1), dispose A (0, inner link closed, slot
        /// cleared).
        /// </summary>
        private readonly ThreadLocal<Holder> m_current = new ThreadLocal<Holder>();

        public PgSqlLinkProvider Inner { get; }
        public SqlQueryResolver QueryResolver => Inner.QueryResolver;
        public int ActiveConnectionsCount => Inner.ActiveConnectionsCount;

        /// <summary>
        /// Subscriptions go straight to the inner provider's event, so this class adds no extra
        /// raising of its own.
        /// </summary>
        public event EventHandler<DbLinkQueryExecutedEventArgs> QueryExecuted
        {
            add => Inner.QueryExecuted += value;
            remove => Inner.QueryExecuted -= value;
        }

        public AllarenDbLinkProvider(string connectionString)
        {
            Inner = new PgSqlLinkProvider(connectionString);
        }

        public IDbLink CreateLink()
        {
            var holder = m_current.Value;
            if (holder == null)
            {
                holder = new Holder { Link = Inner.CreateLink() };
                m_current.Value = holder;
            }

            // Counted before the wrapper exists; each wrapper's Dispose undoes exactly one
            // increment through Release.
            holder.References++;
            return new AllarenDbLink(this, holder);
        }

        private void Release(Holder holder)
        {
            if (--holder.References > 0)
                return;

            // Clearing the slot first makes the next CreateLink on this thread open a fresh
            // connection rather than reuse the disposed one.
            m_current.Value = null;
            holder.Link?.Dispose();
        }

        internal static bool IsConnectionLost(Exception ex)
        {
            // SQLSTATE class 08 is connection exceptions and 57P covers operator intervention such
            // as admin shutdown. Any other server error returns false here even though
            // PostgresException is itself an NpgsqlException.
            if (ex is PostgresException pg)
                return pg.SqlState.StartsWith("08") || pg.SqlState.StartsWith("57P");
            return ex is NpgsqlException || ex is ObjectDisposedException;
        }

        /// <summary>
        /// Drops the broken connection and opens a new one, attempt after attempt.
        /// </summary>
        private void Reconnect(Holder holder)
        {
            try
            {
                holder.Link?.Dispose();
            }
            catch
            {
                // the connection is already gone
            }
            // Left null while retrying, so nothing can run on the dead connection in the meantime.
            holder.Link = null;

            for (var attempt = 0; ; attempt++)
            {
                // Attempt 0 waits 1 s, attempt 4 waits 5 s, attempt 12 waits 10 s.
                var delay = DbManager.GetReconnectDelay(attempt);
                DbManager.OnReconnecting(new DbLinkReconnectEventArgs(attempt, delay));
                Thread.Sleep(delay);
                IDbLink link = null;
                try
                {
                    link = Inner.CreateLink();
                    // Proves the new connection answers before it is handed to the shared Holder.
                    // Errors other than connection loss or socket failure leave this loop and
                    // propagate.
                    link.Execute("SELECT 1");
                    holder.Link = link;
                    break;
                }
                catch (Exception ex) when (IsConnectionLost(ex) || ex is System.Net.Sockets.SocketException)
                {
                    // The failed link is let go, so that the next attempt opens a new connection.
                    try
                    {
                        link?.Dispose();
                    }
                    catch
                    {
                        // the connection is already gone
                    }
                }
            }

            DbManager.OnReconnected();
        }

        private sealed class Holder
        {
            public IDbLink Link;
            public int References;
        }

        private sealed class AllarenDbLink : IDbLink
        {
            private readonly AllarenDbLinkProvider m_provider;
            private readonly Holder m_holder;
            private readonly System.Collections.Generic.List<Query> m_delayed = new System.Collections.Generic.List<Query>();
            private bool m_disposed;

            public AllarenDbLink(AllarenDbLinkProvider provider, Holder holder)
            {
                m_provider = provider;
                m_holder = holder;
            }

            public IDbLinkContext ConnectionContext => m_holder.Link.ConnectionContext;

            private T Run<T>(object query, Func<IDbLink, T> run)
            {
                if (m_disposed)
                    throw new ObjectDisposedException(nameof(IDbLink));

                var entry = DbManager.OnQueryStarting(query);
                try
                {
                    try
                    {
                        return run(m_holder.Link);
                    }
                    catch (Exception ex) when (IsConnectionLost(ex))
                    {
                        // Read before Reconnect replaces the link, since afterwards the
                        // transaction's connection is gone.
                        var inTransaction = m_holder.Link?.ConnectionContext.TransactionContext != null;
                        m_provider.Reconnect(m_holder);
                        // A transaction cannot be resumed on a new connection, so the caller gets
                        // the original error once the database is back.
                        if (inTransaction)
                            throw;
                        // A single retry, and a second connection loss propagates to the caller.
                        // The query is still recorded under the same running-query entry.
                        return run(m_holder.Link);
                    }
                }
                finally
                {
                    // Runs on success and on failure, so a query is never left listed as running.
                    DbManager.OnQueryFinished(entry);
                }
            }

            public QueryResult Execute(object query) => Run(query, x => x.Execute(query));
            public QueryResult Execute(string query, params object[] args) => Run(query, x => x.Execute(query, args));
            public int ExecuteNonQuery(string query, params object[] args) => Run(query, x => x.ExecuteNonQuery(query, args));
            public T ExecuteScalar<T>(string query, params object[] args) => Run(query, x => x.ExecuteScalar<T>(query, args));
            public void DelayedBatchExecute(string query, params object[] args) => m_delayed.Add(new Query(query, args));
            public void Force()
            {
                // Each query is removed before it runs, so if one throws, the later ones stay
                // queued in order.
                while (m_delayed.Count > 0)
                {
                    var query = m_delayed[0];
                    m_delayed.RemoveAt(0);
                    Execute(query);
                }
            }
            /// <summary>
            /// Goes straight to the current link, without Run's reconnect handling or running-query
            /// tracking.
            /// </summary>
            public IDbLinkTransaction Begin() => m_holder.Link.Begin();
            public DbSchema GetSchemaModel() => m_holder.Link.GetSchemaModel();

            public void Dispose()
            {
                if (m_disposed)
                    return;

                // Queued batch queries run before release. The finally block still marks the
                // wrapper disposed and drops its reference if one of them throws.
                try
                {
                    Force();
                }
                finally
                {
                    m_disposed = true;
                    m_provider.Release(m_holder);
                }
            }
        }
    }
}
