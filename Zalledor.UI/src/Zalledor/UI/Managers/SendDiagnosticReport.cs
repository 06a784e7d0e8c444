using Zalledor.UI;

namespace Zalledor.Services.DiagnosticReport
{
    /// <summary>
    /// Sending a diagnostic report to the support service; that service is not part of this
    /// program.
    /// </summary>
    public static class SendDiagnosticReport
    {
        public static void Show() => NotAvailable.Show("Diagnostic report");
    }
}
