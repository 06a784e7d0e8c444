/*
 * Builds SQL fragments as deferred writers: each SqlExpression holds an action that appends its
 * text to a SqlQueryWriter only when the query is written, so nested expressions write themselves
 * depth first, in order. Values given to Argument become numbered parameters at write time rather
 * than literals. Operators wrap their operands in parentheses, so composed expressions keep their
 * grouping without relying on SQL precedence.
 */
using System;
using System.Linq;

namespace FenraNix.Sql
{
    /// <summary>
    /// A piece of SQL of a built query; values go in through Argument, as parameters.
    /// </summary>
    public class SqlExpression
    {
        /// <summary>
        /// Runs on every Write, so an expression written twice appends its text twice, and any
        /// Argument inside it adds a new parameter each time.
        /// </summary>
        private readonly Action<SqlQueryWriter> m_write;

        internal SqlExpression(Action<SqlQueryWriter> write)
        {
            m_write = write;
        }

        internal void Write(SqlQueryWriter writer) => m_write(writer);

        /// <summary>
        /// The text is appended verbatim, with no quoting or escaping; it serves the constants
        /// below and alias.column references from SqlTable.Column.
        /// </summary>
        internal static SqlExpression Text(string text) => new SqlExpression(w => w.Append(text));

        public static SqlExpression True { get; } = Text("TRUE");
        public static SqlExpression Zero { get; } = Text("0");
        public static SqlExpression One { get; } = Text("1");

        public static SqlExpression Argument(object value) => new SqlExpression(w => w.AppendParameter(value));

        public static SqlExpression AreEquals(SqlExpression left, SqlExpression right) => new SqlExpression(w => w.Append("(").Append(left).Append(" = ").Append(right).Append(")"));
        public static SqlExpression IsNull(SqlExpression expression) => new SqlExpression(w => w.Append("(").Append(expression).Append(" IS NULL)"));
        /// <summary>
        /// AppendList writes nothing for an empty array, so And() with no operands writes "()"; Or
        /// behaves the same way.
        /// </summary>
        public static SqlExpression And(params SqlExpression[] expressions) => new SqlExpression(w => w.Append("(").AppendList(" AND ", expressions).Append(")"));
        public static SqlExpression Or(params SqlExpression[] expressions) => new SqlExpression(w => w.Append("(").AppendList(" OR ", expressions).Append(")"));
        public static SqlExpression Coalesce(params SqlExpression[] expressions) => Function("COALESCE", expressions);
        public static SqlExpression Function(string name, params SqlExpression[] arguments) => new SqlExpression(w => w.Append(name).Append("(").AppendList(", ", arguments).Append(")"));

        /// <summary>
        /// Whether bit number bit (0 = lowest) of an integer value is set.
        /// </summary>
        public static SqlExpression IsBitOn(SqlExpression expression, int bit) => new SqlExpression(w => w.Append("((").Append(expression).Append(" & ").Append((1L << bit).ToString()).Append(") <> 0)"));
        /// <summary>
        /// The mask is computed as a long: bit 3 writes "&amp; 8" and bit 40 writes "&amp;
        /// 1099511627776". C# masks a long shift count to 6 bits, so bit 64 writes "&amp; 1".
        /// </summary>
        public static SqlExpression IsBitOff(SqlExpression expression, int bit) => new SqlExpression(w => w.Append("((").Append(expression).Append(" & ").Append((1L << bit).ToString()).Append(") = 0)"));

        /// <summary>
        /// An element of an array value.
        /// </summary>
        public SqlExpression this[SqlExpression index] => new SqlExpression(w => w.Append("(").Append(this).Append(")[").Append(index).Append("]"));
    }

    public static class SqlFunction
    {
        public static SqlExpression Upper(SqlExpression expression) => SqlExpression.Function("upper", expression);
    }
}
