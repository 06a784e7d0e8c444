using System;
using System.Collections.Generic;
using Ozeki.VoIP;
using VPhone.Models;

namespace VPhone.Logic.Voip
{
    /// <summary>
    /// A call put through a secretary, who passes it on or turns it back. It carries an ordinary
    /// call and adds the two secretary actions. With no SIP stack here no such call is ever set up.
    /// </summary>
    public class SecretaryPhoneCall : IVoipCall
    {
        private readonly StandardPhoneCall m_call;

        public SecretaryPhoneCall(StandardPhoneCall call)
        {
            m_call = call;
        }

        public string Number => m_call.Number;
        public IdentityModel CallerIdentity
        {
            get => m_call.CallerIdentity;
            set => m_call.CallerIdentity = value;
        }

        public CallState State => m_call.State;
        public DateTime LastStateChanged => m_call.LastStateChanged;
        public bool IsIncoming => m_call.IsIncoming;
        public bool IsHeld => m_call.IsHeld;
        public bool IsTransferable => m_call.IsTransferable;
        public IEnumerable<IdentityModel> OtherSideParticipants => m_call.OtherSideParticipants;
        public bool IsRecorded => m_call.IsRecorded;
        public bool IsMuted => m_call.IsMuted;

        public event EventHandler Ended
        {
            add => m_call.Ended += value;
            remove => m_call.Ended -= value;
        }

        public bool ContainsNumber(string number) => m_call.ContainsNumber(number);

        /// <summary>Passes the call on; without a connected call there is nothing to pass.</summary>
        public void TransferToSecretary() { }

        public void RejectTransferToSecretary() => m_call.HangUp();

        public void Start() => m_call.Start();
        public void HangUp() => m_call.HangUp();
        public void Hold() => m_call.Hold();
        public void Unhold() => m_call.Unhold();
        public void StartDtmf(int signal) => m_call.StartDtmf(signal);
        public void StopDtmf(int signal) => m_call.StopDtmf(signal);
        public void StartRecord() => m_call.StartRecord();
        public void StopRecord() => m_call.StopRecord();
        public void PauseRecord() => m_call.PauseRecord();
        public void MuteMicrophone() => m_call.MuteMicrophone();
        public void UnmuteMicrophone() => m_call.UnmuteMicrophone();
        public void AttachMedia() => m_call.AttachMedia();
        public void DetachMedia() => m_call.DetachMedia();
        public void Dispose() => m_call.Dispose();
    }
}
