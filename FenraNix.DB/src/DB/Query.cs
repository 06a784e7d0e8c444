using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.DB.Logic;
using FenraNix.Sql;

namespace FenraNix.DB
{
    /// <summary>
    /// SQL text with its parameters.
    /// </summary>
    public class Query
    {
        public string Text { get; }
        public IList<QueryParameter> Parameters { get; }

        public Query(string text)
            : this(text, (IEnumerable<QueryParameter>)null)
        {
        }
        public Query(string text, IEnumerable<QueryParameter> parameters)
        {
            Text = text;
            Parameters = parameters?.ToList() ?? new List<QueryParameter>();
        }
        /// <summary>
        /// Each "{n}" placeholder becomes the parameter "@pn" holding args[n]; the values never go
        /// into the text. Without arguments the text is taken as it is.
        /// </summary>
        public Query(string format, params object[] args)
        {
            Parameters = new List<QueryParameter>();
            if (args == null || args.Length == 0)
            {
                Text = format;
                return;
            }

            Text = SqlText.Rewrite(format, (text, i) =>
            {
                if (text[i] != '{')
                    return null;

                var end = text.IndexOf('}', i);
                if (end < 0 || !int.TryParse(text.Substring(i + 1, end - i - 1), out var index) || index < 0)
                    return null;
                if (index >= args.Length)
                    throw new FormatException($"Placeholder {{{index}}} has no argument (arguments: {args.Length}).");

                var name = "p" + index;
                if (Parameters.All(x => x.Name != name))
                    Parameters.Add(new QueryParameter(name, args[index]));

                return Tuple.Create("@" + name, end - i + 1);
            });
        }

        /// <summary>
        /// The text with each parameter written in as an escaped literal, for logs and for text
        /// that is stored as SQL. Not meant to be executed with untrusted values.
        /// </summary>
        public string GetUnsafeEscapeString(SqlQueryResolver resolver)
        {
            if (Parameters.Count == 0)
                return Text;

            return SqlText.Rewrite(Text, (text, i) =>
            {
                var name = SqlText.ReadParameterName(text, i);
                var parameter = name != null ? Parameters.FirstOrDefault(x => x.Name.TrimStart('@', ':') == name) : null;
                return parameter != null ? Tuple.Create(resolver.ToParameterString(parameter.Value, false), name.Length + 1) : null;
            });
        }

        public override string ToString() => Text;
    }
}
