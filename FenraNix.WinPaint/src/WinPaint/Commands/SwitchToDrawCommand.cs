/*
 * Switches to Draw mode, labelled with that mode's display name, and is enabled only when a
 * document is open and editable.
 */
using FenraNix.UI;

namespace FenraNix.WinPaint.Commands
{
    public class SwitchToDrawCommand : PaintCommand
    {
        public override string Text => UIMemberDescriptor.Create(PaintMode.Draw).DisplayName;

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly;
        }
        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            control.Mode = PaintMode.Draw;
        }
    }
}
