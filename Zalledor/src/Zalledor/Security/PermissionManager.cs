using System;

namespace Zalledor.Security
{
    /// <summary>
    /// Permission checks made while a status is computed are not access attempts of the user:
    /// they run with access logging skipped on their thread.
    /// </summary>
    public static class PermissionManager
    {
        [ThreadStatic]
        private static bool s_skipAccessLogging;

        public static bool IsAccessLoggingSkipped => s_skipAccessLogging;

        /// <summary>
        /// A background recalculation of record permissions is running. This build has no record
        /// permission systems, so none runs.
        /// </summary>
        public static bool IsRecordsUpdateTaskRunning => false;

        public static T ExecuteWithSkipAccessLogging<T>(Func<T> func)
        {
            var previous = s_skipAccessLogging;
            s_skipAccessLogging = true;
            try
            {
                return func();
            }
            finally
            {
                s_skipAccessLogging = previous;
            }
        }
    }
}
