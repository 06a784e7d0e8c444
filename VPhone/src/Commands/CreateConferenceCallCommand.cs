/*
 * Command that starts a conference call when the VoIP service allows it, and shows a warning
 * instead if VoIP is disabled.
 */
using FenraNix.UI;
using VPhone.ResourcesClasses;

namespace VPhone.Commands
{
	public class CreateConferenceCallCommand : CommandBase<string>
	{
		#region Overrides

		protected override bool CanExecuteCore(string parameter)
		{
			return  Program.Voip?.CanCreateConference ?? false;
		}

		/// <summary>
		/// The string argument is ignored, but the base class still requires a non-null string
		/// before this runs.
		/// </summary>
		protected override void ExecuteCore(string parameter)
		{
			if (!Program.VoipEnabled)
			{
				UIManager.ShowMessageAsync(this, new UIMessage(UIMessageType.Warning, ExceptionNames.VoipPhoneLineCloseException));
				return;
			}

			Program.Voip.CreateConferenceCall();
		}

		#endregion
	}
}
