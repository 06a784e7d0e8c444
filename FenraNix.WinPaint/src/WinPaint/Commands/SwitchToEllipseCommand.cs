/*
 * Makes a new ellipse figure the current draw object and puts the control into draw mode, only
 * while an editable document is open.
 */
using System.Drawing;
using FenraNix.WinPaint.DrawObjects;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class SwitchToEllipseCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.SwitchToEllipse;
        public override Image Icon => Icons.ellipse_16x16;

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
            control.DrawSettings.DrawObject = new EllipseFigure();
            // The mode is set even if draw mode is already active, switching out of any other
            // mode.
            control.Mode = PaintMode.Draw;
        }
    }
}
