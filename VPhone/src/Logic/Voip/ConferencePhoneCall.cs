/*
 * Combines several StandardPhoneCall legs into one conference call that the rest of the app drives
 * through IVoipCall. Calls are first parked in ParticipantsWaitingForJoin and handed to a
 * ConferenceRoom, and the room's CallConnected event promotes them to Participants and subscribes
 * to their state and mute changes. CallDisconnected reverses this and raises EndedChanged or Ended
 * as the count drops. Most commands, such as hold, answer, DTMF and mute, fan out to each current
 * participant. The conference's own State and IsMuted change only when every participant agrees.
 * Start marks the conference active, and Dispose unhooks every handler and releases the room.
 */
using Ozeki.VoIP;
using System;
using System.Collections.Generic;
using System.Linq;
using VPhone.Framework;
using VPhone.Framework.ComponentModel;
using VPhone.Logic.Media;
using VPhone.Models;

namespace VPhone.Logic.Voip
{
    public class ConferencePhoneCall : BindableObject, IVoipCall, IDisposable
    {
        #region Private Members
        /// <summary>
        /// The line decides whether ringback or ringtone should keep playing, and its ActiveCall is
        /// compared with this conference when a ringtone starts.
        /// </summary>
        private readonly PhoneLine m_line;
        /// <summary>
        /// Subscribed in the constructor; Dispose sets it to null, so a second Dispose skips the
        /// room entirely.
        /// </summary>
        private ConferenceRoom m_conferenceRoom;
        #endregion
        #region Properties
        public IList<StandardPhoneCall> Participants { get; }
        /// <summary>
        /// Holds calls given to the room but not yet reported as connected; a call leaves this list
        /// only through ConferenceRoom_CallConnected.
        /// </summary>
        public IList<StandardPhoneCall> ParticipantsWaitingForJoin { get; }

        private CallState _callState;
        public CallState State
        {
            get => _callState;
            private set => SetValue(nameof(State), ref _callState, value);
        }
        public DateTime LastStateChanged { get; private set; }

        /// <summary>
        /// All() returns true on an empty list, so a conference with no participants counts as
        /// incoming.
        /// </summary>
        public bool IsIncoming => Participants.All(x => x.IsIncoming);
        public bool IsHeld => State == CallState.ConferenceHeld || State == CallState.EarlyHeld;
        public bool IsTransferable => false;
        public IEnumerable<IdentityModel> OtherSideParticipants => Participants.Select(x => x.CallerIdentity);

        private bool _isRecorded;
        public bool IsRecorded
        {
            get => _isRecorded;
            private set => SetValue(nameof(IsRecorded), ref _isRecorded, value);
        }

        /// <summary>
        /// Set by Start and cleared by HangUp; it only gates the EndedChanged event.
        /// </summary>
        private bool m_isActive;

        private bool _isMuted;
        public bool IsMuted
        {
            get => _isMuted;
            private set => SetValue(nameof(IsMuted), ref _isMuted, value);
        }
        #endregion

        #region Events
        public event EventHandler ParticipantsChanged;

        public event EventHandler Ended;
        public event EventHandler EndedChanged;
        #endregion

        #region Ctors, Dtor
        public ConferencePhoneCall(PhoneLine line, IList<StandardPhoneCall> participants)
        {
            AllarenGuard.ArgumentNotNull(line, nameof(line));

            m_line = line;

            m_conferenceRoom = new ConferenceRoom();
            m_conferenceRoom.CallConnected += ConferenceRoom_CallConnected;
            m_conferenceRoom.CallDisconnected += ConferenceRoom_CallDisconnected;

            ParticipantsWaitingForJoin = new List<StandardPhoneCall>();
            Participants = new List<StandardPhoneCall>();

            // A null participants list throws when AddParticipants enumerates it.
            AddParticipants(participants);
        }

        ~ConferencePhoneCall()
        {
            Dispose(false);
        }
        #endregion

        #region Public Methods
        public bool ContainsNumber(string number)
        {
            return Participants.Any(c => c.ContainsNumber(number));
        }

        public void Start()
        {
            m_isActive = true;
            m_conferenceRoom.StartConferencing();
        }

        public void HangUp()
        {
            m_isActive = false;
            // Iterates over a copy, so a leg that is removed from Participants while it hangs up
            // does not break the loop.
            foreach (var participant in this.Participants.ToList())
                participant.HangUp();
            m_conferenceRoom.StopConferencing();
        }

        public void Hold()
        {
            foreach (var participant in this.Participants)
                participant.Hold();
        }

        public void Unhold()
        {
            foreach (var participant in this.Participants)
                participant.Unhold();
        }

        public void Answer()
        {
            foreach (var participant in this.Participants)
                participant.Answer();
        }

        public void AnswerAndRecord()
        {
            foreach (var participant in this.Participants)
                participant.AnswerAndRecord();
        }

        public void StartDtmf(int signal)
        {
            foreach (var participant in this.Participants)
                participant.StartDtmf(signal);
        }

        public void StopDtmf(int signal)
        {
            foreach (var participant in this.Participants)
                participant.StopDtmf(signal);
        }

        public void StartRecord()
        {
        }

        public void StopRecord()
        {
            MediaManager.Default.StopRecord();
            LogManager.Log(this, "Zakończono nagrywanie z " + ToString(), LogStatus.None);

            IsRecorded = false;
        }

        public void PauseRecord()
        {
            MediaManager.Default.PauseRecord();
        }

        public void MuteMicrophone()
        {
            foreach (var participant in this.Participants)
                participant.MuteMicrophone();

            // Set directly rather than waiting for Participant_MutedChanged to see every leg
            // agree.
            IsMuted = true;
        }

