/*
 * Fills the 4-connected area that matches the clicked pixel's color with the foreground color,
 * limited to the affected region: the point is shifted into region coordinates, e.g. (50,30) in a
 * region at (40,20) becomes (10,10), and Fill runs a breadth-first search on a fast ARGB view.
 */
using System.Collections.Generic;
using System.Drawing;
using FenraNix.Drawing;

namespace FenraNix.WinPaint.DrawObjects
{
    public class FloodFill : DrawObjectSinglePoint
    {
        public override void Apply(PaintDrawSettings drawSettings, Bitmap bitmap, Rectangle affectedRegion, Point point)
        {
            point.X -= affectedRegion.X;
            point.Y -= affectedRegion.Y;

            using (var bmp = bitmap.ToFastBitmapArgb(affectedRegion))
            {
                var visited = new bool[bmp.Width, bmp.Height];
                Fill(visited, bmp, point, bmp[point.X, point.Y], (Argb)drawSettings.ForeColor);
            }
        }

        private void Fill(bool[,] visited, BitmapArgb bmp, Point p, Argb targetColor, Argb replacementColor)
        {
            var queue = new Queue<Point>();
            queue.Enqueue(p);

            while (queue.Count > 0)
            {
                p = queue.Dequeue();

                // Neighbors are queued unchecked, so this test drops out-of-range and repeated
                // points; marking visited before the color test keeps the search finite even when
                // target and replacement colors match.
                if (p.X < 0 || p.X >= bmp.Width || p.Y < 0 || p.Y >= bmp.Height || visited[p.X, p.Y])
                    continue;

                visited[p.X, p.Y] = true;

                if (bmp[p.X, p.Y] != targetColor)
                    continue;

                bmp[p.X, p.Y] = replacementColor;

                queue.Enqueue(new Point(p.X, p.Y - 1));
                queue.Enqueue(new Point(p.X, p.Y + 1));
                queue.Enqueue(new Point(p.X - 1, p.Y));
                queue.Enqueue(new Point(p.X + 1, p.Y));
            }
        }
    }
}
