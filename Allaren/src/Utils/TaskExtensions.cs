/*
 * Awaits any task and returns its result as an object, or null when the task carries no value.
 */
using System;
using System.Threading.Tasks;

namespace Allaren.Utils
{
    internal static class TaskExtensions
    {
        public static async Task<object> TryGetObjectResultAsync(this Task task)
        {
            if (task == null)
                throw new ArgumentNullException(nameof(task));

            if (task is Task<object> result)
                return await result.ConfigureAwait(false);

            await task.ConfigureAwait(false);

            // Tasks that are not generic, or whose Result type is named VoidTaskResult, carry no
            // value.
            if (!task.GetType().IsGenericType
                || task.GetType().GetProperty("Result")?.PropertyType.Name == "VoidTaskResult")
                return null;

            // The task has already completed here, so reading Result does not block.
            return task.GetType().GetProperty("Result").GetValue(task);
        }
    }
}
