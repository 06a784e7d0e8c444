/*
 * Serves as a base controller for views over the generic view model base, and hides the Apply,
 * Cancel and OK buttons by overriding their flags to false.
 */
using Zalledor.UI.Controllers;
using Zalledor.UI.ViewModels;

namespace ImportPlugin.UI.Controllers
{
    public class ControllerBase : AllarenController<AllarenViewModelBase>
    {
        //=== Styling ===

        protected override bool HasApplyButton => false;

        protected override bool HasCancelButton => false;

        protected override bool HasOkButton => false;
    }
}
