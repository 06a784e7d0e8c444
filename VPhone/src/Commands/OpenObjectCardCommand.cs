/*
 * Command that opens the object view for any non-null parameter, first turning a bare integer ID
 * into a typed key.
 */
using VPhone.Logic;
using VPhone.Models;
using VPhone.Views;

namespace VPhone.Commands
{
    public class OpenObjectCardCommand : CommandBase<object>
    {
        public IdentityType IdentityType { get; private set; }

        public OpenObjectCardCommand()
        {

        }

        public OpenObjectCardCommand(IdentityType identityType)
        {
            IdentityType = identityType;
        }

        protected override bool CanExecuteCore(object parameter)
        {
            return parameter != null;
        }

        protected override void ExecuteCore(object parameter)
        {
            // For example, parameter 42 becomes new TypeAndID(IdentityType, 42); with the
            // parameterless constructor IdentityType keeps its default. Any other value is passed
            // to the page as is.
            if (parameter is int id)
            {
                parameter = new TypeAndID(IdentityType, id);
            }
            Program.MainWindow.GoToPage(ViewPageType.ObjectView, parameter);
        }
    }
}
