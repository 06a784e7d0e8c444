/*
 * Positioned item of a keyboard layout: position and size in key units, plus the control placed
 * for it.
 */
using System.Windows.Forms;

namespace FenraNix.UI.WinForms
{
    internal class VirtualKeyboardElement
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; } = 1;
        public double Height { get; set; } = 1;
        public double Margin { get; set; }

        public Control Control { get; set; }
    }
}
