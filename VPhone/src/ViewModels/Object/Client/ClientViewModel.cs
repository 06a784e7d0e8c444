/*
 * Top-level client view with three tabs: the general page, the client's people and the call
 * history. Children and lists are created on first access and kept for the view model's lifetime.
 * ToString builds a display text from the client type and the identity.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Annotations;
using VPhone.Controllers;
using VPhone.Data;
using VPhone.Framework;
using VPhone.Framework.Collections;
using VPhone.Models;
using VPhone.ResourcesClasses;
using VPhone.ViewModels.Object.ClientPerson;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.Client
{
    [UIController(typeof(ClientController))]
    [UIGroupOrder("/Tabs/General", "/Tabs/ClientPeople", "/Tabs/History")]
    [UIDisplay(typeof(ClientNames))]
    public class ClientViewModel : UIViewModel<ClientModel>
    {
        private ClientGeneralPageViewModel _general;
        private IList<ClientPersonViewModel> _people;
        private HistoryFilter _history;

        [UILayout]
        [UIGroup("Tabs/General")]
        [UILabel(Show = false)]
        public ClientGeneralPageViewModel General => GetOrCreateChild(ref _general);

        [UIGroup("Tabs/ClientPeople")]
        public IList<ClientPersonViewModel> People
        {
            get
            {
                // People are loaded from ClientPersonRepository once, on first read, and wrapped
                // as ClientPersonViewModels in a read-only list. Later changes in the repository
                // are not picked up by this instance.
                if (_people == null)
                {
                    var people = ClientPersonRepository.GetByClient(Model.ID);
                    _people = new ReadOnlyProxyList<ClientPersonViewModel>(people.Select(x => new ClientPersonViewModel(x)).ToList());
                }

                return _people;
            }
        }

        /// <summary>
        /// The history filter is created once and carries this client's ID.
        /// </summary>
        [UILayout(ColumnSizeMode = SizeMode.Fill, RowSizeMode = SizeMode.Fill)]
        [UIEditor(typeof(Controls.CallerHistoryControl), "Filter")]
        [UILabel(Show = false)]
        [UIGroup("Tabs/History")]
        public HistoryFilter History => _history ?? (_history = new HistoryFilter { ClientID = Model.ID });
        public bool HistoryCanWrite => true;

        public ClientViewModel(ClientModel model) : base(model)
        {

        }
        public override string ToString()
        {
            // Chooses a label for Person, for Farmer, and one for every other type. For example, a
            // company whose identity text is "Acme" yields "Firma: Acme".
            var type = General.General.Type == ClientType.Person
                ? "Osoba"
                : (General.General.Type == ClientType.Farmer ? "Rolnik" : "Firma");
            return AllarenDataHelper.JoinWithoutNullOrEmpty(": ", type, General.General.Identity.ToString());
        }
    }
}
