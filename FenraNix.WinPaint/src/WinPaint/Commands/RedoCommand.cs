/*
 * Redoes the document's next change, first dropping any pending work layer so an unfinished
 * drawing is discarded rather than left over the redone image.
 */
using System.Drawing;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class RedoCommand : PaintCommand
    {
        public override string Text => Names.Redo;
        public override Image Icon => Icons.redo_16x16;

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && control.Document.CanRedo;
        }
        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            control.DropWorkLayer();
            control.Document.Redo();
        }
    }
}
