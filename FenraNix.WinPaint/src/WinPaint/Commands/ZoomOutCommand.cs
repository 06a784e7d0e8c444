/*
 * Zooms the view out through its view settings, and is enabled only while those settings report
 * that zooming out is possible.
 */
using System.Drawing;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class ZoomOutCommand : PaintCommand
    {
        public override string Text => Names.ZoomOut;
        public override Image Icon => Icons.zoom_out_16x16;

        public override bool CanExecute(PaintControl control)
        {
            return control.ViewSettings.CanZoomOut();
        }
        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            control.ViewSettings.ZoomOut();
        }
    }
}
