using System;

namespace Zalledor
{
    /// <summary>
    /// Who is working: the logged-in user (and the real one when acting for another), the
    /// company and office, and the service/developer modes.
    /// </summary>
    public static class AllarenAppContext
    {
        /// <summary>
        /// The login service the host exports (035's AllarenAppContextManager).
        /// </summary>
        public static IAllarenAppContextManager Manager { get; set; }

        public static int UserID { get; set; }
        /// <summary>
        /// The user who logged in; differs from UserID while working on another user's
        /// permissions.
        /// </summary>
        public static int RealUserID { get; set; }
        public static string UserLogin { get; set; }
        public static string UserProfileName => ApplicationInfo.ProfileName;

        public static int CompanyID { get; set; }
        public static int? CompanyOfficeID { get; set; }
        /// <summary>
        /// The company's index in per-company arrays (tm_hasla.tm_oddzial).
        /// </summary>
        public static int CompanyTableIndex { get; set; }

        public static bool ServiceMode => Internal.AllarenUserModeManager.ServiceModeEnabled;
        /// <summary>
        /// Developer features: in service mode on a developers' database.
        /// </summary>
        public static bool DeveloperMode => ServiceMode && IsDevelopersDatabase;

        public static bool IsTestDatabase => Manager?.IsTestDatabase ?? false;
        public static bool IsDevelopersDatabase => Manager?.IsDevelopersDatabase ?? false;

        public static event EventHandler UserLoggedIn;

        /// <summary>
        /// Called once a user has logged in (or the user was switched).
        /// </summary>
        public static void OnUserLogin(int userId)
        {
            UserID = userId;
            if (RealUserID == 0)
                RealUserID = userId;
            UserInfo.ClearCache();
            UserLoggedIn?.Invoke(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Logs users in against the database.
    /// </summary>
    public interface IAllarenAppContextManager
    {
        bool IsTestDatabase { get; }
        bool IsDevelopersDatabase { get; }

        int LoginUser(string login, string password, bool switchContext, bool allowIgnorePasswordCheckForServiceMode);
        int VerifyUser(string login, string password);
    }
}
