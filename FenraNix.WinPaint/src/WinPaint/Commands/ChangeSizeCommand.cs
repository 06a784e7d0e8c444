/*
 * Changes the canvas size of the active image through a ResizePage dialog, running inside
 * ProcessActiveImage, whose callback gets the current bitmap and returns a new one or null for no
 * change. On each axis, both anchors stretch the old image to the new length, no anchor centers it
 * at its old size, and a single anchor pins it to that edge.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FenraNix.WinPaint.Helpers;
using FenraNix.WinPaint.Resources;
using FenraNix.WinPaint.Tools;

namespace FenraNix.WinPaint.Commands
{
    public class ChangeSizeCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.ChangeSize;
        public override Image Icon => Icons.resize_16x16;

        // Methods

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly;
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            control.ProcessActiveImage(b =>
            {
                using var dialog = new ResizePage() { BitmapWidth = b.Width, BitmapHeight = b.Height };

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // OK with the same width and height falls through to null, so no new bitmap is
                    // made.
                    if (dialog.BitmapWidth != b.Width || dialog.BitmapHeight != b.Height)
                    {
                        // Signed growth in pixels; it is negative when the canvas shrinks, which
                        // moves the old image left or up and crops it.
                        var xDiff = dialog.BitmapWidth - b.Width;
                        var yDiff = dialog.BitmapHeight - b.Height;

                        int x, y, width, height;

                        // Both anchors: stretch to the full new width, e.g. 100 to 160 gives x =
                        // 0, width = 160.
                        if (dialog.BitmapAnchorLeft && dialog.BitmapAnchorRight)
                        {
                            x = 0;
                            width = dialog.BitmapWidth;
                        }
                        else if (!dialog.BitmapAnchorLeft && !dialog.BitmapAnchorRight)
                        {
                            // Neither anchor: center at the original width; 100 to 160 gives x =
                            // 30, and 100 to 41 gives x = -59 / 2 = -29, as integer division
                            // truncates toward zero.
                            x = xDiff / 2;
                            width = b.Width;
                        }
                        else if (dialog.BitmapAnchorLeft)
                        {
                            x = 0;
                            width = b.Width;
                        }
                        else
                        {
                            // Right anchor only: the right edges line up, so 100 to 160 gives x =
                            // 60.
                            x = xDiff;
                            width = b.Width;
                        }

                        if (dialog.BitmapAnchorTop && dialog.BitmapAnchorBottom)
                        {
                            y = 0;
                            height = dialog.BitmapHeight;
                        }
                        else if (!dialog.BitmapAnchorTop && !dialog.BitmapAnchorBottom)
                        {
                            y = yDiff / 2;
                            height = b.Height;
                        }
                        else if (dialog.BitmapAnchorTop)
                        {
                            y = 0;
                            height = b.Height;
                        }
                        else
                        {
                            y = yDiff;
                            height = b.Height;
                        }

                        var bitmap = BitmapHelper.Create(new Size(dialog.BitmapWidth, dialog.BitmapHeight));
                        using (var g = Graphics.FromImage(bitmap))
                        {
                            // Nearest-neighbor sampling with a half-pixel offset keeps hard pixel
                            // edges when stretching.
                            g.InterpolationMode = InterpolationMode.NearestNeighbor;
                            g.PixelOffsetMode = PixelOffsetMode.Half;
                            g.DrawImage(b, x, y, width, height);
                        }

                        return bitmap;
                    }
                }

                return null;
            }, string.Empty);
        }
    }
}
