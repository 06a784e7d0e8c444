/*
 * Holds the state of one call and reports changes through BindableObject's SetValue,
 * LastStateChanged, StateChanged and Ended. Within this class only HangUp sets State, to
 * Completed; Start, Hold, Unhold and Answer do nothing. Recording, DTMF and media attachment are
 * handed to MediaManager.Default, and starting a recording requires an ID and an in-call state.
 */
using System;
using System.Collections.Generic;
using Ozeki.VoIP;
using VPhone.Framework;
using VPhone.Framework.ComponentModel;
using VPhone.Logic.Media;
using VPhone.Models;

namespace VPhone.Logic.Voip
{
    /// <summary>
    /// An ordinary call with one other side. With no SIP stack here no such call is ever set up
    /// (<see cref="PhoneLine"/> never registers); the members keep their own state and pass the
    /// media work to <see cref="MediaManager"/>.
    /// </summary>
    public class StandardPhoneCall : BindableObject, IVoipCall
    {
        public StandardPhoneCall(IPhoneCall call, string number, bool isIncoming, int? eventID = null, int? workID = null)
        {
            Call = call;
            Number = number;
            IsIncoming = isIncoming;
            EventID = eventID;
            WorkID = workID;
        }

        public IPhoneCall Call { get; }
        public int? ID { get; set; }
        public string Number { get; }
        public IdentityModel CallerIdentity { get; set; }
        public int? EventID { get; set; }
        public int? WorkID { get; }
        public bool IsIncoming { get; }

        private CallState _state;
        public CallState State
        {
            get => _state;
            protected set
            {
                // The timestamp and the events are updated only when SetValue reports a change.
                if (SetValue(nameof(State), ref _state, value))
                {
                    LastStateChanged = DateTime.Now;
                    StateChanged?.Invoke(this, new EventArgs<CallState>(value));
                    // Ended follows StateChanged for any ended state, so HangUp raises
                    // StateChanged and then Ended.
                    if (value.IsCallEnded())
                        Ended?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public DateTime LastStateChanged { get; private set; }

        /// <summary>
        /// Only EarlyHeld counts as held.
        /// </summary>
        public bool IsHeld => State == CallState.EarlyHeld;
        public bool IsTransferable => State.IsInCall();
        /// <summary>
        /// Always exactly one entry, which is null until CallerIdentity is set; PhoneLine filters
        /// out nulls.
        /// </summary>
        public IEnumerable<IdentityModel> OtherSideParticipants => new[] { CallerIdentity };

        private bool _isRecorded;
        public bool IsRecorded
        {
            get => _isRecorded;
            private set => SetValue(nameof(IsRecorded), ref _isRecorded, value);
        }

        private bool _isMuted;
        public bool IsMuted
        {
            get => _isMuted;
            private set
            {
                if (SetValue(nameof(IsMuted), ref _isMuted, value))
                    MutedChanged?.Invoke(this, new EventArgs<bool>(value));
            }
        }

        public event EventHandler<EventArgs<CallState>> StateChanged;
        public event EventHandler<EventArgs<bool>> MutedChanged;
        public event EventHandler Ended;

        public bool ContainsNumber(string number)
        {
            // Both numbers are reduced to keypad digits and + * #, so "123-ABC" equals "123222".
            // Two null numbers also compare equal.
            return PhoneNumberHelper.CorrectChars(Number) == PhoneNumberHelper.CorrectChars(number);
        }

        public void Start() { }

        public void HangUp()
        {
            // Ends the call by state alone; the Ended event follows from the State setter.
            State = CallState.Completed;
        }

        public void Hold() { }
        public void Unhold() { }

        public void Answer() { }

        public void AnswerAndRecord()
        {
            // Answer does nothing here, so StartRecord records only if the call is already in a
            // call state.
            Answer();
            StartRecord();
        }

        public void StartDtmf(int signal) => MediaManager.Default.StartDtmf(signal);
        /// <summary>
        /// The signal is not passed on; StopDtmf is called without it.
        /// </summary>
        public void StopDtmf(int signal) => MediaManager.Default.StopDtmf();

        public void StartRecord()
        {
            // Without an ID, or outside a call, recording does not start and IsRecorded stays
            // false.
            if (!ID.HasValue || !State.IsInCall())
                return;
            MediaManager.Default.StartRecord(ID.Value, 0);
            IsRecorded = true;
        }

        public void StopRecord()
        {
            // Always clears IsRecorded, even if recording never started.
            MediaManager.Default.StopRecord();
            IsRecorded = false;
        }

        public void PauseRecord() => MediaManager.Default.PauseRecord();

        public void MuteMicrophone() => IsMuted = true;
        public void UnmuteMicrophone() => IsMuted = false;

        public void AttachMedia() => MediaManager.Default.AttachCall(Call);
        public void DetachMedia() => MediaManager.Default.DetachCall();

        /// <summary>
        /// Shows the caller's name when known, otherwise the number.
        /// </summary>
        public override string ToString() => CallerIdentity?.Name ?? Number;

        public void Dispose() { }
    }
}
