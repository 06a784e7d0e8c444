using System.Drawing;
using FenraNix.UI;
using FenraNix.UI.WinForms;

namespace Zalledor.UI
{
    /// <summary>
    /// The colours of the program's states.
    /// </summary>
    public static class AllarenColors
    {
        public static UIColor Success => UIColor.FromRgb(40, 167, 69);
        public static UIColor Warning => UIColor.FromRgb(255, 193, 7);
        public static UIColor Danger => UIColor.FromRgb(220, 53, 69);
        public static UIColor Red => UIColors.Red;
    }

    public static class AllarenColorsExtensions
    {
        /// <summary>
        /// The colour moved towards white by the share given (0..1).
        /// </summary>
        public static UIColor Lighter(this UIColor color, double factor) => color.Brightness(factor);
        public static Color ToColor(this UIColor color) => WinFormsTypesConverter.ToColor(color);
    }
}
