/*
 * Read-only, single-row view of a client person's street, postal code and city, read directly from
 * ClientPersonModel.
 */
using FenraNix.UI.Annotations;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.ClientPerson
{
    [UIDisplay(typeof(ClientPersonNames))]
    public class ClientPersonAddressViewModel : UIViewModelElement<ClientPersonModel>
    {
        /// <summary>
        /// The street spans four columns; the postal code and city follow in columns 4 and 5.
        /// </summary>
        [UILayout(Row = 0, Column = 0, ColumnSpan = 4)]
        public string Street => Model.AddressStreet;

        [UILayout(Row = 0, Column = 4, ColumnSize = 2f)]
        public string ZipOrPostalCode => Model.AddressZipOrPostalCode;

        [UILayout(Row = 0, Column = 5, ColumnSize = 2f)]
        public string City => Model.AddressCity;
    }
}
