/*
 * Holds the keyboard's colours as static, settable properties, so one change applies to every
 * keyboard in the process; the defaults are plain RGB values.
 */
using System.Drawing;

namespace FenraNix.UI.WinForms
{
    internal class VirtualKeyboardTheme
    {
        public static Color BackgroundColor { get; set; } = Color.FromArgb(26, 26, 26);
        public static Color ButtonColor { get; set; } = Color.FromArgb(51, 51, 51);
        public static Color ActiveButtonColor { get; set; } = Color.FromArgb(0, 118, 215);
        public static Color DangerButtonColor { get; set; } = Color.FromArgb(232, 17, 37);
        public static Color LightButtonColor { get; set; } = Color.FromArgb(70, 70, 70);
    }
}
