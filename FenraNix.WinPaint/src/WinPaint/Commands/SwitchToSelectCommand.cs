/*
 * Switches to Select mode, labelled with that mode's display name; whether it is enabled is left
 * to the base CanExecute.
 */
using FenraNix.UI;

namespace FenraNix.WinPaint.Commands
{
    public class SwitchToSelectCommand : PaintCommand
    {
        public override string Text => UIMemberDescriptor.Create(PaintMode.Select).DisplayName;

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            control.Mode = PaintMode.Select;
        }
    }
}
