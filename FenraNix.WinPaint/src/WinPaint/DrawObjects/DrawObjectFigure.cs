/*
 * Base for tools drawn from a drag between two points, with Mode sealed to Figure; GetRectangle
 * turns the two corners into a box with non-negative size whatever the drag direction.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using FenraNix.Drawing;

namespace FenraNix.WinPaint.DrawObjects
{
    public abstract class DrawObjectFigure : DrawObject
    {
        protected DrawObjectFigure() { }

        public sealed override DrawObjectMode Mode { get { return DrawObjectMode.Figure; } }

        /// <summary>
        /// Example: start (10,40) and end (4,20) give X 4, Y 20, Width 6, Height 20.
        /// </summary>
        protected Rectangle GetRectangle(Point startPoint, Point endPoint)
        {
            return new Rectangle(Math.Min(startPoint.X, endPoint.X), Math.Min(startPoint.Y, endPoint.Y),
                                  Math.Abs(startPoint.X - endPoint.X), Math.Abs(startPoint.Y - endPoint.Y));
        }

        public abstract void Apply(PaintDrawSettings drawSettings, Bitmap bitmap, Rectangle affectedRegion, Point startPoint, Point endPoint);
    }
}
