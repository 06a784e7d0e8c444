/*
 * Draws the drag box as a rectangle outline in the foreground pen, first filling it with the
 * background brush when filling is on so the outline stays visible.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint.DrawObjects
{
    public class RectangleFigure : DrawObjectFigureGraphics
    {
        protected override void ApplyInner(GraphicsDrawSettings drawSettings, Graphics graphics, Rectangle figureRectangle, Point startPoint, Point endPoint)
        {
            if (drawSettings.Fill)
                graphics.FillRectangle(drawSettings.BackBrush, figureRectangle);

            graphics.DrawRectangle(drawSettings.Pen, figureRectangle);
        }
    }
}
