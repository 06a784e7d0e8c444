namespace Zalledor.UI.Unmanaged
{
    /// <summary>
    /// Stand-in for the old native core's history of opened documents (a popup menu of the native
    /// record windows opened last). The native core is not part of this program, so no document is
    /// ever recorded and the menu says so.
    /// </summary>
    public static class MOpenDocumentsHistoryHelper
    {
        public static void ShowOpenDocumentsHistoryMenu(int x, int y) => NotAvailable.Show("Open documents history");
    }
}
