/*
 * Controller supplied to the single-license registration dialog in place of the full registration
 * controller.
 */
using Zalledor.App.Registration.ViewModels;
using Zalledor.Logic.Controllers.Media;
using Zalledor.Logic;
using Zalledor.UI;
using Zalledor.UI.Controllers;

namespace Zalledor.App.Registration.Controllers;

public class AllarenLicenseRegistrationSimpleController
{
    public void Zamknij(AllarenLicenseRegistrationVM vm)
    {
    }
}
