/*
 * Draws one pen segment with the foreground pen; a zero-length segment instead fills a square the
 * width of the pen around the point, e.g. width 5 at (10,10) fills 5x5 from (8,8).
 */
using System.Drawing;


using System.Drawing.Drawing2D;
using FenraNix.Drawing;

namespace FenraNix.WinPaint.DrawObjects
{
    public class SimplePen : DrawObjectFreeFormGraphics
    {
        protected override void ApplyInner(GraphicsDrawSettings drawSettings, Graphics graphics, Point startPoint, Point endPoint)
        {
            if (startPoint == endPoint)
            {
                var r = (int)drawSettings.Pen.Width;
                graphics.FillRectangle(drawSettings.Brush, startPoint.X - r / 2, startPoint.Y - r / 2, r, r);
            }
            else
                graphics.DrawLine(drawSettings.Pen, startPoint, endPoint);
        }
    }
}
