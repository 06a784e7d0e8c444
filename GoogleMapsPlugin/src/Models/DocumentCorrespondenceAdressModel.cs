/*
 * Holds a document's correspondence address as read by DocumentRepository, with the country record
 * looked up when requested.
 */
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DT;

namespace GoogleMapsPlugin.Models
{
    public class DocumentCorrespondenceAdressModel
    {
        public int CountryID {get;set; } = 0;
        /// <summary>
        /// An ID below 1, including the default 0, gives null instead of a lookup.
        /// </summary>
        public DTPowiat Country { get => CountryID < 1 ? null : (DTPowiat)DTManager.Default.GetDT<IPowiat>(CountryID); }
        public string City { get; set; }
        public string Street { get; set; }
        public string ZipCode { get; set; }
    }
}
