/*
 * Draws an ellipse inside the drag box, filling it first with the background brush when filling is
 * on so the foreground outline stays on top.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint.DrawObjects
{
    public class EllipseFigure : DrawObjectFigureGraphics
    {
        protected override void ApplyInner(GraphicsDrawSettings drawSettings, Graphics graphics, Rectangle figureRectangle, Point startPoint, Point endPoint)
        {
            if (drawSettings.Fill)
                graphics.FillEllipse(drawSettings.BackBrush, figureRectangle);

            graphics.DrawEllipse(drawSettings.Pen, figureRectangle);
        }
    }
}
