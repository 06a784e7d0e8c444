/*
 * Draws an ellipse outline fitted to the sorted corner box; for example, x from 2 to 6 gives width
 * 5, centre 4 and radius 2.
 */
using System;

namespace FenraNix.Drawing.Filters.Paint
{
    public class DrawEllipse : TwoPointsDrawObject
    {
        protected override void ApplyInner(Bitmap<Rgb> bitmap, int x0, int y0, int x1, int y1)
        {
            var width = Math.Abs(x0 - x1) + 1;
            var height = Math.Abs(y0 - y1) + 1;

            DrawEllipse(bitmap, PenColor, Math.Min(x0, x1) + width / 2, Math.Min(y0, y1) + height / 2, width / 2, height / 2);
        }
    }
}
