/*
 * Contract for objects that build a window view model on request.
 */
using FenraNix.UI.Design.ViewModels;

namespace FenraNix.UI.Design
{
    public interface IUICustomModelViewProvider
    {
        UIWindowModel CreateViewModel();
    }
}
