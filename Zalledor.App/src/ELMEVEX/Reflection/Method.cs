using System;
using System.Linq;
using System.Reflection;

namespace ELMEVEX.Reflection
{
    /// <summary>
    /// Calls a method by name on an object whose type is not known at compile time.
    /// </summary>
    public static class Method
    {
        /// <summary>
        /// The first method of the name whose parameter count matches args is called; an unknown
        /// name gives null.
        /// </summary>
        public static object Invoke(object obj, string methodName, bool nonPublic, params object[] args)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | (nonPublic ? BindingFlags.NonPublic : 0);
            var count = args?.Length ?? 0;
            var method = obj.GetType().GetMethods(flags).FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == count);
            return method?.Invoke(obj, args);
        }
    }
}
