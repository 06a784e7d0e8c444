/*
 * Turns on automatic zoom in the view settings, enabled by the same check as zooming out.
 */
using System.Drawing;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class AutoZoomCommand : PaintCommand
    {
        public override string Text => Names.AutoZoom;
        public override Image Icon => Icons.zoom_16x16;

        public override bool CanExecute(PaintControl control)
        {
            return control.ViewSettings.CanZoomOut();
        }
        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            control.ViewSettings.AutoZoom = true;
        }
    }
}
