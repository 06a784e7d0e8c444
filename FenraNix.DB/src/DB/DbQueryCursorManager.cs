/*
 * Opens scrollable server cursors, each on its own link, and tracks them by name until they are
 * disposed. CreateCursor may first wrap the query in an ORDER BY, then takes a new link. The
 * cursor's constructor declares the cursor and counts its rows, and the cursor is registered only
 * after both succeed. One lock guards the name map, and a lock on each cursor pairs its move with
 * its fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.DB
{
    /// <summary>
    /// Keeps server cursors (DECLARE ... SCROLL CURSOR WITH HOLD), each on a link of the given
    /// provider held until the cursor is disposed. The record count is read with count(*) over
    /// the query, or over a lighter count query given for it.
    /// </summary>
    public class DbQueryCursorManager : IDbCursorManager
    {
        private readonly Dictionary<string, DbQueryCursor> m_cursors = new Dictionary<string, DbQueryCursor>();

        public IDbLinkProvider LinkProvider { get; }

        public DbQueryCursorManager(IDbLinkProvider linkProvider)
        {
            LinkProvider = linkProvider;
        }

        public int CursorCount
        {
            get { lock (m_cursors) return m_cursors.Count; }
        }

        public IDbCursor GetCursor(string name)
        {
            lock (m_cursors)
                return m_cursors.TryGetValue(name, out var cursor) ? cursor : null;
        }

        public IDbCursor CreateCursor(Query query, string sortClause, object sortClauseParameters) => CreateCursor(query, null, sortClause, sortClauseParameters);
        /// <summary>
        /// countQuery returns as many rows as query (its select list may be just "1").
        /// </summary>
        public IDbCursor CreateCursor(Query query, Query countQuery, string sortClause, object sortClauseParameters)
        {
            if (sortClause != null)
                query = new Query("SELECT * FROM (" + query.Text + ") AS t ORDER BY " + sortClause,
                    query.Parameters.Concat(sortClauseParameters as IEnumerable<QueryParameter> ?? Enumerable.Empty<QueryParameter>()));

            var link = LinkProvider.CreateLink();
            try
            {
                // The "N" GUID format gives 32 hex digits with no hyphens, so every name is a new
                // plain identifier that can be spliced into the SQL text.
                var cursor = new DbQueryCursor(this, link, "cursor_" + Guid.NewGuid().ToString("N"), query, countQuery ?? query);
                lock (m_cursors)
                    m_cursors[cursor.Name] = cursor;
                return cursor;
            }
            catch
            {
                // A failed declare or count leaves no cursor holding the link, so it is disposed
                // here.
                link.Dispose();
                throw;
            }
        }

        private void Remove(DbQueryCursor cursor)
        {
            lock (m_cursors)
                m_cursors.Remove(cursor.Name);
        }

        private sealed class DbQueryCursor : IDbCursor
        {
            private readonly DbQueryCursorManager m_manager;
            private readonly IDbLink m_link;
            private bool m_disposed;

            public string Name { get; }
            public int RecordCount { get; }
            public int? SearchResultPosition => null;

            public DbQueryCursor(DbQueryCursorManager manager, IDbLink link, string name, Query query, Query countQuery)
            {
                m_manager = manager;
                m_link = link;
                Name = name;

                link.Execute(new Query("DECLARE " + name + " SCROLL CURSOR WITH HOLD FOR " + query.Text, query.Parameters));
                // Runs on the same link after DECLARE; [0, 0] is the count. A count above
                // int.MaxValue makes Convert.ToInt32 throw.
                RecordCount = Convert.ToInt32(link.Execute(new Query("SELECT count(*) FROM (" + countQuery.Text + ") AS t", countQuery.Parameters))[0, 0]);
            }

            public QueryResult Execute(int offset, int count)
            {
                if (m_disposed)
                    throw new ObjectDisposedException(Name);

                // Positions on row offset (1-based), so the fetch starts at the row after it.
                lock (this)
                {
                    // Both statements run under one lock so no other call can move the cursor
                    // between them. For example, offset 20 with count 10 returns rows 21 to 30.
                    m_link.Execute("MOVE ABSOLUTE " + offset + " IN " + Name);
                    return m_link.Execute("FETCH FORWARD " + count + " FROM " + Name);
                }
            }

            public void Dispose()
            {
                if (m_disposed)
                    return;

                // Set before any SQL runs, so a second Dispose returns at once even if CLOSE
                // throws, and GetCursor stops finding the name.
                m_disposed = true;
                m_manager.Remove(this);
                try
                {
                    m_link.Execute("CLOSE " + Name);
                }
                finally
                {
                    // The link is disposed even when CLOSE fails; the exception still propagates.
                    m_link.Dispose();
                }
            }
        }
    }
}
