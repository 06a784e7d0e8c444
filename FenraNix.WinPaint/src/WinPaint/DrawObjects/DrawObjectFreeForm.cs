/*
 * Base for tools applied segment by segment between two points, such as the pen; Mode is sealed to
 * FreeForm.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint.DrawObjects
{
    public abstract class DrawObjectFreeForm : DrawObject
    {
        protected DrawObjectFreeForm() { }

        public sealed override DrawObjectMode Mode { get { return DrawObjectMode.FreeForm; } }

        public abstract void Apply(PaintDrawSettings drawSettings, Bitmap bitmap, Rectangle affectedRegion, Point startPoint, Point endPoint);
    }
}
