using System;

namespace Zalledor.Security
{
    public static class PermissionManager
    {
        /// <summary>
        /// A background recalculation of record permissions is running. This build has no record
        /// permission systems, so none runs.
        /// </summary>
        public static bool IsRecordsUpdateTaskRunning => false;

        /// <summary>
        /// Permission checks made while a status is computed are not access attempts of the user.
        /// This program logs no access attempts, so the function just runs.
        /// </summary>
        public static T ExecuteWithSkipAccessLogging<T>(Func<T> func) => func();
    }
}
