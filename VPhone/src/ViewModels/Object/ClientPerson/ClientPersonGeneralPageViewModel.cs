/*
 * Lays out a client person's page as general, address and contact sections, in that order. Each
 * child is created on first access through GetOrCreateChild and cached in its field. The address
 * and contact sections each have a CanRead property that decides whether they are readable.
 */
using FenraNix.UI.Annotations;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.ClientPerson
{
    [UIDisplay(typeof(ClientPersonNames))]
    [UIGroupOrder("/General", "/Address", "/Contact")]
    public class ClientPersonGeneralPageViewModel : UIViewModelElement<ClientPersonModel>
    {
        private ClientPersonGeneralViewModel _general;
        private ClientPersonAddressViewModel _address;
        private ClientPersonContactViewModel _contact;

        [UILayout]
        [UILabel(Show = false)]
        [UIGroup("General")]
        public ClientPersonGeneralViewModel General => GetOrCreateChild(ref _general);

        [UILayout]
        [UILabel(Show = false)]
        [UIGroup("Address")]
        public ClientPersonAddressViewModel Address => GetOrCreateChild(ref _address);

        /// <summary>
        /// The address group is readable exactly when the model's IsAddressEmpty flag is false.
        /// </summary>
        public bool AddressCanRead => !Model.IsAddressEmpty;

        [UILayout]
        [UILabel(Show = false)]
        [UIGroup("Contact")]
        public ClientPersonContactViewModel Contact => GetOrCreateChild(ref _contact);

        /// <summary>
        /// The contact section is readable only when the contact child reports
        /// HasContactInformation.
        /// </summary>
        public bool ContactCanRead => Contact != null && Contact.HasContactInformation;
    }
}
