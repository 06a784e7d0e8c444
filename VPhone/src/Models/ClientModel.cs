namespace VPhone.Models
{
    /// <summary>
    /// A client's card (tb_klient). Phone numbers, e-mail and website addresses are lists joined
    /// with 'É'.
    /// </summary>
    public class ClientModel
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public int Type { get; set; }
        public int StatusID { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string DocumentIdentityNumber { get; set; }
        public string Issuer { get; set; }
        public string IssueDate { get; set; }
        public string Nip { get; set; }
        public string Regon { get; set; }

        public string AddressStreet { get; set; }
        public string AddressBuildingNumber { get; set; }
        public string AddressApartmentNr { get; set; }
        public string AddressZipOrPostalCode { get; set; }
        public string AddressCity { get; set; }
        public string AddressStateOrProvince { get; set; }
        public string AddressCountry { get; set; }
        public bool DifferentCorrespondenceAddress { get; set; }
        /// <summary>
        /// The correspondence address in the Address fields (tb_klient's k_k* columns).
        /// </summary>
        public ClientModel CorrespondenceAddress { get; set; }

        public string PhoneNumbers { get; set; }
        public string EmailAddresses { get; set; }
        public string WebsiteAddress { get; set; }
    }
}
