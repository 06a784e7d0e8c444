/*
 * Takes the foreground color from the document image pixel under a click. Once a color is picked,
 * an editable document switches to Draw mode. A read-only one shows the color dialog seeded with
 * that color and switches to Preview mode.
 */
using System.Drawing;
using System.Windows.Forms;
using FenraNix.WinPaint.Helpers;
using FenraNix.Drawing;

namespace FenraNix.WinPaint.CanvasModes
{
    internal class CanvasModeColorPicker : CanvasMode
    {
        public override void OnMouseDown(PointF point)
        {
            var p = point.ToIntegerPoint();
            var image = this.Document.Image;
            var ok = false;
            // Points outside the image, negative ones included, pick nothing, and the mode stays
            // as it is.
            if (p.X >= 0 && p.Y >= 0 && p.X < image.Width && p.Y < image.Height)
            {
                using (var fastImage = image.ToFastBitmapArgb())
                {
                    this.Control.DrawSettings.ForeColor = fastImage[p];
                    ok = true;
                }
            }

            if (ok)
            {
                if (!this.Control.Document.IsReadOnly)
                    Control.Mode = PaintMode.Draw;
                else
                {
                    ColorPickerHelper.ShowColorPickerDialog(this.Control.DrawSettings.ForeColor);
                    Control.Mode = PaintMode.Preview;
                }
            }
        }

        public override Cursor GetCursor(PointF point)
        {
            return CursorHelper.ColorPicker;
        }
    }
}
