/*
 * Sends each query to a shared PgSqlLinkContext, which runs it on that context's single
 * connection, and keeps a queue of deferred statements that Force runs in the order they were
 * added. Every public call except Dispose first checks that the link is not disposed. Dispose runs
 * any queued statements, then marks the link disposed and gives the context back to its provider.
 * It does this even when a queued statement throws.
 */
using System;
using System.Collections.Generic;
using FenraNix.DB.Schema;

namespace FenraNix.DB.Postgres
{
    internal sealed class PgSqlLink : IDbLink
    {
        private readonly PgSqlLinkContext m_context;
        private readonly List<Query> m_delayed = new List<Query>();
        private bool m_disposed;

        public PgSqlLink(PgSqlLinkContext context)
        {
            m_context = context;
        }

        public IDbLinkContext ConnectionContext => m_context;

        public QueryResult Execute(object query)
        {
            CheckDisposed();
            // The reader is read to the end into the QueryResult before it is disposed, so the
            // result stays usable. The number of rows read is the count reported to QueryExecuted.
            return m_context.Run(query, command =>
            {
                using (var reader = command.ExecuteReader())
                    return new QueryResult(reader);
            }, result => result.RowCount);
        }
        public QueryResult Execute(string query, params object[] args) => Execute(new Query(query, args));
        public int ExecuteNonQuery(string query, params object[] args)
        {
            CheckDisposed();
            // The affected-row count from the command is both the return value and the count
            // reported to QueryExecuted.
            return m_context.Run(new Query(query, args), command => command.ExecuteNonQuery(), rows => rows);
        }
        public T ExecuteScalar<T>(string query, params object[] args)
        {
            var result = Execute(query, args);
            // A result with no rows or no columns gives default(T), such as null or 0, instead of
            // throwing.
            return result.RowCount > 0 && result.ColumnCount > 0 ? (T)Logic.SqlText.ChangeType(result[0, 0], typeof(T)) : default(T);
        }

        public void DelayedBatchExecute(string query, params object[] args)
        {
            CheckDisposed();
            m_delayed.Add(new Query(query, args));
        }
        public void Force()
        {
            CheckDisposed();
            // Each query leaves the queue before it runs, so a query that throws is not run again
            // by a later Force or Dispose. The queries after it stay queued.
            while (m_delayed.Count > 0)
            {
                var query = m_delayed[0];
                m_delayed.RemoveAt(0);
                Execute(query);
            }
        }

        public IDbLinkTransaction Begin()
        {
            CheckDisposed();
            return m_context.Begin();
        }

        public DbSchema GetSchemaModel()
        {
            CheckDisposed();
            return DbSchemaReader.Read(this);
        }

        public void Dispose()
        {
            if (m_disposed)
                return;

            try
            {
                Force();
            }
            finally
            {
                // Set in finally so that a failing queued statement still leaves the link disposed
                // and the context released. The failure then propagates to the caller.
                m_disposed = true;
                m_context.Provider.Release(m_context);
            }
        }

        private void CheckDisposed()
        {
            if (m_disposed)
                throw new ObjectDisposedException(nameof(IDbLink));
        }
    }
}
