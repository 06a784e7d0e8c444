/*
 * Command that adds the call identified by the string argument to a conference. It is enabled only
 * while a VoIP service exists and reports that a participant can be added.
 */
using FenraNix.UI;
using VPhone.ResourcesClasses;

namespace VPhone.Commands
{
	public class AddParticipantToConferenceCallCommand : CommandBase<string>
	{
		#region Overrides

		protected override bool CanExecuteCore(string parameter)
		{
			return Program.Voip != null && Program.Voip.CanAddParticipantToConference;
		}

		protected override void ExecuteCore(string parameter)
		{
			if (!Program.VoipEnabled)
			{
				UIManager.ShowMessageAsync(this, new UIMessage(UIMessageType.Warning, ExceptionNames.VoipPhoneLineCloseException));
				return;
			}
			
			Program.Voip.AddCallToConference(parameter);
		}

		#endregion
	}
}
