using System;
using System.Collections.Generic;
using VPhone.Models;

namespace VPhone.Tests
{
    /// <summary>
    /// The main window and the VoIP part as the remote commands see them: they record what they
    /// are asked to do.
    /// </summary>
    public class RecordingWindow : IMainWindow
    {
        public List<string> Calls { get; } = new List<string>();
        public void GoToPage(Views.ViewPageType page, object parameter) => Calls.Add("GoToPage " + page);
        public void RestoreWindow() => Calls.Add("RestoreWindow");
        public void CloseWindow() => Calls.Add("CloseWindow");
    }

    public class RecordingVoip : IAllarenVoip
    {
        public List<(string Number, IdentityModel Caller, int? EventId, int? WorkId)> Calls { get; } = new List<(string, IdentityModel, int?, int?)>();
        public void Call(string number, int? eventID = null, int? workID = null) => Calls.Add((number, null, eventID, workID));
        public void Call(IdentityModel caller, int? eventID = null, int? workID = null) => Calls.Add((caller.Number, caller, eventID, workID));
        public bool HasAnyLine => true;

        public event EventHandler PhoneCallStateChanged { add { } remove { } }
        public event EventHandler PhoneCallEnded { add { } remove { } }
        public int? LastCallID => null;
        public Logic.Voip.PhoneLine ActiveLine => null;
        public bool IsActiveCall => false;
        public string UserDisplayName => null;
        public bool CanCreateConference => false;
        public bool CanAddParticipantToConference => false;
        public Logic.Voip.PhoneLine CreatePhoneLine(Model.VoipUserModel userModel) => throw new NotSupportedException();
        public void OpenPhoneLine(Logic.Voip.PhoneLine line) => throw new NotSupportedException();
        public void TransferCall(string number) => throw new NotSupportedException();
        public void TransferCall(IdentityModel caller) => throw new NotSupportedException();
        public void CallSecretary(string number) => throw new NotSupportedException();
        public void CallSecretary(IdentityModel caller) => throw new NotSupportedException();
        public void CreateConferenceCall() => throw new NotSupportedException();
        public void AddCallToConference(string number) => throw new NotSupportedException();
        public void AddCallToConference(IdentityModel caller) => throw new NotSupportedException();
        public void StartDtmf(int signal) => throw new NotSupportedException();
        public void StopDtmf(int signal) => throw new NotSupportedException();
        public void Dispose() { }
    }
}
