/*
 * Tests the paint control end to end on small white ARGB bitmaps. Tools are chosen through command
 * objects, drags go straight to the canvas mode, and results are read back as pixels of the
 * document image. Drawing tools leave a pending work layer that reaches the document only when
 * committed, while fill, crop, rotate and cut change the document at once, each as one undo step.
 * Further tests check the default command manager's shortcuts and texts, and that a read-only
 * document refuses editing commands. The import test drives a real modal open dialog with a timer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using FenraNix.Drawing.Filters.Common;
using FenraNix.Drawing.Filters.Histogram;
using FenraNix.Drawing.Filters.Paint;
using FenraNix.WinPaint;
using FenraNix.WinPaint.Commands;
using Xunit;

namespace FenraNix.Drawing.Tests
{
    public class WinPaintTests
    {
        /// <summary>
        /// The optional callback draws the starting content over the white background before the
        /// bitmap is wrapped in a document.
        /// </summary>
        private static PaintControl Open(int width, int height, Action<Graphics> draw = null)
        {
            var image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                draw?.Invoke(g);
            }
            return new PaintControl { Document = new PaintDocument(image) };
        }
        /// <summary>
        /// Pixels are compared as ARGB integers because Color equality also compares names, so a
        /// named color and one read back from a bitmap would not be equal.
        /// </summary>
        private static int Argb(PaintControl c, int x, int y) => c.Document.Image.GetPixel(x, y).ToArgb();
        private static readonly int White = Color.White.ToArgb(), Black = Color.Black.ToArgb(), Red = Color.Red.ToArgb();

        private static void Drag(PaintControl c, float x0, float y0, float x1, float y1)
        {
            c.CanvasMode.OnMouseDown(new PointF(x0, y0));
            c.CanvasMode.OnMouseMove(new PointF(x1, y1));
            c.CanvasMode.OnMouseUp(new PointF(x1, y1));
        }

        [Fact]
        public void Drawing_a_rectangle_is_one_undoable_operation()
        {
            var c = Open(20, 20);
            new SwitchToRectangleCommand().Execute(c);
            Drag(c, 2, 2, 10, 10);
            Assert.IsType<PaintWorkLayerDrawingFigure>(c.WorkLayer);
            // The figure is still only in the work layer, so the document pixel at its corner
            // stays white.
            Assert.Equal(White, Argb(c, 2, 2));

            c.CommitWorkLayer();
            // After the commit, the corner (2,2) and the right edge at (10,6) are black while the
            // inside (6,6) stays white, so the rectangle is drawn as an outline only.
            Assert.Equal(new[] { Black, Black, White }, new[] { Argb(c, 2, 2), Argb(c, 10, 6), Argb(c, 6, 6) });

            new UndoCommand().Execute(c);
            Assert.Equal(White, Argb(c, 2, 2));
            Assert.True(new RedoCommand().CanExecute(c));
            new RedoCommand().Execute(c);
            Assert.Equal(Black, Argb(c, 2, 2));
        }

        [Fact]
        public void Undo_drops_a_pending_work_layer_before_touching_the_document()
        {
            var c = Open(20, 20);
            new SwitchToEllipseCommand().Execute(c);
            Drag(c, 2, 2, 12, 12);
            // The pending ellipse alone enables Undo, since the document itself has nothing to
            // undo yet.
            Assert.True(new UndoCommand().CanExecute(c));
            new UndoCommand().Execute(c);
            Assert.Null(c.WorkLayer);
            // Executing Undo only discards the work layer, and the document still has no undo
            // step.
            Assert.False(c.Document.CanUndo);
        }

        [Fact]
        public void Fill_stops_at_the_outline()
        {
            // DrawRectangle with width 9 covers x and y from 5 to 14, a closed outline around
            // (10,10).
            var c = Open(20, 20, g => g.DrawRectangle(Pens.Black, 5, 5, 9, 9));
            c.DrawSettings.ForeColor = Color.Red;
            new SwitchToFillCommand().Execute(c);
            c.CanvasMode.OnMouseDown(new PointF(10, 10));
            // Fill needs only a press and release at one point and writes to the document
            // directly, which is why Document.Undo alone reverts it.
            c.CanvasMode.OnMouseUp(new PointF(10, 10));

            Assert.Equal(new[] { Red, Black, White }, new[] { Argb(c, 10, 10), Argb(c, 5, 10), Argb(c, 2, 2) });
            c.Document.Undo();
            Assert.Equal(White, Argb(c, 10, 10));
        }

        [Fact]
        public void Select_and_crop()
        {
            var c = Open(20, 20);
            new RectangleSelectCommand().Execute(c);
            // The drag's end point counts as inside: 2..11 by 3..9 gives a 10 by 7 selection.
            Drag(c, 2, 3, 11, 9);
            Assert.Equal(new Rectangle(2, 3, 10, 7), c.SelectedRegion);

            var crop = new CropToSelectionCommand();
            Assert.True(crop.CanExecute(c));
            crop.Execute(c);
            Assert.Equal(new Size(10, 7), c.Document.Size);
            // Cropping also clears the selection, and undoing the crop restores both the size and
            // the selection.
            Assert.True(c.SelectedRegion.IsEmpty);

            c.Document.Undo();
            Assert.Equal(new Size(20, 20), c.Document.Size);
            Assert.Equal(new Rectangle(2, 3, 10, 7), c.SelectedRegion);

            // A selection dragged past the image is clipped to it; a whole-image selection cannot be cropped.
            c.ClearSelectedRegion();
            // The select tool is still active after the crop and undo, so this drag makes a new
            // selection.
            Drag(c, 0, 0, 40, 40);
            Assert.Equal(new Rectangle(0, 0, 20, 20), c.SelectedRegion);
            Assert.False(crop.CanExecute(c));
        }

        [Fact]
        public void Rotate_turns_the_whole_image_and_undoes()
        {
            var c = Open(20, 10, g => g.FillRectangle(Brushes.Red, 0, 0, 1, 1));
            new Rotate90Command().Execute(c);
            Assert.Equal(new Size(10, 20), c.Document.Size);
            // The red pixel at (0,0) ends at (9,0), the top-right corner of the 10 by 20 result,
            // so the turn is clockwise.
            Assert.Equal(Red, Argb(c, 9, 0));
            new UndoCommand().Execute(c);
            Assert.Equal(new Size(20, 10), c.Document.Size);
        }

        [Fact]
        public void Dragging_a_selection_handle_resizes_the_lifted_pixels()
        {
            var c = Open(20, 20, g => g.FillRectangle(Brushes.Red, 2, 2, 4, 4));
            c.Mode = PaintMode.Select;
            c.SelectedRegion = new Rectangle(2, 2, 4, 4);
            // The selection's right edge is at x = 6. Pressing at (7,4) catches that edge, and
            // moving 4 pixels right widens the selection from 4 to 8 while the left edge stays
            // put.
            Drag(c, 7, 4, 11, 4);

            var layer = Assert.IsType<PaintWorkLayerSelection>(c.WorkLayer);
            Assert.Equal(new Rectangle(2, 2, 8, 4), layer.SelectionLayer.Rectangle);

            c.CommitWorkLayer();
            Assert.Equal(new Rectangle(2, 2, 8, 4), c.SelectedRegion);
            // Pixel (8,3) lies beyond the original red square, which ended at x = 5, so it is red
            // only because the lifted pixels were stretched.
            Assert.Equal(Red, Argb(c, 8, 3));
        }

        [Fact]
        public void Cut_clears_the_selection_to_transparent()
        {
            var c = Open(10, 10, g => g.FillRectangle(Brushes.Red, 0, 0, 10, 10));
            c.SelectedRegion = new Rectangle(2, 2, 3, 3);
            // The cut returns a new bitmap the size of the selection. The hole it leaves in the
            // document is fully transparent, while pixels outside it stay red.
            using (var cut = c.CutSelectedRegion())
                Assert.Equal(new Size(3, 3), cut.Size);
            Assert.Equal(0, c.Document.Image.GetPixel(3, 3).A);
            Assert.Equal(Red, Argb(c, 6, 6));
            c.Document.Undo();
            Assert.Equal(Red, Argb(c, 3, 3));
        }

        [Fact]
        public void Export_of_the_affected_region_and_import_as_a_floating_layer()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            try
            {
                var source = Open(10, 10, g => g.FillRectangle(Brushes.Red, 0, 0, 2, 2));
                source.SelectedRegion = new Rectangle(0, 0, 4, 3);
                // The exported image is the 4 by 3 block at the corner: the 2 by 2 red square with
                // white around it.
                using (var image = source.CloneAffectedRegionImage())
                    image.Save(file, ImageFormat.Png);

                var c = Open(10, 10);
                // The file is placed as a floating selection layer at (5,5). After the commit, its
                // pixel (1,1) lands on (6,6) and its white pixel (2,2) on (7,7), and the selection
                // becomes the placed image's bounds.
                c.WorkLayer = new PaintWorkLayerSelection(new PaintLayer((Bitmap)Image.FromFile(file), true, new Point(5, 5)));
                c.CommitWorkLayer();
                Assert.Equal(new[] { Red, White }, new[] { Argb(c, 6, 6), Argb(c, 7, 7) });
                Assert.Equal(new Rectangle(5, 5, 4, 3), c.SelectedRegion);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Import_commits_a_pending_figure_before_placing_the_image()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            try
            {
                using (var image = new Bitmap(2, 2))
                    image.Save(file, ImageFormat.Png);
                var c = Open(20, 20);
                new SwitchToRectangleCommand().Execute(c);
                Drag(c, 2, 2, 10, 10);

                // Picks the file in the open dialog once it shows.
                var timer = new Timer { Interval = 100 };
                // This is a Windows Forms timer, so it ticks only while a message loop runs, here
                // the open dialog's modal loop. On the first form with an accept button it stops,
                // types the path into the focused control and confirms.
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms)
                        if (f.AcceptButton is Button b)
                        {
                            timer.Stop();
                            f.ActiveControl.Text = file;
                            b.PerformClick();
                            return;
                        }
                };
                timer.Start();
                // Execute blocks until the dialog is closed, so the timer has to be started before
                // it.
                new ImportCommand().Execute(c);
                timer.Dispose();

                Assert.IsType<PaintWorkLayerSelection>(c.WorkLayer);
                // The pending rectangle was committed to the document before the imported image
                // became the new work layer.
                Assert.Equal(Black, Argb(c, 2, 2));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Default_commands_have_shortcuts_and_effects_except_paint_filters()
        {
            // The manager can be indexed by shortcut or by command type, and a type it lacks gives
            // null rather than an exception.
            var m = PaintCommandManager.CreateDefaultManager();
            Assert.IsType<UndoCommand>(m[Keys.Control | Keys.Z]);
            // Zoom in has two shortcuts, returned in this order.
            Assert.Equal(new[] { Keys.Control | Keys.Add, Keys.Control | Keys.Oemplus }, m.GetCommandShortcuts(typeof(ZoomInCommand)));
            Assert.NotNull(m[typeof(EffectCommand<Negative>)]);
            // The effect for the Clear paint filter is not registered, while common filters such
            // as Negative are.
            Assert.Null(m[typeof(EffectCommand<Clear>)]);
            Assert.Equal("Histogram Equalization", m[typeof(EffectCommand<HistogramEqualization>)].Text);
            Assert.Equal("Change pen size", m[typeof(ChangePenSizeCommand)].Text);

            // Removing a command also removes its shortcut. Keys.None is rejected as a shortcut
            // with ArgumentException.
            m.RemoveCommand(typeof(UndoCommand));
            Assert.Null(m[Keys.Control | Keys.Z]);
            Assert.Throws<ArgumentException>(() => m.RegisterShortcut(Keys.None, typeof(UndoCommand)));
        }

        [Fact]
        public void Read_only_documents_refuse_editing_commands()
        {
            // The second argument makes the document read-only. Tools and image transforms are
            // refused, while selecting, which changes no pixels, stays allowed.
            var c = new PaintControl { Document = new PaintDocument(new Bitmap(4, 4), true) };
            Assert.False(new SwitchToDrawCommand().CanExecute(c));
            Assert.False(new Rotate90Command().CanExecute(c));
            Assert.True(new SelectAllCommand().CanExecute(c));
        }
    }
}
