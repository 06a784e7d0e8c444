using Zalledor.UI;

namespace Zalledor.Services.Services
{
    /// <summary>
    /// The list of the local services.
    /// </summary>
    public static class ServicesUIManager
    {
        public static void ShowServiceListDialog() => AllarenUIManager.ShowViewDialog<ServiceListViewModel>();
    }
}
