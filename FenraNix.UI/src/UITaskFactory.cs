using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenraNix.UI
{
    /// <summary>
    /// Starts background work of the UI through the app's task factory (UIPlatformSettings),
    /// or on the thread pool when the app set none.
    /// </summary>
    public static class UITaskFactory
    {
        public static Task Run(Action action) => Run(action, CancellationToken.None);
        public static Task Run(Action action, CancellationToken cancellationToken)
        {
            return Run(() =>
            {
                action();
                return Task.CompletedTask;
            }, cancellationToken);
        }
        public static Task Run(Func<Task> action) => Run(action, CancellationToken.None);
        public static Task Run(Func<Task> action, CancellationToken cancellationToken)
        {
            var factory = UIPlatformSettings.Current.TaskFactory;
            return factory != null ? factory(action, cancellationToken) : Task.Run(action, cancellationToken);
        }
        public static async Task<T> Run<T>(Func<T> action)
        {
            var result = default(T);
            await Run(() => { result = action(); });
            return result;
        }
    }
}
