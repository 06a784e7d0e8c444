/*
 * Lets the user choose a font in the standard Windows font dialog and stores it as the drawing
 * font, available only while an editable document is open.
 */
using System.Drawing;
using System.Windows.Forms;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class ChangeFontCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.ChangeFont;
        public override Image Icon => Icons.font_16x16;

        // Methods

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly;
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            // The dialog is not seeded with the current font, and cancelling leaves the setting as
            // it was.
            using (var dialog = new FontDialog())
                if (dialog.ShowDialog() == DialogResult.OK)
                    control.DrawSettings.Font = dialog.Font;
        }
    }
}