        public void UnmuteMicrophone()
        {
            foreach (var participant in this.Participants)
                participant.UnmuteMicrophone();

            IsMuted = false;
        }

        public void AttachMedia()
        {
            foreach (var participant in this.Participants)
                participant.AttachMedia();
        }

        public void DetachMedia()
        {
            foreach (var participant in this.Participants)
                participant.DetachMedia();
        }
        #endregion

        #region Participant Methods
        public void AddParticipant(StandardPhoneCall call)
        {
            // The call is queued before the room is asked to add it, so a CallConnected raised
            // during AddToConference can already find it.
            ParticipantsWaitingForJoin.Add(call);
            m_conferenceRoom.AddToConference(call.Call);
        }
        public void AddParticipants(IList<StandardPhoneCall> calls)
        {
            foreach (var call in calls)
                this.AddParticipant(call);
        }

        public void RemoveParticipant(StandardPhoneCall call)
        {
            // Participants is not touched here; the leg is removed and unsubscribed when the room
            // raises CallDisconnected.
            m_conferenceRoom.RemoveFromConference(call.Call);
        }

        private void ConferenceRoom_CallConnected(object sender, Ozeki.Media.VoIPEventArgs<ICall> e)
        {
            // Matches on the underlying ICall, so calls the room connects that were not added
            // through AddParticipant are ignored.
            var participant = this.ParticipantsWaitingForJoin.FirstOrDefault(x => x.Call == e.Item);
            if (participant == null)
                return;

            this.ParticipantsWaitingForJoin.Remove(participant);
            this.Participants.Add(participant);

            participant.StateChanged += this.Participant_StateChanged;
            participant.MutedChanged += this.Participant_MutedChanged;

            // Adopts the first participant's state only if all participants share it. For example,
            // with both legs Connected, State becomes Connected; with one Connected and one Held,
            // State keeps its previous value.
            var prevState = this.Participants.First();
            if (this.Participants.All(x => x.State == prevState.State))
                this.State = prevState.State;

            ParticipantsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ConferenceRoom_CallDisconnected(object sender, Ozeki.Media.VoIPEventArgs<ICall> e)
        {
            var participant = this.Participants.FirstOrDefault(x => x.Call == e.Item);
            if (participant == null)
                return;

            this.Participants.Remove(participant);
            participant.StateChanged -= this.Participant_StateChanged;
            participant.MutedChanged -= this.Participant_MutedChanged;

            // EndedChanged fires when an active conference drops to a single leg. For example,
            // with three legs, the second disconnect leaves one and raises it. Ended fires at zero
            // whether or not the conference is active.
            if (m_isActive && Participants.Count == 1)
            {
                this.EndedChanged?.Invoke(this, EventArgs.Empty);
            }
            if (Participants.Count == 0)
            {
                this.Ended?.Invoke(this, EventArgs.Empty);
            }

            // Raised after Ended, so listeners see the final participant list even when the
            // conference has ended.
            ParticipantsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Participant_StateChanged(object sender, EventArgs<CallState> e)
        {
            if (!(sender is StandardPhoneCall))
                return;

            // Any participant's change updates the conference only when every participant now has
            // that same state.
            if (this.Participants.All(x => x.State == e.Value))
                this.State = e.Value;

            this.LastStateChanged = DateTime.Now;

            // Whatever the line no longer needs is stopped first; the tone is then restarted below
            // only if every leg is ringing.
            if (!m_line.IsRingbackNeeded)
                MediaManager.Default.StopRingback();

            if (!m_line.IsRingtoneNeeded)
                MediaManager.Default.StopRingtone();

            if (this.Participants.All(x => x.State.IsRinging()))
            {
                // An incoming conference plays the ringtone and an outgoing one plays ringback.
                // The argument is true when this conference is not the line's active call.
                if (this.IsIncoming)
                    MediaManager.Default.StartRingtone(m_line.ActiveCall != this);
                else
                    MediaManager.Default.StartRingback();
            }
        }

        private void Participant_MutedChanged(object sender, EventArgs<bool> e)
        {
            // As with State, the conference's mute flag follows a participant only when all
            // participants report the same value.
            if (this.Participants.All(x => x.IsMuted == e.Value))
                this.IsMuted = e.Value;
        }

        private void Participant_Ended(object sender, EventArgs e)
        {
            var participant = sender as StandardPhoneCall;
            if (participant == null)
                return;

            // Removal goes through the room, so the bookkeeping happens in
            // ConferenceRoom_CallDisconnected.
            this.RemoveParticipant(participant);
        }

        public override string ToString()
        {
            // Joins caller names with ", ". For example, legs named A and B give "A, B".
            return string.Join(", ", this.Participants.Select(x => x.CallerIdentity.Name).ToArray());
        }
        #endregion

        #region IDispose
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On the finalizer path (disposing false), participant handlers are left alone, but the
        /// room is still unhooked and disposed. The finally block clears the field even if the
        /// room's Dispose throws, so a later call does not dispose it again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Participants != null)
            {
                foreach (var participant in this.Participants)
                {
                    participant.StateChanged -= this.Participant_StateChanged;
                    participant.MutedChanged -= this.Participant_MutedChanged;
                }
            }
            if (m_conferenceRoom != null)
            {
                m_conferenceRoom.CallConnected -= ConferenceRoom_CallConnected;
                m_conferenceRoom.CallDisconnected -= ConferenceRoom_CallDisconnected;
                try
                {
                    m_conferenceRoom.Dispose();
                }
                finally
                {
                    m_conferenceRoom = null;
                }
            }
        }
        #endregion
    }
}
