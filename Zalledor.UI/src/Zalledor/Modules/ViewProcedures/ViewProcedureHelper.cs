using Zalledor.UI;

namespace Zalledor.Modules.ViewProcedures
{
    /// <summary>
    /// The view procedures (the collector's procedure screens); none of them is part of this
    /// program yet.
    /// </summary>
    public static class ViewProcedureHelper
    {
        public static void ShowDialog(string procedureName, object argument) => NotAvailable.Show("View procedure " + procedureName);
    }
}
