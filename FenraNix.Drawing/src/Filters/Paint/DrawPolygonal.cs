/*
 * Draws an open polyline in PenColor, joining each point to the next without closing back to the
 * first; a single point draws one pixel through a zero-length vertical line.
 */
namespace FenraNix.Drawing.Filters.Paint
{
    public class DrawPolygonal : MultiPointsDrawObject
    {
        protected override void ApplyInner(Bitmap<Rgb> bitmap, Vector[] points)
        {
            if (points.Length == 1)
            {
                DrawLine(bitmap, PenColor, points[0].X, points[0].Y, points[0].X, points[0].Y);
                return;
            }

            for (var i = 1; i < points.Length; i++)
                DrawLine(bitmap, PenColor, points[i - 1].X, points[i - 1].Y, points[i].X, points[i].Y);
        }
    }
}
