/*
 * Swaps the foreground and background drawing colors, available only while an editable document is
 * open.
 */
using System.Drawing;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class SwitchColorsCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.SwitchColors;
        public override Image Icon => Icons.switch_16x16;

        // Methods

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly;
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            // The foreground is saved in a local first; without it, both colors would end up as
            // the old background.
            var color = control.DrawSettings.ForeColor;
            control.DrawSettings.ForeColor = control.DrawSettings.BackColor;
            control.DrawSettings.BackColor = color;
        }
    }
}
