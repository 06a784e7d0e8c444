using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Internal.Enums;

namespace Zalledor
{
    /// <summary>
    /// The rights of the user working now (AllarenAppContext.UserID): the employee rights
    /// (ePracownikUprawnienie) are bits of tb_pracownicy.p_uprawnieniapriv (a bigint, as the login
    /// query reads it); the program rights (eUPRAWNIENIA) are the numbers in the integer array
    /// tb_pracownicy.p_uprawnienia.
    /// </summary>
    public static class UserInfo
    {
        private static readonly object s_lock = new object();
        private static UserRights s_rights;

        /// <summary>
        /// While the context skips permission checks (the service mode's switch) every right is granted.
        /// </summary>
        public static bool HasPermission(eUPRAWNIENIA permission) => Data.LogicalContext.CTX.SkipPermissions || GetRights().Permissions.Contains((int)permission);
        public static bool HasPermission(ePracownikUprawnienie permission) => Data.LogicalContext.CTX.SkipPermissions || (GetRights().EmployeePermissions & (1L << (int)permission)) != 0;

        internal static void ClearCache()
        {
            lock (s_lock)
                s_rights = null;
        }

        /// <summary>
        /// Sets the current user's rights without reading them.
        /// </summary>
        internal static void SetRights(int userId, long employeePermissions, IEnumerable<int> permissions)
        {
            lock (s_lock)
                s_rights = new UserRights(userId, employeePermissions, new HashSet<int>(permissions));
        }

        private static UserRights GetRights()
        {
            var userId = AllarenAppContext.UserID;
            lock (s_lock)
            {
                if (s_rights != null && s_rights.UserId == userId)
                    return s_rights;
            }

            var rights = userId > 0 ? Load(userId) : new UserRights(userId, 0, new HashSet<int>());
            lock (s_lock)
                s_rights = rights;
            return rights;
        }

        private static UserRights Load(int userId)
        {
            using (var link = CoreDb.CreateLink())
            {
                var result = link.Execute("SELECT p_uprawnieniapriv, p_uprawnienia FROM tb_pracownicy WHERE p_idpracownika = {0}", userId);
                if (result.RowCount == 0)
                    return new UserRights(userId, 0, new HashSet<int>());

                var employee = result[0, 0] is DBNull || result[0, 0] == null ? 0L : Convert.ToInt64(result[0, 0]);
                var permissions = result[0, 1] is Array array ? array.Cast<object>().Where(x => x != null).Select(Convert.ToInt32) : Enumerable.Empty<int>();
                return new UserRights(userId, employee, new HashSet<int>(permissions));
            }
        }

        private class UserRights
        {
            public int UserId { get; }
            public long EmployeePermissions { get; }
            public HashSet<int> Permissions { get; }

            public UserRights(int userId, long employeePermissions, HashSet<int> permissions)
            {
                UserId = userId;
                EmployeePermissions = employeePermissions;
                Permissions = permissions;
            }
        }
    }
}
