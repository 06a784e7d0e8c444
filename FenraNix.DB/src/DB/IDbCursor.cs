using System;

namespace FenraNix.DB
{
    /// <summary>
    /// A named server cursor over a query's rows, read a page at a time.
    /// </summary>
    public interface IDbCursor : IDisposable
    {
        string Name { get; }
        int RecordCount { get; }
        /// <summary>
        /// Position of the searched row; null when nothing was searched.
        /// </summary>
        int? SearchResultPosition { get; }

        /// <summary>
        /// Rows offset .. offset + count - 1 (fewer at the end).
        /// </summary>
        QueryResult Execute(int offset, int count);
    }

    public interface IDbCursorManager
    {
        int CursorCount { get; }

        /// <summary>
        /// The open cursor of that name, or null.
        /// </summary>
        IDbCursor GetCursor(string name);
        /// <summary>
        /// sortClause, when given, orders the query's rows (ORDER BY sortClause, with the
        /// QueryParameter items of sortClauseParameters).
        /// </summary>
        IDbCursor CreateCursor(Query query, string sortClause, object sortClauseParameters);
    }
}
