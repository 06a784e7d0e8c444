/*
 * Edits the pen width in the draw settings through a PenSizePage dialog, available only while an
 * editable document is open.
 */
using System.Drawing;
using System.Windows.Forms;
using FenraNix.WinPaint.Resources;
using FenraNix.WinPaint.Tools;

namespace FenraNix.WinPaint.Commands
{
    public class ChangePenSizeCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.ChangePenSize;
        public override Image Icon => Icons.pen_size_16x16;

        // Methods

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly;
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            using (var dialog = new PenSizePage())
            {
                // Seeding the dialog with the current size lets the user adjust it; cancelling
                // keeps the old value, since only OK writes back.
                dialog.PenSize = control.DrawSettings.PenSize;
                if (dialog.ShowDialog() == DialogResult.OK)
                    control.DrawSettings.PenSize = dialog.PenSize;
            }
        }
    }
}
