namespace Zalledor.Services.Database.ServiceMode.Controllers
{
    /// <summary>
    /// The controller of the upgrade_db window; the view model runs the upgrade operation.
    /// </summary>
    public class DbServiceModeVersionUpgradeController
    {
    }
}
