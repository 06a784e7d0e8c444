/*
 * Maps the color hooks of ChangeColorCommandBase onto the foreground color of the control's draw
 * settings; with a null control the read gives Color.Empty and the write does nothing.
 */
using System.Drawing;
using FenraNix.WinPaint.Commands.Core;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class ChangeForeColorCommand : ChangeColorCommandBase
    {
        // Properties
       
        public override string Text => Names.ChangeForeColor;

        // Methods

        protected override Color GetColor(PaintControl control) => control?.DrawSettings.ForeColor ?? Color.Empty;

        protected override void SetColor(PaintControl control, Color value)
        {
            if (control != null)
                control.DrawSettings.ForeColor = value;
        }
    }
}
