namespace Zalledor.UI
{
    /// <summary>
    /// The settings screens; none of them is part of this program yet.
    /// </summary>
    public static class SettingsUIManager
    {
        public static void ShowGeneralSettings() => NotAvailable.Show("General settings");
        public static void ShowGeneralSettingsDesigner() => NotAvailable.Show("General settings designer");
        public static void ShowHiddenPagesSettings(bool clientSpecific) => NotAvailable.Show(clientSpecific ? "Hidden client pages" : "Hidden pages");
    }
}
