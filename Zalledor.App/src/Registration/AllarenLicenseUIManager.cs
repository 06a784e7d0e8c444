/*
 * Shows the license registration dialog for a new view model and controller pair, and returns true
 * only when the dialog's result compares equal to true.
 */
using System.ComponentModel;
using Zalledor.App.Registration.Controllers;
using Zalledor.App.Registration.ViewModels;
using Zalledor.UI;

namespace Zalledor.App.Registration;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class AllarenLicenseUIManager
{
    public static bool Register(bool delaySavingLicenseToDatabase = false)
    {
        var model = new AllarenLicenseRegistrationVM();
        var controller = new AllarenLicenseRegistrationController();

        return AllarenUIManager.ShowViewDialog(model, controller) == true;
    }
}
