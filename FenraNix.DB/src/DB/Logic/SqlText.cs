using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FenraNix.DB.Logic
{
    /// <summary>
    /// Text and value helpers shared by queries and results: rewrites SQL outside quoted text and
    /// comments, and converts values read from or sent to the database.
    /// </summary>
    internal static class SqlText
    {
        /// <summary>
        /// Copies text, leaving '...' and "..." literals and -- or /* */ comments as they are; at
        /// every other position token may return a replacement and the length it replaces.
        /// </summary>
        public static string Rewrite(string text, Func<string, int, Tuple<string, int>> token)
        {
            var sb = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length;)
            {
                var c = text[i];
                var end = -1;
                if (c == '\'' || c == '"')
                {
                    end = text.IndexOf(c, i + 1);
                    // A doubled quote is an escaped quote inside the literal.
                    while (end >= 0 && end + 1 < text.Length && text[end + 1] == c)
                        end = text.IndexOf(c, end + 2);
                    end = end < 0 ? text.Length : end + 1;
                }
                else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
                {
                    end = text.IndexOf('\n', i);
                    end = end < 0 ? text.Length : end + 1;
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? text.Length : end + 2;
                }

                if (end >= 0)
                {
                    sb.Append(text, i, end - i);
                    i = end;
                    continue;
                }

                var replacement = token(text, i);
                if (replacement != null)
                {
                    sb.Append(replacement.Item1);
                    i += replacement.Item2;
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads a "@name" parameter token at index; a '@' inside a word, such as in an e-mail, is
        /// not one.
        /// </summary>
        public static string ReadParameterName(string text, int index)
        {
            if (text[index] != '@' || (index > 0 && IsNameChar(text[index - 1])))
                return null;

            var end = index + 1;
            while (end < text.Length && IsNameChar(text[end]))
                end++;

            return end > index + 1 ? text.Substring(index + 1, end - index - 1) : null;
        }
        private static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_';

        /// <summary>
        /// Converts a value read from the database to type; null gives the type's default.
        /// </summary>
        public static object ChangeType(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;

            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            if (target == typeof(Guid))
                return Guid.Parse(value.ToString());

            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value sent as a parameter: null as DBNull and an enum as its number.
        /// </summary>
        public static object ToDbValue(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is Enum)
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);

            return value;
        }
    }
}
