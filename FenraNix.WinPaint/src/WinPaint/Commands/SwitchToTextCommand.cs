/*
 * Installs a new SimpleText as the draw object and switches the control to draw mode, only for an
 * open, writable document.
 */
using System.Drawing;
using FenraNix.WinPaint.DrawObjects;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class SwitchToTextCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.SwitchToText;
        public override Image Icon => Icons.text_16x16;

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
            control.DrawSettings.DrawObject = new SimpleText();
            // CanExecute is checked again inside Execute, so a direct call on a read-only or
            // missing document does nothing.
            control.Mode = PaintMode.Draw;
        }
    }
}
