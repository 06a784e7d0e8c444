using System;
using System.Reflection;

namespace FenraNix.Utils
{
    /// <summary>
    /// Reflection by member name. The nonPublic flags widen a lookup to non-public members; a
    /// member that is not found gives null, except in GetPropertyValue.
    /// </summary>
    public static class TypeUtils
    {
        public static PropertyInfo GetProperty(object obj, string propertyName, bool nonPublic = false)
        {
            Guard.ArgumentNotNull(obj, nameof(obj));
            return GetProperty(obj.GetType(), propertyName, nonPublic, false);
        }
        public static PropertyInfo GetProperty(Type type, string propertyName, bool nonPublic, bool isStatic)
        {
            Guard.ArgumentNotNull(type, nameof(type));
            // A property hidden by one of the same name (new) is the one the type declares last, as
            // the compiler binds it.
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetProperty(propertyName, GetFlags(nonPublic, isStatic) | BindingFlags.DeclaredOnly) is PropertyInfo property)
                    return property;
            return null;
        }

        /// <summary>
        /// Without parameterTypes the method is looked up by name alone.
        /// </summary>
        public static MethodInfo GetMethod(object obj, string methodName, bool nonPublic = false, Binder binder = null, Type[] parameterTypes = null)
        {
            Guard.ArgumentNotNull(obj, nameof(obj));

            var flags = GetFlags(nonPublic, false);
            return parameterTypes == null
                ? obj.GetType().GetMethod(methodName, flags)
                : obj.GetType().GetMethod(methodName, flags, binder, parameterTypes, null);
        }

        /// <summary>
        /// Throws MissingMemberException when the object has no such property.
        /// </summary>
        public static object GetPropertyValue(this object obj, string propertyName, bool nonPublic = false)
        {
            var property = GetProperty(obj, propertyName, nonPublic) ?? throw new MissingMemberException(obj.GetType().FullName, propertyName);
            return property.GetValue(obj, null);
        }
        /// <summary>
        /// defaultValue when the object is null, the name is empty, or there is no readable
        /// property of that name.
        /// </summary>
        public static object TryGetPropertyValue(this object obj, string propertyName, bool nonPublic = false, object defaultValue = null)
        {
            if (obj == null || string.IsNullOrEmpty(propertyName))
                return defaultValue;

            var property = GetProperty(obj, propertyName, nonPublic);
            return property != null && property.CanRead ? property.GetValue(obj, null) : defaultValue;
        }

        /// <summary>
        /// True when the type has a public parameterless constructor.
        /// </summary>
        public static bool HasDefaultConstructor(this Type type)
        {
            Guard.ArgumentNotNull(type, nameof(type));
            return type.GetConstructor(Type.EmptyTypes) != null;
        }

        internal static BindingFlags GetFlags(bool nonPublic, bool isStatic)
        {
            return BindingFlags.Public | (nonPublic ? BindingFlags.NonPublic : 0) | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
        }
    }
}
