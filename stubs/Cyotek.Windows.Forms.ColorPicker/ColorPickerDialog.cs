// Stand-in for Cyotek.Windows.Forms.ColorPickerDialog: only what FenraNix.WinPaint calls through
// `dynamic` (Color, ShowDialog), served by the WinForms colour dialog.
namespace Cyotek.Windows.Forms
{
    public class ColorPickerDialog : System.Windows.Forms.ColorDialog
    {
    }
}
