/*
 * Builds a one-row INSERT from column/value pairs in the order they were added. Column names go
 * into the text as given, while values are written through their expressions, so Argument values
 * become parameters. A non-null key column adds a RETURNING clause, so the statement yields the
 * new key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.Sql
{
    /// <summary>
    /// INSERT of one row; with a key column the query returns the inserted key.
    /// </summary>
    public class SqlQueryInsertEx : SqlQuery
    {
        private readonly List<Tuple<string, SqlExpression>> m_values = new List<Tuple<string, SqlExpression>>();

        public string TableName { get; }
        public string KeyColumn { get; }

        public SqlQueryInsertEx(string tableName, string keyColumn)
        {
            TableName = tableName;
            KeyColumn = keyColumn;
        }

        public void Add(string column, SqlExpression value) => m_values.Add(Tuple.Create(column, value));

        internal override void Write(SqlQueryWriter writer)
        {
            writer.Append("INSERT INTO " + TableName)
                .Append(" (" + string.Join(", ", m_values.Select(x => x.Item1)) + ") VALUES (").AppendList(", ", m_values.Select(x => x.Item2)).Append(")");
            if (KeyColumn != null)
                writer.Append(" RETURNING " + KeyColumn);
        }
    }
}
