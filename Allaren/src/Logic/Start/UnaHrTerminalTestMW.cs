using FenraNix.UI.Components;
using Zalledor.UI;

namespace Allaren.Logic.Start
{
    /// <summary>
    /// Terminal tests of the PUE ZUS import; the ZUS service is not reachable from this build, so
    /// each says so.
    /// </summary>
    public class UnaHrTerminalTestMW
    {
        public void PueZusImportCheckConnection() => NotAvailable(nameof(PueZusImportCheckConnection));
        public void PueZusImportOpenOnline() => NotAvailable(nameof(PueZusImportOpenOnline));
        public void PueZusImportOpenOffline() => NotAvailable(nameof(PueZusImportOpenOffline));

        private void NotAvailable(string name) => AllarenUIManager.ShowMessage(this, DataStateType.Warning, name + ": PUE ZUS nie jest dostępne w tej wersji modułu.");
    }
}
