/*
 * Geometry for a selection box in bitmap coordinates that the mouse can move or resize. HitTest
 * reports Move inside the box, else Resize when ResizeVectorTest finds the pointer in a handle
 * band outside an edge; the resulting -1/0/1 vector names the edge or corner, GetResizeRectangle
 * applies a drag along it, and DrawResizeableRectangle paints the handles and a dashed outline in
 * control coordinates.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint.Helpers
{
    internal static class MoveResizeHelper
    {
        public enum HitTestResult
        {
            None,
            Move,
            Resize
        }

        /// <summary>
        /// Handle band thickness in screen pixels; dividing by zoom keeps it constant on screen,
        /// e.g. zoom 3 gives a band of 5 bitmap units.
        /// </summary>
        private const float ResizeButtonSize = 15;

        /// <summary>
        /// Move is tested first, so a point inside the box never reports Resize; an empty box
        /// always gives None.
        /// </summary>
        public static HitTestResult HitTest(RectangleF rec, PointF point, float zoom)
        {
            if (!rec.IsEmpty)
            {
                if (MoveTest(rec, point)) return HitTestResult.Move;
                if (ResizeVectorTest(rec, point, zoom) != Point.Empty) return HitTestResult.Resize;
            }

            return HitTestResult.None;
        }
        public static bool MoveTest(RectangleF rec, PointF p)
        {
            return rec.Contains(p);
        }
        public static Point ResizeVectorTest(RectangleF rec, PointF p, float zoom)
        {
            var r = ResizeButtonSize / zoom;
            var res = Point.Empty;
            // Only points in the box grown by r on every side count; a point within the box's own
            // span on an axis leaves that component 0, so (-1,0) is the left band and (-1,-1) the
            // top-left corner square.
            if (p.X >= rec.Left - r && p.X <= rec.Right + r && p.Y >= rec.Top - r && p.Y <= rec.Bottom + r)
            {
                if (p.X < rec.Left && p.X + r >= rec.Left)
                    res.X = -1;
                else if (p.X > rec.Right && p.X - r <= rec.Right)
                    res.X = 1;

                if (p.Y < rec.Top && p.Y + r >= rec.Top)
                    res.Y = -1;
                else if (p.Y > rec.Bottom && p.Y - r <= rec.Bottom)
                    res.Y = 1;
            }

            return res;
        }

        public static RectangleF GetResizeAreaRectangle(RectangleF rec, PointF vector, float zoom)
        {
            var r = ResizeButtonSize / zoom;
            var res = RectangleF.Empty;

            // The (0,0) vector, the center cell of the drawing loop, yields an empty rectangle.
            if (vector.IsEmpty) return res;
            if (vector.X == 0 && vector.Y == 0) return res;

            // A zero component spans the full side, a negative one lies r before the near edge and
            // a positive one starts at the far edge; e.g. box (10,10,20,20), r 5, vector (1,0)
            // gives (30,10,5,20).
            if (vector.X == 0)
            {
                res.X = rec.Left;
                res.Width = rec.Width;
            }
            else if (vector.X < 0)
            {
                res.X = rec.Left - r;
                res.Width = r;
            }
            else
            {
                res.X = rec.Right;
                res.Width = r;
            }
            if (vector.Y == 0)
            {
                res.Y = rec.Top;
                res.Height = rec.Height;
            }
            else if (vector.Y < 0)
            {
                res.Y = rec.Top - r;
                res.Height = r;
            }
            else
            {
                res.Y = rec.Bottom;
                res.Height = r;
            }

            return res;
        }

        public static Rectangle GetResizeRectangle(Rectangle region, Point start, Point end, Point resizeVector)
        {
            var v = start.ToVector(end);
            var rec = region;

            // Sizes never drop below 1, and a left or top edge dragged past the opposite edge
            // stops one pixel short instead of flipping the box. Example, left handle, X 10, Width
            // 20: v.X 5 gives X 15, Width 15; v.X 30 gives X 29, Width 1.
            if (resizeVector.X != 0)
            {
                if (resizeVector.X < 0)
                {
                    rec.X = rec.X + (v.X < 0 ? v.X : System.Math.Min(v.X, rec.Width - 1));
                    rec.Width = System.Math.Max(1, rec.Width - v.X);
                }
                else
                    rec.Width = System.Math.Max(1, rec.Width + v.X);
            }
            if (resizeVector.Y != 0)
            {
                if (resizeVector.Y < 0)
                {
                    rec.Y = rec.Y + (v.Y < 0 ? v.Y : System.Math.Min(v.Y, rec.Height - 1));
                    rec.Height = System.Math.Max(1, rec.Height - v.Y);
                }
                else
                    rec.Height = System.Math.Max(1, rec.Height + v.Y);
            }

            return rec;
        }
        /// <summary>
        /// All nine vectors from -1 to 1 are drawn, each handle with a silver border and a white
        /// one a pixel inside.
        /// </summary>
        public static void DrawResizeableRectangle(Graphics graphics, PaintCanvas pc, Rectangle rectangle, bool drawResizeButtons)
        {
            var lineColor = Color.FromArgb(51, 153, 255);
            var cropRect = (RectangleF)PaintControlHelper.BitmapRectangleToControlRectangle(pc.Owner, rectangle);

            if (drawResizeButtons)
            {
                for (int x = -1; x <= 1; x++)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        var hR = GetResizeAreaRectangle(rectangle, new PointF(x, y), pc.Owner.ViewSettings.Zoom);
                        var r = PaintControlHelper.BitmapRectangleToControlRectangle(pc.Owner, hR);

                        graphics.DrawRectangle(Pens.Silver, r.X, r.Y, r.Width, r.Height);
                        graphics.DrawRectangle(Pens.White, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
                    }
                }
            }

            using (var p = new Pen(lineColor, 1) { DashStyle = DashStyle.Dash })
                graphics.DrawRectangle(p, cropRect.X, cropRect.Y, cropRect.Width, cropRect.Height);
        }
    }
}
