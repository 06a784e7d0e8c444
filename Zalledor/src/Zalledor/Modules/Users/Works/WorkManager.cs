using Zalledor.Modules.Users.Unmanaged;

namespace Zalledor.Modules.Users.Works
{
    /// <summary>
    /// The users' works of the work time tracking. The open work is kept by the old core's work
    /// helper (<see cref="MUserWorkHelper"/>), which knows the signed-in user's work only.
    /// </summary>
    public static class WorkManager
    {
        /// <summary>
        /// The user's open work; null when the user has none.
        /// </summary>
        public static UserWork GetUserCurrentWork(int userId)
        {
            if (userId != AllarenAppContext.UserID)
                return null;

            var id = MUserWorkHelper.GetCurrentWorkID();
            if (id <= 0)
                return null;

            return new UserWork(id, userId, MUserWorkHelper.GetCurrentWorkStartDateTime());
        }
    }
}
