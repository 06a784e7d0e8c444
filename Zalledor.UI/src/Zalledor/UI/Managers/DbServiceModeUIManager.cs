using Zalledor.Data.DB.ServiceMode;
using Zalledor.Services.Database.ServiceMode.ViewModels;
using Zalledor.UI;

namespace Zalledor.Services.Database.ServiceMode
{
    /// <summary>
    /// Runs a database service-mode operation in its window.
    /// </summary>
    public static class DbServiceModeUIManager
    {
        public static bool? ShowDialog(DbServiceModeOperation operation) => AllarenUIManager.ShowViewDialog(new DbServiceModeViewModel(operation));
    }
}
