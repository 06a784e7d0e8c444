using System;
using System.Collections.Generic;
using System.Linq;
using Ozeki.VoIP;
using VPhone.Framework;
using VPhone.Model;
using VPhone.Models;

namespace VPhone.Logic.Voip
{
    /// <summary>
    /// One SIP account of the phone and the calls on it. There is no SIP stack here (the Ozeki
    /// stand-in has none), so registering a line ends in <see cref="RegState.Error"/> at once, the
    /// line never connects and no call is ever added to it.
    /// </summary>
    public class PhoneLine
    {
        private readonly List<IVoipCall> m_phoneCalls = new List<IVoipCall>();

        public PhoneLine(VoipUserModel user)
        {
            AllarenGuard.ArgumentNotNull(user, nameof(user));
            User = user;
        }

        public VoipUserModel User { get; }

        public RegState State { get; private set; }

        public IList<IVoipCall> PhoneCalls => m_phoneCalls;

        public IVoipCall ActiveCall { get; set; }

        public bool IsRingtoneNeeded => m_phoneCalls.Any(x => x.IsIncoming && x.State.IsRinging());

        public bool IsRingbackNeeded => m_phoneCalls.Any(x => !x.IsIncoming && x.State.IsRinging());

        /// <summary>Callers of the line's calls that matched no record.</summary>
        public IEnumerable<IdentityModel> UnKnownIdentities =>
            m_phoneCalls.SelectMany(x => x.OtherSideParticipants).Where(x => x != null && x.IsUnknown);

        public event EventHandler PhoneCallsChanged;

        public event EventHandler<EventArgs<RegState>> StateChanged;

        /// <summary>Asks for registration; without a SIP stack it fails at once.</summary>
        internal void Register()
        {
            SetState(RegState.RegistrationRequested);
            SetState(RegState.Error);
        }

        internal void Unregister()
        {
            SetState(RegState.NotRegistered);
        }

        private void SetState(RegState state)
        {
            State = state;
            StateChanged?.Invoke(this, new EventArgs<RegState>(state));
        }
    }
}
