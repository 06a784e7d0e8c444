using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace FenraNix.Utils
{
    /// <summary>
    /// Helper extensions this assembly compiles for itself.
    /// </summary>
    internal static class WinFormsUtilsExtensions
    {
        public static int TryParseDefault(this string text, int defaultValue)
            => int.TryParse(text, out var value) ? value : defaultValue;

        /// <summary>
        /// Appends the text indented by count spaces, then a new line.
        /// </summary>
        public static StringBuilder AppendTab(this StringBuilder sb, int count, string text)
            => sb.Append(' ', Math.Max(0, count)).AppendLine(text);

        public static TValue TryGetValueDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
            => dictionary.TryGetValue(key, out var value) ? value : default;

        /// <summary>
        /// Runs the action in the context; the task ends when it has run (or failed).
        /// </summary>
        public static Task PostAsync(this SynchronizationContext context, Action action)
        {
            var tcs = new TaskCompletionSource<object>();
            context.Post(_ =>
            {
                try
                {
                    action();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }, null);
            return tcs.Task;
        }

        /// <summary>
        /// Awaits the task and gives its result, or null when it has none.
        /// </summary>
        public static async Task<object> TryGetObjectResultAsync(this Task task)
        {
            await task.ConfigureAwait(true);
            var type = task.GetType();
            if (!type.IsGenericType)
                return null;
            var result = type.GetProperty("Result")?.GetValue(task);
            // Tasks of no result are Task<VoidTaskResult> inside.
            return result != null && result.GetType().Name == "VoidTaskResult" ? null : result;
        }

        /// <summary>
        /// Days, hours, minutes and seconds, e.g. "1 d 02:03:04".
        /// </summary>
        public static string ToLongString(this TimeSpan value)
            => (value < TimeSpan.Zero ? "-" : "") + (value.Days != 0 ? Math.Abs(value.Days) + " d " : "") + value.ToString(@"hh\:mm\:ss");

        /// <summary>
        /// Whether the type is, or implements, a constructed type of the generic definition.
        /// </summary>
        public static bool ContainsGenericDefinition(this Type type, Type genericDefinition)
            => type.GetGenericArguments(genericDefinition) != null;

        /// <summary>
        /// The type arguments of the type's (or an implemented interface's or base type's)
        /// construction of the generic definition; null when there is none.
        /// </summary>
        public static Type[] GetGenericArguments(this Type type, Type genericDefinition)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == genericDefinition)
                    return t.GetGenericArguments();
            return type.GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == genericDefinition)?.GetGenericArguments();
        }

        public static int IndexOf<T>(this T[] array, T item) => Array.IndexOf(array, item);

        public static TypeCode GetTypeCode(this Type type) => Type.GetTypeCode(type);

        /// <summary>
        /// Calls an instance method by name (non-public ones too when nonPublic).
        /// </summary>
        public static object InvokeMethod(this object target, string name, bool nonPublic, params object[] arguments)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | (nonPublic ? BindingFlags.NonPublic : 0);
            var method = target.GetType().GetMethods(flags).First(x => x.Name == name && x.GetParameters().Length == arguments.Length);
            return method.Invoke(target, arguments);
        }

        /// <summary>
        /// The roots and every item under them, depth-first.
        /// </summary>
        public static IEnumerable<T> Recursive<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> itemsSelector)
            => roots.SelectMany(x => CollectionHelper.Recursive(x, itemsSelector));
    }
}
