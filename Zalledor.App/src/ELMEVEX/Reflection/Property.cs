/*
 * Finds a property by name through reflection and reads or writes it. Passing a Type switches the
 * lookup to that type's static properties. An unknown name makes GetValue return null and SetValue
 * do nothing.
 */
using System;
using System.Reflection;

namespace ELMEVEX.Reflection
{
    /// <summary>
    /// Reads and writes a property by name; a Type as obj selects the type's static property.
    /// </summary>
    public static class Property
    {
        public static object GetValue(object obj, string propertyName, bool nonPublic)
        {
            return Get(obj, propertyName, nonPublic)?.GetValue(obj is Type ? null : obj, null);
        }
        public static void SetValue(object obj, string propertyName, bool nonPublic, object value)
        {
            Get(obj, propertyName, nonPublic)?.SetValue(obj is Type ? null : obj, value, null);
        }

        private static PropertyInfo Get(object obj, string propertyName, bool nonPublic)
        {
            var type = obj as Type ?? obj.GetType();
            // The static and instance flags never combine, so with typeof(string) and "Name" the
            // lookup searches string's static properties and returns null, not "String".
            var flags = (obj is Type ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public | (nonPublic ? BindingFlags.NonPublic : 0);
            return type.GetProperty(propertyName, flags);
        }
    }
}
