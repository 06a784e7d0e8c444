using Zalledor.UI;

namespace Zalledor.Services.Services
{
    /// <summary>
    /// The list of the local services; it is not part of this program yet.
    /// </summary>
    public static class ServicesUIManager
    {
        public static void ShowServiceListDialog() => NotAvailable.Show("Local services");
    }
}
