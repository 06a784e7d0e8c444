/*
 * Holds a rectangular selection as a floating layer over a copy of the image whose selected area
 * is blanked, so the selection can be moved and then merged back. It is built either from an
 * existing layer or by lifting a region out of a bitmap. GetLayers supplies what to draw, and
 * Apply and Cut both go through Perform, which passes a bitmap to the document's ExecuteOperation.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using FenraNix.Drawing;
using FenraNix.Utils;

namespace FenraNix.WinPaint
{
    public sealed class PaintWorkLayerSelection : PaintWorkLayer
    {
        public override PaintMode PaintMode => PaintMode.Select;

        /// <summary>
        /// With no background copy, the document image must show beneath the floating selection.
        /// </summary>
        public override bool DrawImageBackground => Background == null;
        public override bool ClipBySelection => false;

        public Bitmap Background { get; set; }
        public PaintLayer SelectionLayer { get; set; }

        public PaintWorkLayerSelection(PaintLayer layer)
        {
            Guard.ArgumentNotNull(layer, nameof(layer));

            SelectionLayer = layer;
        }
        public PaintWorkLayerSelection(Bitmap bmp, Rectangle region, Color backColor)
        {
            Guard.ArgumentNotNull(bmp, nameof(bmp));

            if (region.IsEmpty)
                throw new ArgumentException();

            var rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            // The region must lie wholly inside the bitmap so the Clone below never reads outside
            // it.
            if (!rect.Contains(region))
                throw new ArgumentException();

            Background = (Bitmap)bmp.Clone();
            SelectionLayer = new PaintLayer(bmp.Clone(region, bmp.PixelFormat), true, region.Location);

            // Blanks the lifted area, transparent for alpha formats and backColor otherwise, so
            // moving the selection leaves a hole behind.
            if (Image.IsAlphaPixelFormat(Background.PixelFormat))
            {
                using (var backImgArgb = Background.ToFastBitmapArgb(region))
                    backImgArgb.Clear(new Argb(0, 0, 0, 0));
            }
            else
            {
                using (var backImgRgb = Background.ToFastBitmapRgb(region))
                    backImgRgb.Clear((Rgb)backColor);
            }
        }

        public override PaintLayer[] GetLayers()
        {
            if (Background != null)
                return new[] { new PaintLayer(Background, false, Point.Empty), SelectionLayer };

            return new[] { SelectionLayer };
        }
        public override void Apply(PaintControl control)
        {
            Perform(control, false);
        }
        public override Bitmap Cut(PaintControl control)
        {
            Perform(control, true);
            return (Bitmap)SelectionLayer.Image.Clone();
        }
        public override Bitmap Copy(PaintControl control)
        {
            return (Bitmap)SelectionLayer.Image.Clone();
        }

        private void Perform(PaintControl control, bool cutSelectedLayer)
        {
            // Prepare bitmap.
            var bmp = Background;
            // A cut keeps the background and drops the selection; an apply draws the selection
            // onto it.
            if (!cutSelectedLayer)
            {
                if (bmp == null)
                    bmp = (Bitmap)control.Document.Image.Clone();

                var imageRect = new Rectangle(Point.Empty, bmp.Size);
                var srcRect = SelectionLayer.Rectangle;
                // Only the part inside the image is drawn: a 50x50 selection at (-10,0) on a
                // 100x100 image gives the target (0,0,40,50), with the source rectangle taken from
                // GetJoinRectangle.
                if (imageRect.IntersectsWith(srcRect))
                {
                    imageRect.Intersect(srcRect);
                    srcRect = SelectionLayer.GetJoinRectangle(imageRect);

                    using (var g = Graphics.FromImage(bmp))
                        g.DrawImage(SelectionLayer.Image, imageRect, srcRect, GraphicsUnit.Pixel);
                }
            }

            // A cut reports an empty rectangle, while an apply reports the selection's rectangle.
            control.Document.ExecuteOperation(bmp, cutSelectedLayer ? Rectangle.Empty : SelectionLayer.Rectangle, null);
        }
    }
}
