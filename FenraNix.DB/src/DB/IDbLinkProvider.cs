using System;
using FenraNix.Sql;

namespace FenraNix.DB
{
    public interface IDbLinkProvider
    {
        SqlQueryResolver QueryResolver { get; }
        /// <summary>
        /// Connections open now.
        /// </summary>
        int ActiveConnectionsCount { get; }

        /// <summary>
        /// Raised after each query, also a failed one; the sender is the connection context.
        /// </summary>
        event EventHandler<DbLinkQueryExecutedEventArgs> QueryExecuted;

        IDbLink CreateLink();
    }
}
