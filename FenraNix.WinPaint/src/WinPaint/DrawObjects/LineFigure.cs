/*
 * Draws a straight line between the drag's real endpoints with the foreground pen; the normalized
 * box only serves the base's intersection test.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint.DrawObjects
{
    public class LineFigure : DrawObjectFigureGraphics
    {
        protected override void ApplyInner(GraphicsDrawSettings drawSettings, Graphics graphics, Rectangle figureRectangle, Point startPoint, Point endPoint)
        {
            graphics.DrawLine(drawSettings.Pen, startPoint, endPoint);
        }
    }
}
