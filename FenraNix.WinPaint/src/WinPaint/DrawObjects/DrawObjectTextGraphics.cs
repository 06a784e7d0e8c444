/*
 * Prepares GDI+ text drawing: text whose box misses the affected region is skipped, otherwise a
 * Graphics on the bitmap is clipped to that region and set to anti-aliased, grid-fitted text
 * before ApplyInner runs, so every subclass shares that smoothing and gets disposable settings.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace FenraNix.WinPaint.DrawObjects
{
    public abstract class DrawObjectTextGraphics : DrawObjectText
    {
        protected DrawObjectTextGraphics() { }

        public sealed override void Apply(PaintDrawSettings drawSettings, Bitmap bitmap, Rectangle affectedRegion, Point startPoint, Point endPoint, string text)
        {
            var textRectangle = GetRectangle(startPoint, endPoint);
            if (!affectedRegion.IntersectsWith(textRectangle))
                return;

            using (var g = Graphics.FromImage(bitmap))
            {
                g.SetClip(affectedRegion);
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

                using (var settings = new GraphicsDrawSettings(drawSettings))
                    ApplyInner(settings, g, textRectangle, text);
            }
        }

        protected abstract void ApplyInner(GraphicsDrawSettings drawSettings, Graphics graphics, Rectangle textRectangle, string text);
    }
}
