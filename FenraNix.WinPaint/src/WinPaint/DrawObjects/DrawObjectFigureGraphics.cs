/*
 * Adapts figure tools to GDI+ drawing: a figure whose bounding box misses the affected region is
 * skipped, otherwise a Graphics on the bitmap is clipped to that region and ApplyInner gets a
 * GraphicsDrawSettings whose pens and brushes are disposed as soon as it returns.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint.DrawObjects
{
    public abstract class DrawObjectFigureGraphics : DrawObjectFigure
    {
        protected DrawObjectFigureGraphics() { }

        public sealed override void Apply(PaintDrawSettings drawSettings, Bitmap bitmap, Rectangle affectedRegion, Point startPoint, Point endPoint)
        {
            var figureRectangle = GetRectangle(startPoint, endPoint);
            if (!affectedRegion.IntersectsWith(figureRectangle))
                return;

            using (var g = Graphics.FromImage(bitmap))
            {
                g.SetClip(affectedRegion);
                using (var settings = new GraphicsDrawSettings(drawSettings))
                    ApplyInner(settings, g, figureRectangle, startPoint, endPoint);
            }
        }

        protected abstract void ApplyInner(GraphicsDrawSettings drawSettings, Graphics graphics, Rectangle figureRectangle, Point startPoint, Point endPoint);
    }
}
