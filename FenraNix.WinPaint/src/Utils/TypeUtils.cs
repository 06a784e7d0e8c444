/*
 * Reflection helpers: finding the first attribute of a given type in a component-model attribute
 * collection, and finding the type arguments with which a type implements or inherits a generic
 * type definition.
 */
using System;
using System.ComponentModel;

namespace FenraNix.Utils
{
    internal static class TypeUtils
    {
        public static T GetFirstOrDefault<T>(AttributeCollection collection) where T : Attribute
        {
            foreach (var i in collection)
            {
                if (i is T t)
                    return t;
            }

            // Null when no attribute of that type is present.
            return default;
        }
        /// <summary>
        /// For an interface definition the type itself is checked first and then each interface it
        /// implements; for a class definition the base-type chain is walked from the type itself
        /// upward. For example, List&lt;int&gt; against IEnumerable&lt;&gt; gives [int]. A
        /// definition that is not generic, or no match, gives an empty array.
        /// </summary>
        public static Type[] GetGenericArguments(Type type, Type genericTypeDefinition)
        {
            if (!genericTypeDefinition.IsGenericTypeDefinition)
                return Type.EmptyTypes;

            if (genericTypeDefinition.IsInterface)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition().Equals(genericTypeDefinition))
                    return type.GetGenericArguments();

                foreach (var t in type.GetInterfaces())
                    if (t.IsGenericType && t.GetGenericTypeDefinition().Equals(genericTypeDefinition))
                        return t.GetGenericArguments();
            }
            else
            {
                for (var t = type; t != null; t = t.BaseType)
                    if (t.IsGenericType && t.GetGenericTypeDefinition().Equals(genericTypeDefinition))
                        return t.GetGenericArguments();
            }

            return new Type[0];
        }
    }
}
