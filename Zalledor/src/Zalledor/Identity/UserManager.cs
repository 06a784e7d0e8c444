using System.Collections.Generic;
using System.Linq;
using FenraNix.DB;
using Zalledor.Data.DB;

namespace Zalledor.Identity
{
    /// <summary>
    /// An employee who may use the program (tb_pracownicy).
    /// </summary>
    public class User
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// The user this user has handed their rights to; 0 when none.
        /// </summary>
        public int DelegatedPermissionsForUserID { get; set; }

        public override string ToString() => FullName;
    }

    public static class UserManager
    {
        internal const string SelectUsers = "SELECT p_idpracownika AS \"Id\", p_login AS \"Login\", trim(coalesce(p_imie, '') || ' ' || coalesce(p_nazwisko, '')) AS \"FullName\", " +
            "coalesce(p_delegowaneuprawnienia, 0) AS \"DelegatedPermissionsForUserID\" FROM tb_pracownicy";

        /// <summary>
        /// The active users.
        /// </summary>
        public static IList<User> Users => DbManager.Execute<User>(SelectUsers + " WHERE p_czyaktywny ORDER BY p_idpracownika");

        /// <summary>
        /// The user with that id, or null.
        /// </summary>
        public static User GetUser(int id) => DbManager.Execute<User>(SelectUsers + " WHERE p_idpracownika = {0}", id).FirstOrDefault();
    }
}
