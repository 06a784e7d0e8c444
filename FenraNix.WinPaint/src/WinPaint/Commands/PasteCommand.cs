/*
 * Pastes a clipboard image as a movable selection. It commits any pending work layer first, places
 * the image, and then switches to Select mode with the image as the selection layer.
 */
using System.Drawing;
using System.Windows.Forms;
using FenraNix.WinPaint.Helpers;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class PasteCommand : PaintCommand
    {
        public override string Text => Names.Paste;
        public override Image Icon => Icons.paste_16x16;

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly && ClipboardHelper.ContainsImage();
        }
        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            control.CommitWorkLayer();
            var bitmap = ClipboardHelper.GetImage();
            if (bitmap != null)
            {
                // With the cursor over the canvas, the image is centered on it in bitmap
                // coordinates: a cursor at (100,80) and a 60x40 image give (70,60). A cursor off
                // the canvas, or a top-left corner outside the bitmap view, falls back to the
                // view's location.
                var p = control.Canvas.PointToClient(Cursor.Position);
                var bitmapView = PaintControlHelper.GetBitmapView(control);
                if (!control.Canvas.DisplayRectangle.Contains(p))
                    p = bitmapView.Location;
                else
                {
                    p = PaintControlHelper.ControlPointToBitmapPoint(control, p).ToIntegerPoint();
                    p.X -= bitmap.Width / 2;
                    p.Y -= bitmap.Height / 2;
                    if (!bitmapView.Contains(p))
                        p = bitmapView.Location;
                }
                control.Mode = PaintMode.Select;
                control.WorkLayer = new PaintWorkLayerSelection(new PaintLayer(bitmap, true, p));
            }
        }
    }
}
