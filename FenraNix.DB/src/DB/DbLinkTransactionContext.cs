using System;

namespace FenraNix.DB
{
    /// <summary>
    /// An open transaction of a connection; raises TransactionClosed once, when it ends.
    /// </summary>
    public class DbLinkTransactionContext
    {
        public event EventHandler<DbLinkTransactionCloseEventArgs> TransactionClosed;

        internal void OnTransactionClosed(DbLinkTransactionCloseEventArgs e) => TransactionClosed?.Invoke(this, e);
    }

    public enum DbLinkTransactionCloseReason
    {
        Committed,
        RolledBack
    }

    public class DbLinkTransactionCloseEventArgs : EventArgs
    {
        public DbLinkTransactionCloseReason CloseReason { get; }
        /// <summary>
        /// Set when the commit or rollback failed.
        /// </summary>
        public Exception Exception { get; }

        public DbLinkTransactionCloseEventArgs(DbLinkTransactionCloseReason closeReason, Exception exception)
        {
            CloseReason = closeReason;
            Exception = exception;
        }
    }

    public class DbLinkQueryExecutedEventArgs : EventArgs
    {
        /// <summary>
        /// The query as given to the link (Query, text or a FenraNix.Sql query).
        /// </summary>
        public object Query { get; }
        public TimeSpan Duration { get; }
        /// <summary>
        /// Rows read or changed; null when the query failed.
        /// </summary>
        public int? RowCount { get; }
        public Exception Exception { get; }

        public DbLinkQueryExecutedEventArgs(object query, TimeSpan duration, int? rowCount, Exception exception)
        {
            Query = query;
            Duration = duration;
            RowCount = rowCount;
            Exception = exception;
        }
    }
}
