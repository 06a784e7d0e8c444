/*
 * Command that dials the given number through the VoIP service, or shows a warning when VoIP is
 * disabled.
 */
using FenraNix.UI;
using VPhone.ResourcesClasses;

namespace VPhone.Commands
{
    public class MakeCallCommand : CommandBase<string>
    {
        /// <summary>
        /// Enabled for any non-empty string; VoIP availability is checked only when executing.
        /// </summary>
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

            Program.Voip.Call(parameter);
        }
    }
}
