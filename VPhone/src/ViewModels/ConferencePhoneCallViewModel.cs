/*
 * Presents a conference call to the UI. The base class supplies the shared call commands, and this
 * subclass adds the answer commands and keeps a list of view models, one per participant. The list
 * is built in the constructor and rebuilt in full each time the call raises ParticipantsChanged.
 * That rebuild runs on the UI thread and then brings the main window to the front. Participant
 * view models are created with CanRecord off, so their record commands stay disabled while the
 * conference's own record commands stay available.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Input;
using VPhone.Commands;
using VPhone.Data;
using VPhone.Logic.Voip;
using VPhone.Models;

namespace VPhone.ViewModels
{
    public class ConferencePhoneCallViewModel : PhoneCallBaseViewModel
    {
        private IList<StandardPhoneCallViewModel> _participantSource;

        /// <summary>
        /// Hides the base Model to expose the conference type. The constructor accepts only a
        /// ConferencePhoneCall, so the 'as' cast finds that type.
        /// </summary>
        public new ConferencePhoneCall Model
        {
            get { return base.Model as ConferencePhoneCall; }
        }

        public IList<StandardPhoneCallViewModel> ParticipantSource
        {
            get { return _participantSource; }
            private set { SetValue(() => ParticipantSource, ref _participantSource, value); }
        }
        #region Commands
        private ICommand _answerCommand;
        public ICommand AnswerCommand
        {
            get
            {
                // Created on first read and then cached, so bindings always get the same command
                // instance. It is enabled only while the call state counts as ringing.
                return _answerCommand ?? (_answerCommand = new RelayCommand(delegate
                {
                    Model.Answer();

                }, () => Ozeki.VoIP.CallStateEx.IsRinging(Model.State)));
            }
        }
        private ICommand _answerandRecordCommand;
        public ICommand AnswerAndRecordCommand
        {
            get
            {
                return _answerandRecordCommand ?? (_answerandRecordCommand = new RelayCommand(delegate
                {
                    Model.AnswerAndRecord();

                }, () => Ozeki.VoIP.CallStateEx.IsRinging(Model.State)));
            }
        }

        #endregion

        public ConferencePhoneCallViewModel(ConferencePhoneCall call)
            : base(call)
        {
            this.ParticipantSource = call.Participants.Select(x => new StandardPhoneCallViewModel(x){ CanRecord = false}).ToList();
            this.Model.ParticipantsChanged += Model_ParticipantsChanged;


        }

        private void Model_ParticipantsChanged(object sender, EventArgs e)
        {
            Action work = delegate
            {
                var model = sender as ConferencePhoneCall;
                if (model == null)
                    return;

                // Builds a new list and assigns it instead of editing the old one, so the setter
                // raises one change notification and the UI rebinds to new wrappers.
                this.ParticipantSource = model.Participants.Select(x => new StandardPhoneCallViewModel(x){ CanRecord = false}).ToList();

                // Activating the window is best-effort, and the empty catch keeps any exception
                // from escaping the UI-thread callback.
                try
                {
                    System.Windows.Application.Current.MainWindow.Activate();
                }
                catch { }
            };
            this.CallOnUIThread(work);
        }
    }
}
