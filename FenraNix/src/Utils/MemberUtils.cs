/*
 * Builds the name of a Type as C# source spells it, recursing through array elements, Nullable
 * underlying types and generic arguments. The keyword table is checked first, so built-in types
 * come out as "int" or "string" at any depth of nesting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace FenraNix.Utils
{
    public static class MemberUtils
    {
        private static readonly Dictionary<Type, string> s_aliases = new Dictionary<Type, string>
        {
            { typeof(bool), "bool" }, { typeof(byte), "byte" }, { typeof(sbyte), "sbyte" }, { typeof(char), "char" },
            { typeof(short), "short" }, { typeof(ushort), "ushort" }, { typeof(int), "int" }, { typeof(uint), "uint" },
            { typeof(long), "long" }, { typeof(ulong), "ulong" }, { typeof(float), "float" }, { typeof(double), "double" },
            { typeof(decimal), "decimal" }, { typeof(string), "string" }, { typeof(object), "object" }, { typeof(void), "void" },
        };

        /// <summary>
        /// The type as C# writes it: keyword aliases ("int"), T? for Nullable, element[] for
        /// arrays, Namespace.Outer.Name&lt;Args&gt; for generic and nested types.
        /// </summary>
        public static string GetFullGenericNameOrAlias(this Type type)
        {
            Guard.ArgumentNotNull(type, nameof(type));

            if (s_aliases.TryGetValue(type, out var alias))
                return alias;
            if (type.IsArray)
                return type.GetElementType().GetFullGenericNameOrAlias() + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            if (type.IsGenericParameter)
                return type.Name;

            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                return underlying.GetFullGenericNameOrAlias() + "?";

            // The generic definition is used so that FullName carries no assembly-qualified
            // arguments. FullName can be null, for example for types built from generic
            // parameters, and then Name is used instead.
            var name = (type.IsGenericType ? type.GetGenericTypeDefinition() : type).FullName ?? type.Name;
            // Reflection joins nested types with '+', which C# writes as '.'.
            name = name.Replace('+', '.');
            if (!type.IsGenericType)
                return name;

            // Strips the backtick arity, so Dictionary`2 over string and int becomes
            // "System.Collections.Generic.Dictionary<string, int>".
            return Regex.Replace(name, "`[0-9]+", string.Empty) + "<" + string.Join(", ", type.GetGenericArguments().Select(GetFullGenericNameOrAlias)) + ">";
        }
    }
}
