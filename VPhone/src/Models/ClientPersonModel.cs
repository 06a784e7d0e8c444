/*
 * Holds one contact person of a client as loaded into the person list and card. Its address and
 * its joined phone and e-mail lists are plain settable strings. The display name is derived from
 * the surname and first name, and ToString shows it.
 */
using VPhone.Framework;

namespace VPhone.Models
{
    /// <summary>
    /// A person of a client (tb_klientosoby). Phone numbers and e-mail addresses are lists joined
    /// with 'É'.
    /// </summary>
    public class ClientPersonModel
    {
        public int ID { get; set; }
        public int ClientID { get; set; }
        public string ClientName { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public string Position { get; set; }
        public string PositionTitle { get; set; }
        public string Influence { get; set; }

        public string AddressStreet { get; set; }
        public string AddressZipOrPostalCode { get; set; }
        public string AddressCity { get; set; }
        /// <summary>
        /// True only when street, postal code and city are all null or empty; any one filled part,
        /// such as a city alone, makes it false.
        /// </summary>
        public bool IsAddressEmpty => string.IsNullOrEmpty(AddressStreet) && string.IsNullOrEmpty(AddressZipOrPostalCode) && string.IsNullOrEmpty(AddressCity);

        public string PhoneNumbers { get; set; }
        public string EmailAddresses { get; set; }

        /// <summary>
        /// Surname comes before the first name, e.g. "Nowak Anna", both passed through
        /// AllarenDataHelper.JoinWithoutNullOrEmpty with a space.
        /// </summary>
        public string Name => AllarenDataHelper.JoinWithoutNullOrEmpty(" ", Surname, Firstname);

        public override string ToString()
        {
            // The ?? keeps ToString from returning null when Name is null.
            return Name ?? string.Empty;
        }
    }
}
