using System;
using Zalledor.Data.DB;

namespace Zalledor.Modules.Users.Unmanaged
{
    /// <summary>
    /// The user's work time tracking, which the old native core kept. It is not part of this
    /// build, so no work is ever started and there is nothing to stop.
    /// </summary>
    public static class MUserWorkHelper
    {
        public static void Stop()
        {
        }

        /// <summary>
        /// The start of the user's open work; <see cref="DateTime.MinValue"/> when none is open.
        /// </summary>
        public static DateTime GetCurrentWorkStartDateTime() => DateTime.MinValue;
        /// <summary>
        /// The id of the user's open work record; 0 when none is open.
        /// </summary>
        public static int GetCurrentWorkID() => 0;
        /// <summary>
        /// The record the open work is done for; null when no work is open.
        /// </summary>
        public static RecordInfo GetCurrentWorkFor() => null;
    }
}
