using System;

namespace FenraNix.DB
{
    /// <summary>
    /// A handle on a database connection. Links created on one thread from one provider share
    /// that thread's connection (and its transaction) until the last of them is disposed.
    /// A query is a Query, SQL text, or a FenraNix.Sql query; in text with arguments each "{n}"
    /// placeholder is sent as a parameter.
    /// </summary>
    public interface IDbLink : IDisposable
    {
        IDbLinkContext ConnectionContext { get; }

        QueryResult Execute(object query);
        QueryResult Execute(string query, params object[] args);
        int ExecuteNonQuery(string query, params object[] args);
        T ExecuteScalar<T>(string query, params object[] args);
        /// <summary>
        /// Queues the statement; it runs at Force or when the link is disposed.
        /// </summary>
        void DelayedBatchExecute(string query, params object[] args);
        void Force();

        /// <summary>
        /// Begins a transaction, or a savepoint inside the one already open on the connection.
        /// Disposing it without Commit rolls it back.
        /// </summary>
        IDbLinkTransaction Begin();

        DbSchema GetSchemaModel();
    }

    public interface IDbLinkTransaction : IDisposable
    {
        void Commit();
    }
}
