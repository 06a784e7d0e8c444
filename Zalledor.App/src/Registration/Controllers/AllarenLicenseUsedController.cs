/*
 * Controller for the license usage window, with its Apply and Cancel buttons hidden.
 */
using Zalledor.UI.Controllers;
using Zalledor.App.Registration.ViewModels;

namespace Zalledor.App.Registration.Controllers;

public class AllarenLicenseUsedController : AllarenController<AllarenLicenseUsedVM>
{
    protected override bool HasApplyButton => false;
    protected override bool HasCancelButton => false;
}
