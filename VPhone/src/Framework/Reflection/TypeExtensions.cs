using System;
using System.Linq;

namespace VPhone.Framework.Reflection
{
    /// <summary>
    /// Type helpers of the settings store.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// The full name with the generic arguments written out, e.g.
        /// "System.Collections.Generic.List&lt;System.String&gt;".
        /// </summary>
        public static string GetFullGenericName(this Type type)
        {
            if (!type.IsGenericType)
                return type.FullName ?? type.Name;
            var name = type.GetGenericTypeDefinition().FullName ?? type.Name;
            return name.Substring(0, name.IndexOf('`')) + "<" + string.Join(",", type.GetGenericArguments().Select(GetFullGenericName)) + ">";
        }

        /// <summary>
        /// The first attribute of the type found on the type, its base types or the interfaces it
        /// implements; null when there is none.
        /// </summary>
        public static T TryGetFirstAttributeIncludingAssignableTypes<T>(this Type type) where T : Attribute
        {
            return type.GetCustomAttributes(typeof(T), true).OfType<T>().FirstOrDefault()
                   ?? type.GetInterfaces().SelectMany(x => x.GetCustomAttributes(typeof(T), true).OfType<T>()).FirstOrDefault();
        }
    }
}
