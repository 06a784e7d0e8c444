/*
 * Holds one open Npgsql connection and at most one transaction, shared by every link that
 * references this context. Running commands and starting or ending transactions are serialised by
 * locking on the context object. Run resolves a query object to text and parameters, executes it
 * inside the current transaction, and reports the elapsed time and either the row count or the
 * error to the provider. Begin opens the transaction on its first call and creates a numbered
 * savepoint on each nested call; each returned handle ends its own level once. Close rolls back a
 * still open transaction and then disposes the connection, after which Run throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Npgsql;

namespace FenraNix.DB.Postgres
{
    /// <summary>
    /// One PostgreSQL connection with its open transaction; queries of all its links run here,
    /// one at a time.
    /// </summary>
    public class PgSqlLinkContext : IDbLinkContext
    {
        private readonly NpgsqlConnection m_connection;
        private NpgsqlTransaction m_transaction;
        /// <summary>
        /// Source of savepoint names. It is reset to 0 when the transaction ends, so names start
        /// again at "sp_1" in the next transaction.
        /// </summary>
        private int m_savepoints;

        /// <summary>
        /// Number of links sharing this context, kept by the provider's CreateLink and Release;
        /// Release closes the context when it reaches 0.
        /// </summary>
        internal int References { get; set; }
        internal bool IsClosed { get; private set; }

        public IDictionary<string, object> Bag { get; } = new Dictionary<string, object>();
        public PgSqlLinkProvider Provider { get; }
        IDbLinkProvider IDbLinkContext.Provider => Provider;
        public DbLinkTransactionContext TransactionContext { get; private set; }
        /// <summary>
        /// The server process of the connection.
        /// </summary>
        public int? ProcessId => IsClosed ? (int?)null : m_connection.ProcessID;

        internal PgSqlLinkContext(PgSqlLinkProvider provider, NpgsqlConnection connection)
        {
            Provider = provider;
            m_connection = connection;
        }

        /// <summary>
        /// Runs the query and raises the provider's QueryExecuted, also when it fails.
        /// </summary>
        internal T Run<T>(object query, Func<NpgsqlCommand, T> run, Func<T, int> rowCount)
        {
            // The query is resolved outside the try, so a resolver failure raises no QueryExecuted
            // event. The stopwatch starts before the lock, so the elapsed time includes waiting
            // for other links' queries.
            var q = Provider.QueryResolver.GetQuery(query);
            var stopwatch = Stopwatch.StartNew();
            try
            {
                T result;
                // One connection runs one command at a time, so links on different threads that
                // share this context wait here for each other.
                lock (this)
                {
                    if (IsClosed)
                        throw new ObjectDisposedException(nameof(PgSqlLinkContext));

                    using (var command = new NpgsqlCommand(q.Text, m_connection, m_transaction))
                    {
                        foreach (var parameter in q.Parameters)
                            command.Parameters.AddWithValue(parameter.Name.TrimStart('@', ':'), Logic.SqlText.ToDbValue(parameter.Value));
                        result = run(command);
                    }
                }
                // The event is raised after the lock is released, so slow handlers do not hold up
                // other queries on this connection.
                Provider.OnQueryExecuted(this, new DbLinkQueryExecutedEventArgs(query, stopwatch.Elapsed, rowCount(result), null));
                return result;
            }
            catch (Exception ex)
            {
                Provider.OnQueryExecuted(this, new DbLinkQueryExecutedEventArgs(query, stopwatch.Elapsed, null, ex));
                throw;
            }
        }

        internal IDbLinkTransaction Begin()
        {
            lock (this)
            {
                if (m_transaction == null)
                {
                    m_transaction = m_connection.BeginTransaction();
                    TransactionContext = new DbLinkTransactionContext();
                    return new PgSqlLinkTransaction(this, null);
                }

                // Example: a second Begin inside the open transaction saves "sp_1" and a third
                // saves "sp_2". Ending either one only releases or rolls back to that savepoint,
                // and the outer transaction stays open.
                var savepoint = "sp_" + (++m_savepoints);
                m_transaction.Save(savepoint);
                return new PgSqlLinkTransaction(this, savepoint);
            }
        }
        internal void EndSavepoint(string savepoint, bool commit)
        {
            lock (this)
            {
                if (commit)
                    m_transaction.Release(savepoint);
                else
                    m_transaction.Rollback(savepoint);
            }
        }
        internal void EndTransaction(bool commit)
        {
            DbLinkTransactionContext context;
            Exception error = null;
            lock (this)
            {
                // The fields are cleared before Commit or Rollback is called. Even when that call
                // throws, the next Begin starts a fresh transaction and Close does not try to end
                // this one again.
                var transaction = m_transaction;
                context = TransactionContext;
                m_transaction = null;
                TransactionContext = null;
                m_savepoints = 0;
                try
                {
                    if (commit)
                        transaction.Commit();
                    else
                        transaction.Rollback();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    transaction.Dispose();
                }
            }

            // Raised outside the lock. A commit that throws is reported as RolledBack together
            // with its error, and the error is then rethrown to the caller.
            context.OnTransactionClosed(new DbLinkTransactionCloseEventArgs(commit && error == null ? DbLinkTransactionCloseReason.Committed : DbLinkTransactionCloseReason.RolledBack, error));
            if (error != null)
                throw error;
        }

        /// <summary>
        /// A transaction still open is rolled back.
        /// </summary>
        internal void Close()
        {
            try
            {
                // A rollback that throws still reaches the finally block, so the connection is
                // always disposed and IsClosed set.
                if (m_transaction != null)
                    EndTransaction(false);
            }
            finally
            {
                lock (this)
                {
                    IsClosed = true;
                    m_connection.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// A null savepoint stands for the top-level transaction. Dispose without Commit rolls back,
    /// and Commit after the handle is closed throws.
    /// </summary>
    internal sealed class PgSqlLinkTransaction : IDbLinkTransaction
    {
        private readonly PgSqlLinkContext m_context;
        private readonly string m_savepoint;
        private bool m_closed;

        public PgSqlLinkTransaction(PgSqlLinkContext context, string savepoint)
        {
            m_context = context;
            m_savepoint = savepoint;
        }

        public void Commit() => End(true);
        public void Dispose()
        {
            if (!m_closed)
                End(false);
        }

        private void End(bool commit)
        {
            if (m_closed)
                throw new InvalidOperationException("The transaction is already closed.");
            // Marked closed before the context call, so a commit or rollback that fails can't be
            // ended again and a later Dispose does nothing.
            m_closed = true;

            if (m_savepoint != null)
                m_context.EndSavepoint(m_savepoint, commit);
            else
                m_context.EndTransaction(commit);
        }
    }
}
