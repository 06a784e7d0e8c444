/*
 * Lays out the client's general page as general data, address, correspondence address and contact
 * sections, in that order. Each section is a child view model created through GetOrCreateChild and
 * cached in its field.
 */
using FenraNix.UI.Annotations;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.Client
{
    [UIDisplay(typeof(ClientNames))]
    [UIGroupOrder("/General", "/Address", "/CorrespondenceAddress", "/Contact", "/Balance")]
    public class ClientGeneralPageViewModel : UIViewModelElement<ClientModel>
    {
        private ClientGeneralViewModel _general;
        private ClientAddressViewModel _address;
        /// <summary>
        /// A second ClientAddressViewModel. ClientAddressViewModel tells itself apart from _address
        /// by comparing itself with this property, and then reads the correspondence address.
        /// </summary>
        private ClientAddressViewModel _correspondenceAddress;
        private ClientContactViewModel _contact;

        [UILayout]
        [UILabel(Show = false)]
        [UIGroup("General")]
        public ClientGeneralViewModel General => GetOrCreateChild(ref _general);

        [UILayout]
        [UILabel(Show = false)]
        [UIGroup("Address")]
        public ClientAddressViewModel Address => GetOrCreateChild(ref _address);

        [UILayout]
        [UILabel(Show = false)]
        [UIGroup("CorrespondenceAddress")]
        public ClientAddressViewModel CorrespondenceAddress => GetOrCreateChild(ref _correspondenceAddress);

        /// <summary>
        /// The correspondence section is readable only when the client's
        /// DifferentCorrespondenceAddress flag is set.
        /// </summary>
        public bool CorrespondenceAddressCanRead => Model.DifferentCorrespondenceAddress;

        [UILayout]
        [UILabel(Show = false)]
        [UIGroup("Contact")]
        public ClientContactViewModel Contact => GetOrCreateChild(ref _contact);

        /// <summary>
        /// The contact section is readable only when the contact child reports
        /// HasContactInformation.
        /// </summary>
        public bool ContactCanRead => Contact != null && Contact.HasContactInformation;
    }
}
