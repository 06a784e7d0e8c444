/*
 * Point and PointF helpers for per-component arithmetic, conversion between integer and float
 * points, and building rectangles from two corners; each returns a new value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint
{
    static class PointExtensions
    {
        /// <summary>
        /// Casting truncates toward zero: (-1.7, 2.9) becomes (-1, 2).
        /// </summary>
        public static Point ToIntegerPoint(this PointF point)
        {
            return new Point((int)point.X, (int)point.Y);
        }
        public static PointF ToFloatPoint(this Point point)
        {
            return new PointF(point.X, point.Y);
        }


        /// <summary>
        /// Returns the vector from point to point2, that is point2 minus point, the reverse order
        /// of Subtract.
        /// </summary>
        public static PointF ToVector(this PointF point, PointF point2)
        {
            return new PointF(point2.X - point.X, point2.Y - point.Y);
        }
        public static Point ToVector(this Point point, Point point2)
        {
            return new Point(point2.X - point.X, point2.Y - point.Y);
        }

        public static PointF Add(this PointF point, PointF point2)
        {
            return new PointF(point.X + point2.X, point.Y + point2.Y);
        }
        public static Point Add(this Point point, Point point2)
        {
            return new Point(point.X + point2.X, point.Y + point2.Y);
        }

        public static PointF Subtract(this PointF point, PointF point2)
        {
            return new PointF(point.X - point2.X, point.Y - point2.Y);
        }
        public static Point Subtract(this Point point, Point point2)
        {
            return new Point(point.X - point2.X, point.Y - point2.Y);
        }

        /// <summary>
        /// Corners may come in any order: (5, 8) and (2, 3) give X 2, Y 3, width 3, height 5.
        /// </summary>
        public static RectangleF ToRectangle(this PointF p, PointF p2)
        {
            return new RectangleF(Math.Min(p.X, p2.X), Math.Min(p.Y, p2.Y), Math.Abs(p.X - p2.X), Math.Abs(p.Y - p2.Y));
        }
        public static Rectangle ToRectangle(this Point p, Point p2)
        {
            return new Rectangle(Math.Min(p.X, p2.X), Math.Min(p.Y, p2.Y), Math.Abs(p.X - p2.X), Math.Abs(p.Y - p2.Y));
        }
    }
}
