using System.Windows.Forms;

namespace Zalledor.UI.Forms
{
    /// <summary>
    /// The app's main form, set when the app's main window changes.
    /// </summary>
    public static class AllarenAppFormManager
    {
        public static Form MainWindow { get; set; }
    }
}
