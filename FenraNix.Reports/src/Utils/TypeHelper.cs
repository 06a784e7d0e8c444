using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace FenraNix.Utils
{
    internal static class TypeHelper
    {
        private static readonly Type[] s_aliases =
        {
            typeof(bool), typeof(byte), typeof(sbyte), typeof(char), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(string), typeof(object)
        };

        /// <summary>
        /// Resolves a type by its assembly-qualified or full name, searching the loaded assemblies
        /// when the name carries no assembly.
        /// </summary>
        public static Type GetType(string typeName, bool throwOnError)
        {
            // C# names as GetFullGenericNameOrAlias writes them: aliases, T? and T[].
            if (typeName.EndsWith("?"))
                return GetType(typeName.Substring(0, typeName.Length - 1), throwOnError) is { } underlying ? typeof(Nullable<>).MakeGenericType(underlying) : null;
            if (typeName.EndsWith("[]"))
                return GetType(typeName.Substring(0, typeName.Length - 2), throwOnError)?.MakeArrayType();

            var type = s_aliases.FirstOrDefault(x => x.GetFullGenericNameOrAlias() == typeName)
                       ?? Type.GetType(typeName, false)
                       ?? AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(typeName, false)).FirstOrDefault(x => x != null);
            if (type == null && throwOnError)
                throw new TypeLoadException($"Type \"{typeName}\" not found.");
            return type;
        }
        /// <summary>
        /// True when the type is, derives from or implements a type made from the generic
        /// definition (for example ICollection&lt;&gt;).
        /// </summary>
        public static bool ContainsGenericDefinition(this Type type, Type genericDefinition)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == genericDefinition)
                    return true;
            return type.GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == genericDefinition);
        }
        /// <summary>
        /// The members of a member access lambda from the root outwards: x =&gt; x.A.B gives A, B.
        /// </summary>
        public static IEnumerable<MemberInfo> GetMemberChain<T, TMember>(this Expression<Func<T, TMember>> member)
        {
            var chain = new List<MemberInfo>();
            for (var e = member.Body as MemberExpression; e != null; e = e.Expression as MemberExpression)
                chain.Insert(0, e.Member);
            return chain;
        }
    }
}
