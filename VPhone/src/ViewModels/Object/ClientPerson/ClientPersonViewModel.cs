/*
 * Top-level view of a client person with a general tab and a call history tab. Its display text is
 * the model's own ToString.
 */
using FenraNix.UI.Annotations;
using VPhone.Controllers;
using VPhone.Data;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.ClientPerson
{
    [UIController(typeof(ClientPersonController))]
    [UIGroupOrder("/Tabs/General", "/Tabs/History")]
    [UIDisplay(typeof(ClientPersonNames))]
    public class ClientPersonViewModel : UIViewModel<Models.ClientPersonModel>
    {
        private ClientPersonGeneralPageViewModel _general;
        private HistoryFilter _history;

        [UILayout]
        [UIGroup("Tabs/General")]
        public ClientPersonGeneralPageViewModel General => GetOrCreateChild(ref _general);

        /// <summary>
        /// The history filter is built once and carries both the owning client's ID and this
        /// person's ID.
        /// </summary>
        [UILayout(ColumnSizeMode = SizeMode.Fill, RowSizeMode = SizeMode.Fill)]
        [UIEditor(typeof(Controls.CallerHistoryControl), "Filter")]
        [UILabel(Show = false)]
        [UIGroup("Tabs/History")]
        public HistoryFilter History => _history ?? (_history = new HistoryFilter { ClientID = Model.ClientID, ClientPersonID = Model.ID });
        /// <summary>
        /// The history tab is always writable.
        /// </summary>
        public bool HistoryCanWrite => true;

        public ClientPersonViewModel(Models.ClientPersonModel model) : base(model)
        {

        }
        public override string ToString()
        {
            return Model.ToString();
        }
    }
}
