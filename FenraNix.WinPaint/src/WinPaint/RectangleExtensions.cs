/*
 * Rectangle helpers that return adjusted copies for conversion, moving, resizing, zoom scaling and
 * intersection.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint
{
    static class RectangleExtensions
    {
        /// <summary>
        /// Each field is truncated toward zero separately, so (1.5, 0, 1.6, 0) becomes (1, 0, 1,
        /// 0).
        /// </summary>
        public static Rectangle ToIntegerRectangle(this RectangleF rec)
        {
            return new Rectangle((int)rec.X, (int)rec.Y, (int)rec.Width, (int)rec.Height);
        }
        public static Rectangle OffsetBy(this Rectangle rec, int x, int y)
        {
            // Rectangle is a struct, so r is a copy and rec is left unchanged.
            Rectangle r = rec;
            r.X += x;
            r.Y += y;
            return r;
        }
        public static Rectangle ResizeBy(this Rectangle rec, Point vector)
        {
            return ResizeBy(rec, vector.X, vector.Y);
        }
        public static Rectangle ResizeBy(this Rectangle rec, int x, int y)
        {
            Rectangle r = rec;
            r.Width += x;
            r.Height += y;
            return r;
        }
        /// <summary>
        /// Divides every field by zoom: (40, 20, 800, 600) at zoom 2 gives (20, 10, 400, 300),
        /// which PaintCanvas then draws under ScaleTransform(zoom).
        /// </summary>
        public static RectangleF Scale(this Rectangle rec, float zoom)
        {
            return new RectangleF(rec.X / zoom, rec.Y / zoom, rec.Width / zoom, rec.Height / zoom);
        }
        /// <summary>
        /// When the rectangles do not overlap, Intersect leaves r as Rectangle.Empty.
        /// </summary>
        public static Rectangle IntersectBy(this Rectangle rec, Rectangle region)
        {
            Rectangle r = rec;
            r.Intersect(region);
            return r;
        }
    }
}
