using System;
using System.Threading;
using System.Threading.Tasks;

namespace Zalledor.Threading
{
    public static class AllarenTaskManager
    {
        /// <summary>
        /// Runs the work on a pool thread; its database links open that thread's own connection,
        /// not the caller's.
        /// </summary>
        public static Task RunWithNewDbContext(Action action) => Task.Run(action);

        public static Task RunWithNewDbContext(Func<Task> func, CancellationToken cancellationToken) => Task.Run(func, cancellationToken);
    }
}
