/*
 * Builds a SELECT from clause objects owned by the query. From and Join create SqlTable objects
 * whose aliases come from one counter on the query, so tables across both clauses get distinct
 * t-numbers in the order they were added. Select items, join conditions and Where conditions are
 * SqlExpressions, written only when the query is written, so arguments are numbered by their
 * position in the final text. Write emits SELECT, FROM, the joins, WHERE and LIMIT in that fixed
 * order, whatever order the clauses were filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.Sql
{
    /// <summary>
    /// SELECT built in parts: tables in From get aliases t1, t2, ...; Where conditions are joined
    /// with AND.
    /// </summary>
    public class SqlQuerySelect : SqlQuery
    {
        /// <summary>
        /// The counter is shared by From and Join; NextAlias increments before use, so the first
        /// alias is t1.
        /// </summary>
        private int m_aliases;

        public SqlClauseFrom From { get; }
        public SqlClauseJoin Join { get; }
        public SqlClauseSelect Select { get; } = new SqlClauseSelect();
        public SqlClauseWhere Where { get; } = new SqlClauseWhere();
        public int? Limit { get; set; }

        public SqlQuerySelect()
        {
            From = new SqlClauseFrom(this);
            Join = new SqlClauseJoin(this);
        }

        internal string NextAlias() => "t" + (++m_aliases);

        internal override void Write(SqlQueryWriter writer)
        {
            writer.Append("SELECT ");
            if (Select.Items.Count == 0)
                writer.Append("*");
            for (var i = 0; i < Select.Items.Count; i++)
                writer.Append(i > 0 ? ", " : "").Append(Select.Items[i].Item1).Append(" AS \"" + Select.Items[i].Item2.Replace("\"", "\"\"") + "\"");

            // Tables are written as name AS alias and separated by commas, so several From tables
            // form a cross join.
            writer.Append(" FROM " + string.Join(", ", From.Tables.Select(x => x.ToFromText())));
            foreach (var join in Join.Entries)
                writer.Append(join.Item1 == SqlClauseJoinEntryType.Inner ? " INNER JOIN " : " LEFT JOIN ").Append(join.Item2.ToFromText() + " ON ").Append(join.Item3);

            if (Where.Conditions.Count > 0)
                writer.Append(" WHERE ").AppendList(" AND ", Where.Conditions);
            if (Limit.HasValue)
                writer.Append(" LIMIT ").AppendParameter(Limit.Value);
        }
    }

    public class SqlClauseFrom
    {
        private readonly SqlQuerySelect m_query;

        internal List<SqlTable> Tables { get; } = new List<SqlTable>();

        internal SqlClauseFrom(SqlQuerySelect query)
        {
            m_query = query;
        }

        public SqlTable Add(string tableName, string alias = null)
        {
            // A given alias is used as is and does not advance the counter; without one, the next
            // tN is taken.
            var table = new SqlTable(tableName, alias ?? m_query.NextAlias());
            Tables.Add(table);
            return table;
        }
    }

    public class SqlClauseJoin
    {
        private readonly SqlQuerySelect m_query;

        internal List<Tuple<SqlClauseJoinEntryType, SqlTable, SqlExpression>> Entries { get; } = new List<Tuple<SqlClauseJoinEntryType, SqlTable, SqlExpression>>();

        internal SqlClauseJoin(SqlQuerySelect query)
        {
            m_query = query;
        }

        /// <summary>
        /// Joins tableName on tableName.column = table.tableColumn.
        /// </summary>
        public SqlTable AddOn(SqlClauseJoinEntryType type, string tableName, string column, SqlTable table, string tableColumn)
        {
            // The new table gets its alias before the condition is built, with the joined column
            // on the left: joining b on id = t1.b_id as the second table gives (t2.id = t1.b_id).
            var joined = new SqlTable(tableName, m_query.NextAlias());
            return AddOnExpression(type, joined, SqlExpression.AreEquals(joined.Column(column), table.Column(tableColumn)));
        }
        public SqlTable AddOnExpression(SqlClauseJoinEntryType type, SqlTable table, SqlExpression condition)
        {
            // The table is used as given; it is not added to From and no alias is generated here.
            Entries.Add(Tuple.Create(type, table, condition));
            return table;
        }
    }

    public class SqlClauseSelect
    {
        internal List<Tuple<SqlExpression, string>> Items { get; } = new List<Tuple<SqlExpression, string>>();

        public void Add(SqlExpression expression, string alias) => Items.Add(Tuple.Create(expression, alias));
        public void Add(SqlTable table, string column, string alias) => Add(table.Column(column), alias);
    }

    public class SqlClauseWhere
    {
        internal List<SqlExpression> Conditions { get; } = new List<SqlExpression>();

        public void Add(SqlExpression condition) => Conditions.Add(condition);
        public void AddEquals(SqlExpression left, SqlExpression right) => Add(SqlExpression.AreEquals(left, right));
        public void AddEquals(SqlTable table, string column, SqlExpression value) => AddEquals(table.Column(column), value);
    }
}
