/*
 * Command that navigates the main window to the caller view, passing any non-null parameter
 * through unchanged.
 */
using VPhone.Views;

namespace VPhone.Commands
{
    public class OpenCallerCardCommand : CommandBase<object>
    {
        protected override bool CanExecuteCore(object parameter)
        {
            return parameter != null;
        }

        protected override void ExecuteCore(object parameter)
        {
            Program.MainWindow.GoToPage(ViewPageType.CallerView, parameter);
        }
    }
}
