/*
 * Base class for paint filters. It holds pen and fill settings and provides the raster routines
 * that subclasses call from Apply. DrawLine and DrawRectangle clamp their coordinates to the
 * bitmap and write through its indexer. DrawCircle and DrawEllipse cast to BitmapRgb and plot each
 * point through TrySetPixel, which drops points outside the bitmap. Plot4Points mirrors one point
 * of an ellipse quadrant into the other three.
 */
using System;
using FenraNix.Utils;

namespace FenraNix.Drawing.Filters.Paint
{
    public abstract class BitmapDrawObject : IFilter<Rgb>
    {
        public abstract void Apply(Bitmap<Rgb> bitmap);

        public Rgb PenColor { get; set; }
        public Rgb? FillColor { get; set; }
        /// <summary>
        /// PenSize starts at 1, and the setter rejects values that are not positive.
        /// </summary>
        private int _penSize = 1;
        public int PenSize
        {
            get { return _penSize; }
            set
            {
                Guard.ArgumentPositive(value, nameof(value));
                _penSize = value;
            }
        }



        public static void DrawLine(Bitmap<Rgb> bitmap, Rgb color, Int32 x0, Int32 y0, Int32 x1, Int32 y1)
        {
            // Vertical and horizontal lines are drawn directly, with their span clamped to the
            // bitmap. If the fixed coordinate lies off the bitmap, nothing is drawn.
            if (x0 == x1)
            {
                if (x0 >= 0 && x0 < bitmap.Width)
                {
                    var min = Math.Max(0, Math.Min(y0, y1));
                    var max = Math.Min(bitmap.Height - 1, Math.Max(y0, y1));

                    for (var i = min; i <= max; i++)
                        bitmap[x0, i] = color;
                }
            }
            else if (y0 == y1)
            {
                if (y0 >= 0 && y0 < bitmap.Height)
                {
                    var min = Math.Max(0, Math.Min(x0, x1));
                    var max = Math.Min(bitmap.Width - 1, Math.Max(x0, x1));

                    for (var i = min; i <= max; i++)
                        bitmap[i, y0] = color;
                }
            }
            else
            {
                var minX = Math.Max(0, Math.Min(x0, x1));
                var maxX = Math.Min(bitmap.Width - 1, Math.Max(x0, x1));
                var minY = Math.Max(0, Math.Min(y0, y1));
                var maxY = Math.Min(bitmap.Height - 1, Math.Max(y0, y1));
                var width = maxX - minX + 1;
                var height = maxY - minY + 1;
                // Other lines use y = a * x + b, computed from the unclipped endpoints, so
                // clipping does not change the slope.
                var a = (double)(y1 - y0) / (x1 - x0);
                var b = -a * x0 + y0;

                // Stepping along the longer side of the clipped box gives one pixel per step with
                // no gaps. For example, (0,0)-(4,2) gives a = 0.5 and y = 0, 0, 1, 1, 2 for x = 0
                // to 4, while (0,0)-(1,3) steps along y and gives x = 0, 0, 0, 1.
                if (width >= height)
                {
                    for (var i = minX; i <= maxX; i++)
                    {
                        // The (int) cast truncates toward zero, so fractional positions are not
                        // rounded.
                        var y = (int)(a * i + b);

                        if (y >= 0 && y < bitmap.Height)
                            bitmap[i, y] = color;
                    }
                }
                else
                {
                    for (var i = minY; i <= maxY; i++)
                    {
                        var x = (int)((i - b) / a);

                        if (x >= 0 && x < bitmap.Width)
                            bitmap[x, i] = color;
                    }
                }
            }
        }
        /// <summary>
        /// Fills the half-open box from x to x + width and from y to y + height, clipped to the
        /// bitmap; a width or height of zero or less draws nothing.
        /// </summary>
        public static void DrawRectangle(Bitmap<Rgb> bitmap, Rgb color, int x, int y, int width, int height)
        {
            var minX = Math.Max(0, x);
            var maxX = Math.Min(x + width, bitmap.Width);
            var minY = Math.Max(0, y);
            var maxY = Math.Min(y + height, bitmap.Height);

            for (var i = minY; i < maxY; i++)
            {
                for (var j = minX; j < maxX; j++)
                    bitmap[j, i] = color;
            }
        }
        /// <summary>
        /// Midpoint circle: each step plots one first-octant point mirrored into all eight octants,
        /// and err decides whether x moves inward as y grows. Radius 3 plots (3,0), (3,1) and (2,2)
        /// before y passes x.
        /// </summary>
        public static void DrawCircle(Bitmap<Rgb> bitmap, Rgb color, Int32 x0, Int32 y0, Int32 radius)
        {
            var x = radius;
            var y = 0;
            var err = 1 - x;
            // The cast requires a BitmapRgb, and TrySetPixel skips points that fall outside it.
            var @checked = (BitmapRgb)bitmap;

            while (x >= y)
            {
                TrySetPixel(@checked, x + x0, y + y0, ref color);
                TrySetPixel(@checked, y + x0, x + y0, ref color);
                TrySetPixel(@checked, -x + x0, y + y0, ref color);
                TrySetPixel(@checked, -y + x0, x + y0, ref color);
                TrySetPixel(@checked, -x + x0, -y + y0, ref color);
                TrySetPixel(@checked, -y + x0, -x + y0, ref color);
                TrySetPixel(@checked, x + x0, -y + y0, ref color);
                TrySetPixel(@checked, y + x0, -x + y0, ref color);

                y++;

                if (err < 0)
                {
                    err += 2 * y + 1;
                }
                else
                {
                    x--;
                    err += 2 * (y - x + 1);
                }
            }
        }
        /// <summary>
        /// Midpoint ellipse drawn in two regions. The first loop starts at (radiusX, 0) and steps y
        /// until the slope passes -1, which stoppingX and stoppingY track. The second loop starts
        /// at (0, radiusY) and steps x. Each error update adds precomputed increments, so the loops
        /// use only integer additions.
        /// </summary>
        public static void DrawEllipse(Bitmap<Rgb> bitmap, Rgb color, Int32 x0, Int32 y0, Int32 radiusX, Int32 radiusY)
        {
            if (radiusX <= 0 || radiusY <= 0)
                return;

            var @checked = (BitmapRgb)bitmap;
            var x = radiusX;
            var y = 0;
            var twoASquare = 2 * radiusX * radiusX;
            var twoBSquare = 2 * radiusY * radiusY;
            var xChange = radiusY * radiusY * (1 - 2 * radiusX);
            var yChange = radiusX * radiusX;
            var ellipseError = 0;
            var stoppingX = twoBSquare * radiusX;
            var stoppingY = 0;

            while (stoppingX >= stoppingY)
            {
                Plot4Points(@checked, color, x0, y0, x, y);
                y++;
                stoppingY += twoASquare;
                ellipseError += yChange;
                yChange += twoASquare;

                if (2 * ellipseError + xChange > 0)
                {
                    x--;
                    stoppingX -= twoBSquare;
                    ellipseError += xChange;
                    xChange += twoBSquare;
                }
            }

            x = 0;
            y = radiusY;
            xChange = radiusY * radiusY;
            yChange = radiusX * radiusX * (1 - 2 * radiusY);
            ellipseError = 0;
            stoppingX = 0;
            stoppingY = twoASquare * radiusY;

            while (stoppingX <= stoppingY)
            {
                Plot4Points(@checked, color, x0, y0, x, y);
                x++;
                stoppingX += twoBSquare;
                ellipseError += xChange;
                xChange += twoBSquare;

                if (2 * ellipseError + yChange > 0)
                {
                    y--;
                    stoppingY -= twoASquare;
                    ellipseError += yChange;
                    yChange += twoASquare;
                }
            }
        }

        private static void Plot4Points(BitmapRgb bitmap, Rgb color, Int32 cx, Int32 cy, Int32 x, Int32 y)
        {
            TrySetPixel(bitmap, cx + x, cy + y, ref color);

            // Mirrors that land on an axis are skipped, so points with x or y equal to zero are
            // written once.
            if (x != 0)
                TrySetPixel(bitmap, cx - x, cy + y, ref color);

            if (y != 0)
                TrySetPixel(bitmap, cx + x, cy - y, ref color);

            if (x != 0 && y != 0)
                TrySetPixel(bitmap, cx - x, cy - y, ref color);
        }
        private static unsafe void TrySetPixel(BitmapRgb bitmap, int x, int y, ref Rgb pixel)
        {
            // The bounds check before the pointer write is what keeps circles and ellipses clipped
            // to the bitmap.
            if (x >= 0 && x < bitmap.Width && y >= 0 && y < bitmap.Height)
                *bitmap.GetPixelPointer(x, y) = pixel;
        }
    }
}
