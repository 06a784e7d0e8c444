/*
 * Converts between canvas pixel positions and bitmap pixel positions for a PaintControl.
 * GetBitmapControlRectangle works out where the whole zoomed image lies on the canvas. Every other
 * method derives its result from that rectangle and the current zoom, so all of them agree. Each
 * call reads Document, the canvas size and ViewSettings afresh, and nothing is cached between
 * calls.
 */
using System;
using System.Drawing;

namespace FenraNix.WinPaint.Helpers
{
    /// <summary>
    /// Maps between canvas (control) and bitmap coordinates. An image smaller than the canvas is
    /// centred; a larger one is placed so that the point Offset names sits at the canvas centre.
    /// </summary>
    internal static class PaintControlHelper
    {
        public static Rectangle GetBitmapControlRectangle(PaintControl control)
        {
            var document = control.Document;
            if (document == null)
                return Rectangle.Empty;

            var client = control.Canvas.ClientSize;
            var zoom = control.ViewSettings.Zoom;
            var offset = control.ViewSettings.Offset;
            var width = document.Width * zoom;
            var height = document.Height * zoom;

            // With a 200-wide image at zoom 2 on a 300-wide canvas, the image is larger, so x =
            // 150 - 100 * (1 + Offset.X) * 2. That gives -50 at Offset 0, which puts bitmap column
            // 100 at canvas 150. Offset 1 gives -250, putting the right edge at the centre, and
            // Offset -1 gives 150, putting the left edge there. A 100-wide image on the same
            // canvas gives (300 - 100) / 2 = 100.
            var x = width <= client.Width ? (client.Width - width) / 2 : client.Width / 2f - document.Width / 2f * (1 + offset.X) * zoom;
            var y = height <= client.Height ? (client.Height - height) / 2 : client.Height / 2f - document.Height / 2f * (1 + offset.Y) * zoom;

            // Position and size are rounded to whole pixels with Math.Round's default to-even
            // rule, so a 3-pixel image at zoom 1.5 is 4.5 wide and becomes 4.
            return new Rectangle((int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(width), (int)Math.Round(height));
        }
        /// <summary>
        /// The part of the bitmap visible in the canvas, in bitmap coordinates.
        /// </summary>
        public static Rectangle GetBitmapView(PaintControl control)
        {
            if (control.Document == null)
                return Rectangle.Empty;

            var bitmapControl = GetBitmapControlRectangle(control);
            var visible = Rectangle.Intersect(bitmapControl, control.Canvas.ClientRectangle);
            if (visible.IsEmpty)
                return Rectangle.Empty;

            var zoom = control.ViewSettings.Zoom;
            // Floor on the near edges and ceiling on the far edges keep partly shown pixels. At
            // zoom 2 with the image at canvas x -3, visible.Left 0 gives 1.5, and floor makes it
            // 1, so half-visible column 1 is included.
            var left = (int)Math.Floor((visible.Left - bitmapControl.X) / zoom);
            var top = (int)Math.Floor((visible.Top - bitmapControl.Y) / zoom);
            var right = (int)Math.Ceiling((visible.Right - bitmapControl.X) / zoom);
            var bottom = (int)Math.Ceiling((visible.Bottom - bitmapControl.Y) / zoom);

            // The ceiling and the rounded width can reach past the image, so the result is clipped
            // to the bitmap bounds.
            return Rectangle.Intersect(Rectangle.FromLTRB(left, top, right, bottom), new Rectangle(Point.Empty, control.Document.Size));
        }

        public static PointF ControlPointToBitmapPoint(PaintControl control, Point point)
        {
            var bitmapControl = GetBitmapControlRectangle(control);
            var zoom = control.ViewSettings.Zoom;
            // The result is fractional and not clamped, so points outside the image give negative
            // values or values beyond the image size.
            return new PointF((point.X - bitmapControl.X) / zoom, (point.Y - bitmapControl.Y) / zoom);
        }
        public static Point BitmapPointToControlPoint(PaintControl control, Point point)
        {
            var bitmapControl = GetBitmapControlRectangle(control);
            var zoom = control.ViewSettings.Zoom;
            // This is the inverse of ControlPointToBitmapPoint only up to rounding of the scaled
            // offset.
            return new Point(bitmapControl.X + (int)Math.Round(point.X * zoom), bitmapControl.Y + (int)Math.Round(point.Y * zoom));
        }
        public static Rectangle BitmapRectangleToControlRectangle(PaintControl control, RectangleF rectangle)
        {
            var bitmapControl = GetBitmapControlRectangle(control);
            var zoom = control.ViewSettings.Zoom;
            return Rectangle.Round(new RectangleF(bitmapControl.X + rectangle.X * zoom, bitmapControl.Y + rectangle.Y * zoom, rectangle.Width * zoom, rectangle.Height * zoom));
        }
    }
}
