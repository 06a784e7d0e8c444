/*
 * Looks up a company by id, or a user by id or login, mapping the first matching row to an object
 * and returning null when no row matches.
 */
using System.Linq;
using Zalledor.Identity;

namespace Zalledor.Data.DB
{
    /// <summary>
    /// A company (tb_firma).
    /// </summary>
    public class Company
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }

    public static class DatabaseRepository
    {
        public static DictionaryProvider DictionaryProvider { get; } = new DictionaryProvider();

        /// <summary>
        /// The quoted aliases match Company's property names, which is how ToObjects fills them.
        /// </summary>
        public static Company GetCompany(int id) => DbManager.Execute<Company>(
            "SELECT fm_index AS \"Id\", fm_nazwa AS \"Name\", fm_nazwaskr AS \"ShortName\" FROM tb_firma WHERE fm_index = {0}", id).FirstOrDefault();

        public static User GetUser(int id) => UserManager.GetUser(id);
        /// <summary>
        /// Appends the login filter to UserManager's shared user select.
        /// </summary>
        public static User GetUser(string login) => DbManager.Execute<User>(UserManager.SelectUsers + " WHERE p_login = {0}", login).FirstOrDefault();
    }
}
