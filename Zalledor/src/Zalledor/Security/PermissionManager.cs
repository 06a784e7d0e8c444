using System;
using Zalledor.Internal.Enums;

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

        /// <summary>
        /// The record permission system of the table of the records of the type (a table
        /// declared as ITableInfoWithRecordPermissionsSystem). No table of this build declares
        /// one.
        /// </summary>
        public static IRecordPermissionSystem GetRecordPermissionSystem(eDataType dataType) =>
            throw new ArgumentException($"No table of {dataType} has a record permission system.", nameof(dataType));
    }

    /// <summary>
    /// The rights a table's records carry of their own.
    /// </summary>
    public interface IRecordPermissionSystem
    {
        /// <summary>
        /// Computes the rights of every record again.
        /// </summary>
        void Rebuild();
    }
}
