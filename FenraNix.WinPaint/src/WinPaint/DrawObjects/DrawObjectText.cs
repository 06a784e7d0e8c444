/*
 * Base for tools that place a string in a box spanned by two points; Mode is sealed to Text, and
 * GetRectangle normalizes the corners exactly as the figure base does.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint.DrawObjects
{
    public abstract class DrawObjectText : DrawObject
    {
        protected DrawObjectText() { }

        public sealed override DrawObjectMode Mode { get { return DrawObjectMode.Text; } }

        protected Rectangle GetRectangle(Point startPoint, Point endPoint)
        {
            return new Rectangle(Math.Min(startPoint.X, endPoint.X), Math.Min(startPoint.Y, endPoint.Y),
                                  Math.Abs(startPoint.X - endPoint.X), Math.Abs(startPoint.Y - endPoint.Y));
        }

        public abstract void Apply(PaintDrawSettings drawSettings, Bitmap bitmap, Rectangle affectedRegion, Point startPoint, Point endPoint, string text);
    }
}
