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
