/*
 * Copies every row of a data reader into memory at construction, so the result no longer depends
 * on the reader. Values can then be read by row and column, converted to a requested type through
 * SqlText.ChangeType, or mapped onto new objects. QueryResultRow is a small view holding the
 * result and a row index. Indexing or enumerating the result creates a new view each time. Lookups
 * by column name go through GetColumnIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using FenraNix.DB.Logic;

namespace FenraNix.DB
{
    /// <summary>
    /// Rows × columns read from a query; database nulls are read as null.
    /// </summary>
    public class QueryResult : IReadOnlyList<QueryResultRow>
    {
        private readonly string[] m_columns;
        private readonly List<object[]> m_rows = new List<object[]>();

        internal QueryResult(DbDataReader reader)
        {
            // The column names are fixed once from the reader. Every row array has this length,
            // which ColumnCount and ToObjects rely on.
            m_columns = new string[reader.FieldCount];
            for (var i = 0; i < m_columns.Length; i++)
                m_columns[i] = reader.GetName(i);

            while (reader.Read())
            {
                var values = new object[m_columns.Length];
                // GetValues fills the array in column order. DBNull is then replaced so that
                // callers and ChangeType see a plain null.
                reader.GetValues(values);
                for (var i = 0; i < values.Length; i++)
                    if (values[i] is DBNull)
                        values[i] = null;
                m_rows.Add(values);
            }
        }

        public int RowCount => m_rows.Count;
        public int ColumnCount => m_columns.Length;
        /// <summary>
        /// Row and column are not checked here; out-of-range indexes throw from the list or the
        /// array.
        /// </summary>
        public object this[int row, int column] => m_rows[row][column];

        public string GetColumnName(int column) => m_columns[column];
        public object GetValue(int row, int column) => m_rows[row][column];
        public T GetValue<T>(int row, int column) => (T)SqlText.ChangeType(m_rows[row][column], typeof(T));
        public T GetValue<T>(int row, string column) => GetValue<T>(row, GetColumnIndex(column));

        /// <summary>
        /// Exact name first, then ignoring case.
        /// </summary>
        internal int GetColumnIndex(string column)
        {
            // Example: with columns "Id" and "id", the name "id" gives 1 by exact match, while
            // "ID" gives 0, the first match that ignores case.
            var index = Array.IndexOf(m_columns, column);
            if (index < 0)
                index = Array.FindIndex(m_columns, x => string.Equals(x, column, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new ArgumentException($"Column \"{column}\" is not in the result.", nameof(column));

            return index;
        }

        /// <summary>
        /// One object per row; each column fills the writable property of the same name (ignoring
        /// case), columns with no such property are skipped.
        /// </summary>
        public IList<T> ToObjects<T>()
        {
            // Properties are looked up once per call, not once per row: one slot per column, null
            // where no writable property matches.
            var properties = m_columns
                .Select(x => typeof(T).GetProperty(x, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
                .Select(x => x != null && x.CanWrite ? x : null)
                .ToArray();

            var list = new List<T>(m_rows.Count);
            foreach (var row in m_rows)
            {
                // Needs a parameterless constructor on T; otherwise Activator throws for every
                // call, even when the result has no rows after this point.
                var item = Activator.CreateInstance<T>();
                for (var i = 0; i < properties.Length; i++)
                    properties[i]?.SetValue(item, SqlText.ChangeType(row[i], properties[i].PropertyType));
                list.Add(item);
            }

            return list;
        }

        public int Count => m_rows.Count;
        /// <summary>
        /// The row index is not checked when the view is made; a bad index only throws when a value
        /// is read through it.
        /// </summary>
        public QueryResultRow this[int row] => new QueryResultRow(this, row);
        public IEnumerator<QueryResultRow> GetEnumerator()
        {
            for (var i = 0; i < m_rows.Count; i++)
                yield return new QueryResultRow(this, i);
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// One row of a QueryResult.
    /// </summary>
    public class QueryResultRow
    {
        private readonly QueryResult m_result;
        private readonly int m_row;

        internal QueryResultRow(QueryResult result, int row)
        {
            m_result = result;
            m_row = row;
        }

        public T GetValue<T>(string column) => m_result.GetValue<T>(m_row, column);
    }
}
