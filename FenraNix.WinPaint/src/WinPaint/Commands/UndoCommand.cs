/*
 * Undoes in two levels. A pending work layer counts as the latest change and is dropped first.
 * Only when there is no work layer does the document's own history step back.
 */
using System.Drawing;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class UndoCommand : PaintCommand
    {
        public override string Text => Names.Undo;
        public override Image Icon => Icons.undo_16x16;

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && (control.Document.CanUndo || control.WorkLayer != null);
        }
        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            if (control.WorkLayer != null)
                control.DropWorkLayer();
            else
                control.Document.Undo();
        }
    }
}
