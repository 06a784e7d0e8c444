/*
 * Holds one employee's card: names, department, position and several phone numbers. The display
 * name is derived from the surname and first name, and ToString shows it.
 */
using VPhone.Framework;

namespace VPhone.Models
{
    /// <summary>
    /// An employee's card (tb_pracownicy).
    /// </summary>
    public class EmployeeModel
    {
        public int ID { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public string Department { get; set; }
        public string Position { get; set; }
        public string InnerPhoneNumber { get; set; }
        public string CellPhoneNumber { get; set; }
        public string PrivatePhoneNumber { get; set; }
        public string EmailAddresses { get; set; }

        /// <summary>
        /// Surname first, then first name, joined with a space by
        /// AllarenDataHelper.JoinWithoutNullOrEmpty, the same way ClientPersonModel builds its
        /// name.
        /// </summary>
        public string Name => AllarenDataHelper.JoinWithoutNullOrEmpty(" ", Surname, Firstname);

        public override string ToString()
        {
            // A null Name becomes an empty string.
            return Name ?? string.Empty;
        }
    }
}
