/*
 * Maps the color hooks of ChangeColorCommandBase onto the background color of the control's draw
 * settings; a null control reads as Color.Empty and a write to it is ignored.
 */
using System.Drawing;
using FenraNix.WinPaint.Commands.Core;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class ChangeBackColorCommand : ChangeColorCommandBase
    {
        // Properties

        public override string Text => Names.ChangeBackColor;

        // Methods

        protected override Color GetColor(PaintControl control) => control?.DrawSettings.BackColor ?? Color.Empty;
        protected override void SetColor(PaintControl control, Color value)
        {
            if (control != null)
                control.DrawSettings.BackColor = value;
        }
    }
}
