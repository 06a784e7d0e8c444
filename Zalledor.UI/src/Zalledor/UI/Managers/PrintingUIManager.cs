namespace Zalledor.UI
{
    /// <summary>
    /// The print preview; it is not part of this program yet.
    /// </summary>
    public static class PrintingUIManager
    {
        public static void ShowPrintPreview(params object[] sources) => NotAvailable.Show("Print preview");
    }
}
