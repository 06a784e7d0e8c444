/*
 * Defines the base of built queries and the writer that turns one into text plus parameters. A
 * SqlQuery writes itself into a single SqlQueryWriter, whose Append methods return the writer for
 * chaining and whose expression overload hands control back to the expression. ToQuery then pairs
 * the accumulated text with the collected parameters.
 */
using System.Collections.Generic;
using System.Text;
using FenraNix.DB;

namespace FenraNix.Sql
{
    /// <summary>
    /// A query built in code; SqlQueryResolver.GetQuery turns it into SQL text with parameters.
    /// </summary>
    public abstract class SqlQuery
    {
        internal abstract void Write(SqlQueryWriter writer);
    }

    /// <summary>
    /// Collects the text of a query; each argument becomes a parameter "@pn".
    /// </summary>
    internal sealed class SqlQueryWriter
    {
        private readonly StringBuilder m_text = new StringBuilder();
        /// <summary>
        /// The position of a parameter in this list gives the number in its name, so entries are
        /// only ever added at the end.
        /// </summary>
        private readonly List<QueryParameter> m_parameters = new List<QueryParameter>();

        public SqlQueryWriter Append(string text)
        {
            m_text.Append(text);
            return this;
        }
        public SqlQueryWriter Append(SqlExpression expression)
        {
            expression.Write(this);
            return this;
        }
        public SqlQueryWriter AppendList(string separator, IEnumerable<SqlExpression> expressions)
        {
            // The separator goes before each item after the first, so a single item writes no
            // separator and an empty sequence writes nothing.
            var first = true;
            foreach (var expression in expressions)
            {
                if (!first)
                    m_text.Append(separator);
                first = false;
                expression.Write(this);
            }
            return this;
        }
        public SqlQueryWriter AppendParameter(object value)
        {
            // Names come from the count so far: the first argument is @p0 and the third is @p2,
            // unique only within this writer.
            var name = "p" + m_parameters.Count;
            m_parameters.Add(new QueryParameter(name, value));
            m_text.Append('@').Append(name);
            return this;
        }

        public Query ToQuery() => new Query(m_text.ToString(), m_parameters);
    }
}
