using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls
{
    internal static class ControlExtensions
    {
        public static double GetScaleFactor(this Control control)
        {
            // Always 1, so every scaled size is used unchanged.
            return 1;
        }
    }
}
