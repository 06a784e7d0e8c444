/*
 * Makes a new FloodFill the current draw object and switches the control to draw mode, provided an
 * editable document is open.
 */
using System.Drawing;
using FenraNix.WinPaint.DrawObjects;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class SwitchToFillCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.SwitchToFill;
        public override Image Icon => Icons.fill_16_16;

        // Methods

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly;
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            // Switch to draw mode
            control.DrawSettings.DrawObject = new FloodFill();
            // Each run creates a fresh FloodFill, so no state carries over from the previous draw
            // object.
            control.Mode = PaintMode.Draw;
        }
    }
}
