/*
 * View model for a secretary call. It adds commands to transfer the call to a secretary or to
 * reject that transfer, and it works out who is calling. If the model has no caller identity with
 * an ID, the identity is looked up by phone number in a background load and stored on the model.
 * Otherwise the stored identity is reused. Either way, the caller's card page opens only when the
 * identity has both an ID and a type.
 */
using System.Windows.Input;
using VPhone.Commands;
using VPhone.Data;
using VPhone.Logic.Voip;
using VPhone.Models;
using VPhone.Views;

namespace VPhone.ViewModels
{
    public class SecretaryPhoneCallViewModel : PhoneCallBaseViewModel
    {
        private IdentityModel _callerIdentity;

        public new SecretaryPhoneCall Model
        {
            get { return base.Model as SecretaryPhoneCall; }
        }

        public IdentityModel CallerIdentity
        {
            get { return _callerIdentity; }
            set { SetValue(() => CallerIdentity, ref _callerIdentity, value); }
        }

        #region Commands
        private ICommand _transferToSecretaryCommand;
        public ICommand TransferToSecretaryCommand
        {
            get
            {
                // Transfer needs a call in progress, while rejecting the transfer is allowed in
                // any state except ended, including ringing.
                return _transferToSecretaryCommand ?? (_transferToSecretaryCommand = new RelayCommand(delegate
                {
                    this.Model.TransferToSecretary();

                }, () => Ozeki.VoIP.CallStateEx.IsInCall(Model.State)));
            }
        }

        private ICommand _rejectTransferToSecretaryCommand;
        public ICommand RejectTransferToSecretaryCommand
        {
            get
            {
                return _rejectTransferToSecretaryCommand ?? (_rejectTransferToSecretaryCommand = new RelayCommand(delegate
                {
                    this.Model.RejectTransferToSecretary();

                }, () => !Ozeki.VoIP.CallStateEx.IsCallEnded(Model.State)));
            }
        }
        #endregion

        public SecretaryPhoneCallViewModel(SecretaryPhoneCall call)
            : base(call)
        {
            if (this.Model.CallerIdentity == null || this.Model.CallerIdentity.ID == null)
            {
                // The load targets CallerIdentity. The delegate also writes the result to the
                // model, so later view models for this call reuse it without a new lookup.
                LoadOnBackground(() => this.CallerIdentity, delegate
                {
                    this.Model.CallerIdentity = IdentityRepository.GetByTelephone(this.Model.Number);
                    OpenCard(this.Model.CallerIdentity.ID, this.Model.CallerIdentity.Type);
                    return this.Model.CallerIdentity;
                });
            }
            else
            {
                this.CallerIdentity = this.Model.CallerIdentity;
                OpenCard(this.Model.CallerIdentity.ID, this.Model.CallerIdentity.Type);
            }
        }

        private void OpenCard(int? id , IdentityType? type)
        {
            // Returns without navigating when either the ID or the type is missing, so an
            // unresolved caller opens no card.
            if (!id.HasValue || !type.HasValue)
                return;

            Program.MainWindow.GoToPage(ViewPageType.CallerView, new Logic.TypeAndID(type.Value, id.Value));
        }
    }
}
