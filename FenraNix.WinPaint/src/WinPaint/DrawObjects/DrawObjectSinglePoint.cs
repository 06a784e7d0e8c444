/*
 * Base for tools that act on one clicked point, such as flood fill; Mode is sealed to SinglePoint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint.DrawObjects
{
    public abstract class DrawObjectSinglePoint : DrawObject
    {
        protected DrawObjectSinglePoint() { }

        public sealed override DrawObjectMode Mode { get { return DrawObjectMode.SinglePoint; } }

        public abstract void Apply(PaintDrawSettings drawSettings, Bitmap bitmap, Rectangle affectedRegion, Point point);
    }
}
