/*
 * Keeps the list of phone lines and which line is active, and answers call-state questions from
 * the active line's calls. Opening a line adds it once, makes it active, raises
 * LinesCollecionChanged and then registers it. Closing a line unregisters it, removes it and falls
 * back to the first remaining line. The dialling, transfer and conference members only log an
 * error through NotConnected, and DTMF goes to the active line's active call when there is one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ozeki.VoIP;
using VPhone.Model;
using VPhone.Models;

namespace VPhone.Logic.Voip
{
    /// <summary>
    /// The softphone: its lines and the calls made from the active one. There is no SIP stack
    /// here, so lines never register and nothing can be dialled: the dialling members only log.
    /// VPhone keeps VoIP off (<see cref="Program.CanAccessVoip"/>), so none of this is reached.
    /// </summary>
    public class Phone : IAllarenVoip
    {
        private readonly List<PhoneLine> m_lines = new List<PhoneLine>();

        public event EventHandler PhoneCallStateChanged;
        public event EventHandler PhoneCallEnded;
        public event EventHandler LinesCollecionChanged;

        public int? LastCallID { get; private set; }

        public PhoneLine ActiveLine { get; private set; }

        public bool HasAnyLine => m_lines.Count > 0;

        /// <summary>
        /// False when there is no active line, because the null result does not equal true.
        /// </summary>
        public bool IsActiveCall => ActiveLine?.PhoneCalls.Any(x => !x.State.IsCallEnded()) == true;

        public string UserDisplayName => ActiveLine?.User.DisplayName;

        /// <summary>
        /// Needs at least two standard calls that are in a call; with no active line the null count
        /// compares as false.
        /// </summary>
        public bool CanCreateConference => ActiveLine?.PhoneCalls.OfType<StandardPhoneCall>().Count(x => x.State.IsInCall()) > 1;

        public bool CanAddParticipantToConference => ActiveLine?.PhoneCalls.OfType<ConferencePhoneCall>().Any() == true;

        public PhoneLine CreatePhoneLine(VoipUserModel userModel)
        {
            return new PhoneLine(userModel);
        }

        public void OpenPhoneLine(PhoneLine line)
        {
            if (!m_lines.Contains(line))
                m_lines.Add(line);
            // An already open line is not added again, but it still becomes active.
            ActiveLine = line;
            LinesCollecionChanged?.Invoke(this, EventArgs.Empty);

            // Register runs after the event, so listeners see the new line before its state
            // changes.
            line.Register();
        }

        public void ClosePhoneLine(PhoneLine line)
        {
            line.Unregister();

            m_lines.Remove(line);
            // The first remaining line becomes active, or null when none is left.
            if (ActiveLine == line)
                ActiveLine = m_lines.FirstOrDefault();
            LinesCollecionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Call(string number, int? eventID = null, int? workID = null) => NotConnected(number);

        public void Call(IdentityModel caller, int? eventID = null, int? workID = null) => NotConnected(caller?.Number);

        public void TransferCall(string number) => NotConnected(number);

        public void TransferCall(IdentityModel caller) => NotConnected(caller?.Number);

        public void CallSecretary(string number) => NotConnected(number);

        public void CallSecretary(IdentityModel caller) => NotConnected(caller?.Number);

        public void CreateConferenceCall() => NotConnected(null);

        public void AddCallToConference(string number) => NotConnected(number);

        public void AddCallToConference(IdentityModel caller) => NotConnected(caller?.Number);

        public void StartDtmf(int signal) => ActiveLine?.ActiveCall?.StartDtmf(signal);

        public void StopDtmf(int signal) => ActiveLine?.ActiveCall?.StopDtmf(signal);

        /// <summary>No line is ever registered, so no call is set up.</summary>
        private void NotConnected(string number)
        {
            LogManager.Log(this, "Brak połączenia VoIP: " + number, LogStatus.Error);
        }

        public void Dispose()
        {
            // Iterates over a copy because ClosePhoneLine removes each line from m_lines.
            foreach (var line in m_lines.ToList())
                ClosePhoneLine(line);
        }
    }
}
