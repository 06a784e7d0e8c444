/*
 * Base class for shapes defined by two corners: Apply sorts them into a top-left and bottom-right
 * pair, so ApplyInner always gets x0 <= x1 and y0 <= y1.
 */
using System;
using FenraNix.Utils;

namespace FenraNix.Drawing.Filters.Paint
{
    public abstract class TwoPointsDrawObject : BitmapDrawObject
    {
        protected abstract void ApplyInner(Bitmap<Rgb> bitmap, Int32 x0, Int32 y0, Int32 x1, Int32 y1);

        public Vector StartPoint { get; set; }
        public Vector EndPoint { get; set; }

        public sealed override void Apply(Bitmap<Rgb> bitmap)
        {
            var minX = Math.Min(StartPoint.X, EndPoint.X);
            var maxX = Math.Max(StartPoint.X, EndPoint.X);
            var minY = Math.Min(StartPoint.Y, EndPoint.Y);
            var maxY = Math.Max(StartPoint.Y, EndPoint.Y);
            var width = maxX - minX;
            var height = maxY - minY;

            // minX + width equals maxX, so the shape is drawn unless its box lies wholly to the
            // right of, below, left of or above the bitmap.
            if (minX < bitmap.Width && minY < bitmap.Height && 0 <= minX + width && 0 <= minY + height)
                ApplyInner(bitmap, minX, minY, maxX, maxY);
        }
    }
}
