/*
 * Base view model for any call type. It wraps an IVoipCall and exposes the commands all call types
 * share: hang up, hold, unhold, recording control and microphone mute. Each command is created on
 * first read and cached, runs one method on the model, and works out whether it is enabled from
 * the model's call state whenever the UI asks. The recording commands also depend on CanRecord,
 * which the conference view turns off for its participants. Derived view models hide Model behind
 * a typed property but read the same stored reference.
 */
using System.Windows.Input;
using VPhone.Commands;
using VPhone.Data;
using VPhone.Framework;
using VPhone.Logic.Voip;
using VPhone.Models;

namespace VPhone.ViewModels
{
    public class PhoneCallBaseViewModel : MyViewModelBase
    {
        /// <summary>
        /// Defaults to true, so a call can record unless someone turns this off.
        /// </summary>
        private bool _canRecord = true;

        public IVoipCall Model { get; }

        public bool CanRecord
        {
            get { return _canRecord; }
            set { SetValue("CanRecord", ref _canRecord, value); }
        }

        public PhoneCallBaseViewModel(IVoipCall model)
        {
            AllarenGuard.ArgumentNotNull(model, "model");
            this.Model = model;
        }

        #region Commands
        private ICommand _hangUpCommand;
        public ICommand HangUpCommand
        {
            get
            {
                // Enabled in every state except ended, so a call that is still ringing can also be
                // hung up.
                return _hangUpCommand ?? (_hangUpCommand = new RelayCommand(delegate
                {
                    this.Model.HangUp();

                }, () => !Ozeki.VoIP.CallStateEx.IsCallEnded(Model.State)));
            }
        }
        private ICommand _holdCommand;
        public ICommand HoldCommand
        {
            get
            {
                // Hold and unhold use the same condition: the call must be in progress and
                // outgoing. An incoming call can't be held from here, even after it connects.
                return _holdCommand ?? (_holdCommand = new RelayCommand(delegate
                {
                    this.Model.Hold();

                }, () => Ozeki.VoIP.CallStateEx.IsInCall(Model.State) && !Model.IsIncoming));
            }
        }
        private ICommand _unholdCommand;
        public ICommand UnholdCommand
        {
            get
            {
                return _unholdCommand ?? (_unholdCommand = new RelayCommand(delegate
                {
                    this.Model.Unhold();

                }, () => Ozeki.VoIP.CallStateEx.IsInCall(Model.State) && !Model.IsIncoming));
            }
        }

        private ICommand _startRecordCommand;
        public ICommand StartRecordCommand
        {
            get
            {
                // Start, stop and pause are enabled together, whenever the call is in progress and
                // CanRecord is true. None of them checks whether a recording is already running.
                return _startRecordCommand ?? (_startRecordCommand = new RelayCommand(delegate
                {
                    this.Model.StartRecord();

                }, () => Ozeki.VoIP.CallStateEx.IsInCall(Model.State) && CanRecord));
            }
        }
        private ICommand _stopRecordCommand;
        public ICommand StopRecordCommand
        {
            get
            {
                return _stopRecordCommand ?? (_stopRecordCommand = new RelayCommand(delegate
                {
                    this.Model.StopRecord();

                }, () => Ozeki.VoIP.CallStateEx.IsInCall(Model.State) && CanRecord));
            }
        }
        private ICommand _pauseRecordCommand;
        public ICommand PauseRecordCommand
        {
            get
            {
                return _pauseRecordCommand ?? (_pauseRecordCommand = new RelayCommand(delegate
                {
                    this.Model.PauseRecord();

                }, () => Ozeki.VoIP.CallStateEx.IsInCall(Model.State) && CanRecord));
            }
        }

        private ICommand _muteMicrophoneCommand;
        public ICommand MuteMicrophoneCommand
        {
            get
            {
                // Mute and unmute are both enabled for the whole of an active call, whatever the
                // current mute state.
                return _muteMicrophoneCommand ?? (_muteMicrophoneCommand = new RelayCommand(delegate
                {
                    this.Model.MuteMicrophone();

                }, () => Ozeki.VoIP.CallStateEx.IsInCall(Model.State)));
            }
        }
        private ICommand _unmuteMicrophoneCommand;
        public ICommand UnmuteMicrophoneCommand
        {
            get
            {
                return _unmuteMicrophoneCommand ?? (_unmuteMicrophoneCommand = new RelayCommand(delegate
                {
                    this.Model.UnmuteMicrophone();

                }, () => Ozeki.VoIP.CallStateEx.IsInCall(Model.State)));
            }
        }

        #endregion
    }
}
