using System;
using System.Collections.Generic;
using System.Text;

namespace FenraNix.Utils
{
    /// <summary>
    /// Line helpers for generated source text.
    /// </summary>
    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendFormatLine(this StringBuilder builder, string format, params object[] args)
        {
            return builder.AppendFormat(format, args).AppendLine();
        }
        /// <summary>
        /// Appends each line of text (split on \n, \r\n kept as one break) indented by tabCount
        /// tabs, each ending with a line break.
        /// </summary>
        public static StringBuilder AppendTabLine(this StringBuilder builder, int tabCount, string text)
        {
            var tabs = new string('\t', tabCount);
            foreach (var line in (text ?? string.Empty).Split('\n'))
                builder.Append(tabs).AppendLine(line.TrimEnd('\r'));
            return builder;
        }
        public static StringBuilder AppendTabFormatLine(this StringBuilder builder, int tabCount, string format, params object[] args)
        {
            return builder.AppendTabLine(tabCount, string.Format(format, args));
        }
        /// <summary>
        /// Appends the selected text of each item, separator between items.
        /// </summary>
        public static StringBuilder AppendMany<T>(this StringBuilder builder, string separator, IEnumerable<T> items, Func<T, string> selector)
        {
            var first = true;
            foreach (var item in items)
            {
                if (!first)
                    builder.Append(separator);
                builder.Append(selector(item));
                first = false;
            }
            return builder;
        }
    }
}
