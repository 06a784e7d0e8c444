namespace FenraNix.UI.BlazorForms
{
    internal static class BlazorFormsUtilsExtensions
    {
        /// <summary>
        /// The index of the first item that matches, or -1.
        /// </summary>
        public static int IndexOf<T>(this IList<T> list, Func<T, bool> predicate)
        {
            for (var i = 0; i < list.Count; i++)
                if (predicate(list[i]))
                    return i;
            return -1;
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>
        /// The roots and every item under them, depth-first.
        /// </summary>
        public static IEnumerable<T> Recursive<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> itemsSelector)
            => roots.SelectMany(x => CollectionHelper.Recursive(x, itemsSelector));

        /// <summary>
        /// The first item of the type, or the given value when there is none.
        /// </summary>
        public static T FirstOfTypeOrDefault<T>(this IEnumerable source, T defaultValue)
        {
            foreach (var item in source)
                if (item is T result)
                    return result;
            return defaultValue;
        }

        /// <summary>
        /// The value of the key, or the default value when the key is absent.
        /// </summary>
        public static TValue TryGetValueDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
            => dictionary.TryGetValue(key, out var value) ? value : defaultValue;

        /// <summary>
        /// The text with its first letter in upper case ("pon." becomes "Pon.").
        /// </summary>
        public static string ToUpperFirstLetter(this string text)
            => string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);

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
    }
}
