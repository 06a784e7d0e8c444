/*
 * Adapts free-form tools to GDI+: unlike the figure adapter there is no bounding-box early exit,
 * so every segment opens a Graphics clipped to the affected region and passes short-lived pens and
 * brushes to ApplyInner.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint.DrawObjects
{
    public abstract class DrawObjectFreeFormGraphics : DrawObjectFreeForm
    {
        protected DrawObjectFreeFormGraphics() { }

        public sealed override void Apply(PaintDrawSettings drawSettings, Bitmap bitmap, Rectangle affectedRegion, Point startPoint, Point endPoint)
        {
            using (var g = Graphics.FromImage(bitmap))
            {
                g.SetClip(affectedRegion);
                using (var settings = new GraphicsDrawSettings(drawSettings))
                    ApplyInner(settings, g, startPoint, endPoint);
            }
        }

        protected abstract void ApplyInner(GraphicsDrawSettings drawSettings, Graphics graphics, Point startPoint, Point endPoint);
    }
}
