/*
 * Recording fakes for the main window and the voice-over-IP service, used by tests that send
 * remote commands. The two Call overloads and the three window methods append to a Calls list. All
 * other members return fixed defaults or do nothing.
 */
using System;
using System.Collections.Generic;
using VPhone.Logic.Voip;
using VPhone.Models;

namespace VPhone.Tests
{
    // what the remote commands reach
    public class RecordingWindow : IMainWindow
    {
        /// <summary>
        /// Method names in the order they were called. The page and its parameter are not kept.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();
        public void GoToPage(Views.ViewPageType page, object parameter) => Calls.Add("GoToPage");
        public void RestoreWindow() => Calls.Add("RestoreWindow");
        public void CloseWindow() => Calls.Add("CloseWindow");
    }

    public class RecordingVoip : IAllarenVoip
    {
        /// <summary>
        /// Each call is stored as number, identity, event id and work id.
        /// </summary>
        public List<(string, IdentityModel, int?, int?)> Calls { get; } = new List<(string, IdentityModel, int?, int?)>();
        /// <summary>
        /// The number overload stores no identity.
        /// </summary>
        public void Call(string number, int? eventID = null, int? workID = null) => Calls.Add((number, null, eventID, workID));
        /// <summary>
        /// The identity overload takes its number from the identity.
        /// </summary>
        public void Call(IdentityModel caller, int? eventID = null, int? workID = null) => Calls.Add((caller.Number, caller, eventID, workID));
        /// <summary>
        /// Always reports a line, so callers that check for one go on to place the call.
        /// </summary>
        public bool HasAnyLine => true;

        /// <summary>
        /// Declared only to satisfy the interface, and never raised.
        /// </summary>
        public event EventHandler PhoneCallStateChanged, PhoneCallEnded;
        public int? LastCallID => null;
        public PhoneLine ActiveLine => null;
        public bool IsActiveCall => false;
        public string UserDisplayName => null;
        public bool CanCreateConference => false;
        public bool CanAddParticipantToConference => false;
        public PhoneLine CreatePhoneLine(Model.VoipUserModel userModel) => null;
        public void OpenPhoneLine(PhoneLine line) { }
        public void TransferCall(string number) { }
        public void TransferCall(IdentityModel caller) { }
        public void CallSecretary(string number) { }
        public void CallSecretary(IdentityModel caller) { }
        public void CreateConferenceCall() { }
        public void AddCallToConference(string number) { }
        public void AddCallToConference(IdentityModel caller) { }
        public void StartDtmf(int signal) { }
        public void StopDtmf(int signal) { }
        public void Dispose() { }
    }
}
