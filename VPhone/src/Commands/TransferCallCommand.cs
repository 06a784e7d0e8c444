/*
 * Command that transfers the active call to the given number; it is enabled only for a non-empty
 * target while a call is active.
 */
using FenraNix.UI;
using VPhone.ResourcesClasses;

namespace VPhone.Commands
{
	public class TransferCallCommand : CommandBase<string>
	{
		#region Overrides

		protected override bool CanExecuteCore(string parameter)
		{
			return !string.IsNullOrEmpty(parameter) && Program.Voip != null && Program.Voip.IsActiveCall;
		}

		protected override void ExecuteCore(string parameter)
		{
			if (!Program.VoipEnabled)
			{
				UIManager.ShowMessageAsync(this, new UIMessage(UIMessageType.Warning, ExceptionNames.VoipPhoneLineCloseException));
				return;
			}

			Program.Voip.TransferCall(parameter);
		}

		#endregion
	}
}
