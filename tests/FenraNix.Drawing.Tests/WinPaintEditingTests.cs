/*
 * Checks how a rectangle figure left pending in the paint control's work layer behaves when it is
 * moved and when it is copied. Each test opens a white ARGB bitmap, picks the rectangle tool and
 * sends mouse drags straight to the canvas mode. A drag that starts inside a pending figure moves
 * that figure instead of drawing a new one.
 */
using System.Drawing;
using System.Drawing.Imaging;
using FenraNix.WinPaint;
using FenraNix.WinPaint.Commands;
using Xunit;

namespace FenraNix.Drawing.Tests
{
    public class WinPaintEditingTests
    {
        private static PaintControl Open(int width, int height)
        {
            var image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(image))
                g.Clear(Color.White);
            return new PaintControl { Document = new PaintDocument(image) };
        }

        /// <summary>
        /// Presses, moves once and releases at the end point, so one drag is a single gesture of
        /// three events.
        /// </summary>
        private static void Drag(PaintControl c, float x0, float y0, float x1, float y1)
        {
            c.CanvasMode.OnMouseDown(new PointF(x0, y0));
            c.CanvasMode.OnMouseMove(new PointF(x1, y1));
            c.CanvasMode.OnMouseUp(new PointF(x1, y1));
        }

        [Fact]
        public void Moving_a_figure_drawn_right_to_left_only_shifts_it()
        {
            var c = Open(20, 20);
            new SwitchToRectangleCommand().Execute(c);
            // Drawn from (10,2) to (2,10), the figure covers (2,2) to (10,10) inclusive, a 9 by 9
            // rectangle whose start corner is the top-right one.
            Drag(c, 10, 2, 2, 10);
            // Dragging from (6,6) to (7,8) shifts the figure by (1,2). The rectangle goes to (3,4)
            // at the same size, and the start corner moves from (10,2) to (11,4), so the figure
            // keeps its right-to-left orientation.
            Drag(c, 6, 6, 7, 8);

            var layer = Assert.IsType<PaintWorkLayerDrawingFigure>(c.WorkLayer);
            Assert.Equal(new Rectangle(3, 4, 9, 9), layer.Rectangle);
            Assert.Equal(new Point(11, 4), layer.DrawStart);
        }

        [Fact]
        public void Copy_of_a_figure_drawn_inside_a_selection_takes_the_figure()
        {
            var c = Open(20, 20);
            c.SelectedRegion = new Rectangle(10, 10, 10, 10);
            new SwitchToRectangleCommand().Execute(c);
            // The 12..18 drag gives a 7 by 7 figure inside the 10 by 10 selection. The copy takes
            // the figure's size, not the selection's, and its top-left pixel is the black outline.
            Drag(c, 12, 12, 18, 18);

            using (var copy = c.WorkLayer.Copy(c))
            {
                Assert.Equal(new Size(7, 7), copy.Size);
                Assert.Equal(Color.Black.ToArgb(), copy.GetPixel(0, 0).ToArgb());
            }
        }
    }
}
