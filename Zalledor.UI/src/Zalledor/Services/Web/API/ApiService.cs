using ELMEVEX.Threading;
using Zalledor.UI;

namespace Zalledor.Services.Web.API
{
    /// <summary>
    /// Stand-in for the program's API server (the web and pipe host of the API controllers). The
    /// host is not part of this program: nothing starts it, so it is never among the running
    /// services, and its settings screen says so.
    /// </summary>
    public abstract class ApiService : Service
    {
        public void ShowSettingsDialog() => NotAvailable.Show("API service settings");
    }
}
