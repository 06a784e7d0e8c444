/*
 * Command that places a secretary call for the given non-empty number, and shows a warning instead
 * when VoIP is disabled.
 */
using FenraNix.UI;
using VPhone.ResourcesClasses;

namespace VPhone.Commands
{
    public class MakeSecretaryCallCommand : CommandBase<string>
    {
        protected override bool CanExecuteCore(string parameter)
        {
            return !string.IsNullOrEmpty(parameter);
        }

        protected override void ExecuteCore(string parameter)
        {
            if (!Program.VoipEnabled)
			{
				UIManager.ShowMessageAsync(this, new UIMessage(UIMessageType.Warning, ExceptionNames.VoipPhoneLineCloseException));
				return;
			}

            Program.Voip.CallSecretary(parameter);
        }
    }
}
