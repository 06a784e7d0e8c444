/*
 * Zooms the view in through its view settings, and is enabled only while those settings report
 * that zooming in is possible.
 */
using System.Drawing;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class ZoomInCommand : PaintCommand
    {
        public override string Text => Names.ZoomIn;
        public override Image Icon => Icons.zoom_in_16x16;

        public override bool CanExecute(PaintControl control)
        {
            return control.ViewSettings.CanZoomIn();
        }
        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            control.ViewSettings.ZoomIn();
        }
    }
}
