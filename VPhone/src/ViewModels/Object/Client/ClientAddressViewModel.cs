/*
 * Read-only view of a client's address fields in two grid rows, used for both the main address and
 * the correspondence address. The Model override decides which one it shows: the instance that the
 * parent ClientGeneralPageViewModel returns as CorrespondenceAddress reads
 * base.Model.CorrespondenceAddress. Every other instance, including one with no such parent, reads
 * the client model itself.
 */
using FenraNix.UI.Annotations;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.Client
{
    [UIDisplay(typeof(ClientNames))]
    public class ClientAddressViewModel : UIViewModelElement<ClientModel>
    {
        /// <summary>
        /// The correspondence group of the client page shows the client's correspondence address.
        /// </summary>
        protected internal override ClientModel Model => this == GetParent<ClientGeneralPageViewModel>()?.CorrespondenceAddress ? base.Model.CorrespondenceAddress : base.Model;

        [UILayout(Row = 0, Column = 0, ColumnSpan = 3)]
        public string StreetAddress => Model.AddressStreet;

        /// <summary>
        /// Building and apartment numbers sit unlabelled to the right of the street in row 0, each
        /// in its own column.
        /// </summary>
        [UILayout(Row = 0, Column = 3, ColumnSize = 1f)]
        [UILabel(Show = false)]
        public string BuildingNumber => Model.AddressBuildingNumber;

        [UILayout(Row = 0, Column = 4, ColumnSize = 1f)]
        [UILabel(Show = false)]
        public string ApartmentNumber => Model.AddressApartmentNr;

        [UILayout(Row = 1, Column = 0, ColumnSize = 2f)]
        public string ZipOrPostalCode => Model.AddressZipOrPostalCode;

        [UILayout(Row = 1, Column = 1, ColumnSize = 5f)]
        public string City => Model.AddressCity;

        [UILayout(Row = 1, Column = 2, ColumnSize = 3f)]
        public string StateOrProvince => Model.AddressStateOrProvince;

        [UILayout(Row = 1, Column = 3, ColumnSpan = 2)]
        public string Country => Model.AddressCountry;

    }
}
