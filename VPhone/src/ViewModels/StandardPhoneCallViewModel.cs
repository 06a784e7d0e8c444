/*
 * View model for a standard call. It adds the answer commands, a command that shows or creates a
 * linked event, and one that creates a client from the caller's number. The constructor works out
 * the caller identity. If the model has none with an ID, a background load looks it up by number,
 * then records the call in history (updating it if the call already has an ID, adding it
 * otherwise) and opens the caller card. Otherwise the stored identity is reused and the card opens
 * at once.
 */
using System.Windows.Input;
using VPhone.Commands;
using VPhone.Data;
using VPhone.Logic.Voip;
using VPhone.Models;
using VPhone.Views;
using Allaren = VPhone.Data.Allaren;

namespace VPhone.ViewModels
{
    public class StandardPhoneCallViewModel : PhoneCallBaseViewModel
    {
        private IdentityModel _callerIdentity;

        public new StandardPhoneCall Model
        {
            get { return base.Model as StandardPhoneCall; }
        }
        public IdentityModel CallerIdentity
        {
            get { return _callerIdentity; }
            set { SetValue(() => CallerIdentity, ref _callerIdentity, value); }
        }

        #region Commands
        private ICommand _answerCommand;
        public ICommand AnswerCommand
        {
            get
            {
                // Plain answer is disabled when recording starts automatically, which leaves only
                // answer-and-record for a ringing call.
                return _answerCommand ?? (_answerCommand = new RelayCommand(delegate
                {
                    this.Model.Answer();

                }, () => Ozeki.VoIP.CallStateEx.IsRinging(Model.State) && !ApplicationInfo.RecordAutoStart));
            }
        }
        private ICommand _answerandRecordCommand;
        public ICommand AnswerAndRecordCommand
        {
            get
            {
                return _answerandRecordCommand ?? (_answerandRecordCommand = new RelayCommand(delegate
                {
                    this.Model.AnswerAndRecord();

                }, () => Ozeki.VoIP.CallStateEx.IsRinging(Model.State)));
            }
        }

        private ICommand _showEventCommand;
        public ICommand ShowEventCommand
        {
            get
            {
                return _showEventCommand ?? (_showEventCommand = new RelayCommand(delegate
                {
                    // Enabled only once the call has a history ID, which the query and both
                    // dialogs use. The history row's event column is read first, so an event
                    // created after the model was loaded is still found. A null result keeps any
                    // EventID already on the model.
                    var query = @"SELECT vph_event FROM tb_vphone_history WHERE vph_id={0}";
                    var id = DbManager.ExecuteScalar<int?>(query, Model.ID.Value);
                    if (id.HasValue)
                        Model.EventID = id;
                    if(Model.EventID != null)
                    {
                        Allaren.Integration.ShowEventAllarenDialog(Model.EventID.Value);
                    }
                    else
                    {
                        // With no event, the create dialog opens filled in from the caller. The
                        // client ID is the identity's own ID when the identity is a client, or
                        // else its connected object's ID when that object is a client. The person
                        // ID is set only for a client person. For example, a client person
                        // connected to client 7 gives clientId 7 and personId equal to the
                        // person's own ID.
                        int? clientId = null;
                        int? personId = null;

                        if (Model.CallerIdentity?.Type == IdentityType.Client)
                        {
                            clientId = Model.CallerIdentity.ID;
                        }
                        else if (Model.CallerIdentity?.ConnectedObjectType == IdentityType.Client)
                        {
                            clientId = Model.CallerIdentity.ConnectedObjectID;
                        }

                        if (Model.CallerIdentity?.Type == IdentityType.ClientPerson)
                        {
                            personId = Model.CallerIdentity.ID;
                        }

                        Allaren.Integration.ShowEventCreateAllarenDialog(Model.ID.Value, clientId, personId);
                    }

                }, () => Model.ID.HasValue));
            }
        }

        private ICommand _createClientCommand;
        public ICommand CreateClientCommand
        {
            get
            {
                // Enabled only while the caller is unresolved, meaning there is no identity or the
                // identity has no ID.
                return _createClientCommand ?? (_createClientCommand = new RelayCommand(delegate
                {
                    Allaren.Integration.ShowClientCreateAllarenDialog(this.Model.Number);

                }, () => this.Model.CallerIdentity == null || this.Model.CallerIdentity.ID == null));
            }
        }

        #endregion
        public StandardPhoneCallViewModel(StandardPhoneCall model) : base(model)
        {
            if (Model.CallerIdentity == null || Model.CallerIdentity.ID == null)
            {
                LoadOnBackground(() => this.CallerIdentity, delegate
                {
                    this.Model.CallerIdentity = IdentityRepository.GetByTelephone(this.Model.Number);
                    if (Model.ID.HasValue)
                    {
                        HistoryRepository.Update(Model);
                    }
                    else
                    {
                        HistoryRepository.Add(Model);
                    }

                    OpenCard(this.Model.CallerIdentity);
                    return this.Model.CallerIdentity;
                });
            }
            else
            {
                this.CallerIdentity = this.Model.CallerIdentity;
                OpenCard(this.Model.CallerIdentity);
            }
        }

        private void OpenCard(IdentityModel identity)
        {
            // An unknown identity navigates with a null target. Otherwise both Type and ID are
            // read with .Value, so a known identity must have both set, because .Value on a null
            // one throws.
            var typeAndId = identity.IsUnknown ? null : new Logic.TypeAndID(identity.Type.Value, identity.ID.Value);
            Program.MainWindow.GoToPage(ViewPageType.CallerView, typeAndId);
        }
    }
}
