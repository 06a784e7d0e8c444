using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Represent primitive type of the column.
    /// </summary>
    [Serializable]
    public sealed class ReportViewColumnPrimitive
    {
        /// <summary>
        /// This is internal so the builders can set it after construction; when it is empty,
        /// DisplayName falls back to Name.
        /// </summary>
        internal LocalizedString DisplayNameInternal;

        #region Properties

        /// <summary>
        /// Gets the primitive name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the primitive name.
        /// </summary>
        public string DisplayName => !DisplayNameInternal.IsEmpty ? DisplayNameInternal.ToString() : Name;

        /// <summary>
        /// Gets source of value.
        /// </summary>
        public ReportViewColumnValueSourceType SourceType { get; }

        /// <summary>
        /// Gets construct property name.
        /// </summary>
        public string ConstructPropertyName { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is a constant value.
        /// </summary>
        public bool IsConstValue { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is an expression.
        /// </summary>
        public bool IsExpression { get; }

        /// <summary>
        /// Gets a value indicating whether referenced list is current.
        /// </summary>
        public bool IsCurrentList => ListAlias == "this";

        /// <summary>
        /// Gets referenced list alias.
        /// </summary>
        public string ListAlias { get; }

        /// <summary>
        /// Gets referenced list property name.
        /// </summary>
        public string ListPropertyName { get; }

        /// <summary>
        /// Gets construct property type.
        /// </summary>
        public Type ConstructPropertyType { get; }

        #endregion

        #region Ctor

        /// <exception cref="ArgumentException"><paramref name="name"/> don't represents valid name.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="constructPropertyName"/> is null, empty, contains only whitespace.</exception>
        /// <exception cref="ArgumentException"><paramref name="constructPropertyName"/> don't represents valid column definition or is unknown list name.</exception>
        /// <exception cref="NotSupportedException"> <paramref name="sourceType"/> represents unsupported value.</exception>
        public ReportViewColumnPrimitive(string name, ReportViewColumnValueSourceType sourceType, string constructPropertyName) : this(name, sourceType, constructPropertyName, typeof(object))
        {
        }

        /// <exception cref="ArgumentException"><paramref name="name"/> don't represents valid name.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="constructPropertyName"/> is null, empty, contains only whitespace.</exception>
        /// <exception cref="ArgumentException"><paramref name="constructPropertyName"/> don't represents valid column definition or is unknown list name.</exception>
        /// <exception cref="NotSupportedException"> <paramref name="sourceType"/> represents unsupported value.</exception>
        public ReportViewColumnPrimitive(string name, ReportViewColumnValueSourceType sourceType, string constructPropertyName, Type constructPropertyType)
        {
            // The type defaults to object through the shorter constructor, but an explicit null is
            // rejected here.
            Guard.ArgumentIsValidMemberName(name, nameof(name));
            Guard.ArgumentNotNullOrWhiteSpace(constructPropertyName, nameof(constructPropertyName));
            Guard.ArgumentNotNull(constructPropertyType, nameof(constructPropertyType));

            Name = name;
            SourceType = sourceType;
            ConstructPropertyType = constructPropertyType;
            IsExpression = false;

            // Each branch sets ConstructPropertyName so that GetFullName can later replace the
            // "this" and other alias prefixes before a dot.
            switch (sourceType)
            {
                case ReportViewColumnValueSourceType.DataSource:
                    // "true" and "false" in any case count as constants, so they are kept as
                    // written instead of being prefixed with "this.".
                    IsConstValue = constructPropertyName.Equals("false", StringComparison.OrdinalIgnoreCase) || constructPropertyName.Equals("true", StringComparison.OrdinalIgnoreCase);

                    // A bare identifier such as Amount becomes "this.Amount", and so does a string
                    // with exactly two quotes at both ends, such as "abc" becoming this."abc"; &&
                    // binds tighter than ||, so the constant check applies only to the identifier
                    // case.
                    if (constructPropertyName.IsIdentifier() && !IsConstValue || constructPropertyName.Count(x => x == '"') == 2 && constructPropertyName[0] == '\"' && constructPropertyName[constructPropertyName.Length - 1] == '\"')
                    {
                        ConstructPropertyName = "this." + constructPropertyName;
                    }
                    else
                    {
                        if (!constructPropertyName.Contains("."))
                        {
                            // Text without a dot that is not a bare identifier, such as "A + B" or
                            // a constant, is taken as an expression.
                            IsExpression = true;
                        }
                        else
                        {
                            var parts = constructPropertyName.Split('.');

                            // Only the form alias.property, with two identifier parts, is a plain
                            // reference; "a.b.c" or "x.1a" count as expressions.
                            IsExpression = parts.Length != 2 || !parts.All(x => x.IsIdentifier());
                        }

                        ConstructPropertyName = constructPropertyName;
                    }

                    break;

                case ReportViewColumnValueSourceType.ReportView:

                    // A ReportView source refers to another column; one part means a column of
                    // this view, and two parts mean alias.column.
                    var split = constructPropertyName.Split('.');

                    if (split.Length == 1)
                    {
                        Guard.ArgumentIsValidMemberName(constructPropertyName, nameof(constructPropertyName));

                        ListAlias = "this";
                        ListPropertyName = split[0];
                    }
                    else if (split.Length == 2)
                    {
                        Guard.ArgumentIsValidMemberName(split[0], nameof(constructPropertyName));
                        Guard.ArgumentIsValidMemberName(split[1], nameof(constructPropertyName));

                        ListAlias = split[0];
                        ListPropertyName = split[1];
                    }
                    else
                        throw new ArgumentException(String.Format("Expecting \"[list_alias].[property_name]\" or \"[property_name]\", get \"{0}\".", constructPropertyName), nameof(constructPropertyName));

                    // The stored form is always alias.property, so "Total" becomes "this.Total".
                    ConstructPropertyName = ListAlias + "." + ListPropertyName;

                    break;

                default:
                    // This throws, so ConstructPropertyName is always set for any value the
                    // constructor accepts.
                    Guard.ThrowNotSupportedArgumentValue(sourceType, nameof(sourceType));
                    break;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns construct property name with other place holders replaced by values.
        /// </summary>
        /// <param name="thisAlias">The this alias.</param>
        /// <param name="aliasMap">The alias map.</param>
        /// <param name="usedAliasDelegate">The used alias delegate.</param>
        internal string GetFullName(string thisAlias, IEnumerable<KeyValuePair<string, string>> aliasMap, Action<string> usedAliasDelegate)
        {
            return GetFullName(thisAlias, null, aliasMap, usedAliasDelegate);
        }

        /// <summary>
        /// Returns construct property name with other place holders replaced by values.
        /// </summary>
        /// <param name="thisAlias">The this alias.</param>
        /// <param name="foreignAlias">The foreign alias.</param>
        /// <param name="aliasMap">The alias map.</param>
        internal string GetFullName(string thisAlias, string foreignAlias, IEnumerable<KeyValuePair<string, string>> aliasMap, Action<string> usedAliasDelegate)
        {
            Guard.ArgumentIsValidMemberName(thisAlias, nameof(thisAlias));

            string fullName = ConstructPropertyName;

            // Entries from aliasMap overwrite "this" and "foreign" when they share a key, because
            // they are added last.
            var map = new Dictionary<string, string> { { "this", thisAlias } };
            if (!String.IsNullOrEmpty(foreignAlias))
                map["foreign"] = foreignAlias;
            if (aliasMap != null)
                foreach (var pair in aliasMap)
                    map[pair.Key] = pair.Value;

            foreach (var pair in map)
            {
                // An alias that maps to itself is skipped, since replacing it would change
                // nothing.
                if (pair.Key != pair.Value)
                {
                    for (int i = 0; (i = this.SafeIndexOf(fullName, pair.Key, i)) != -1;)
                    {
                        // A match counts only when it starts a word and is followed by a dot with
                        // at least one more character, so in "this.A" "this" matches but
                        // "mythis.A" and a trailing "this." do not.
                        if ((i > 0 && (Char.IsLetterOrDigit(fullName[i - 1]) || fullName[i - 1] == '_')) ||
                            (i + pair.Key.Length + 1 >= fullName.Length || fullName[i + pair.Key.Length] != '.'))
                        {
                            i += pair.Key.Length;
                            continue;
                        }

                        // The search goes on past the new text, so a value containing its own key
                        // is not replaced again.
                        fullName = fullName.Substring(0, i) + pair.Value + fullName.Substring(i + pair.Key.Length);
                        i += pair.Value.Length;
                        usedAliasDelegate?.Invoke(pair.Value);
                    }
                }
            }

            return fullName;
        }

        /// <summary>
        /// Returns the first match at or after startIndex that lies outside single-quoted text; an
        /// odd count of quotes before a match means it is inside a literal. For "'a.this'.x" the
        /// "this" comes after one quote, so it is skipped.
        /// </summary>
        private int SafeIndexOf(string text, string key, int startIndex)
        {
            while (true)
            {
                var i = text.IndexOf(key, startIndex);
                if (i == -1)
                    return -1;
                var q = 0;
                for (int x = 0; x < i; x++)
                    if (text[x] == '\'')
                        q++;

                if (q % 2 == 0)
                    return i;

                startIndex = i+1;
            }
        }

        #endregion
    }
}
