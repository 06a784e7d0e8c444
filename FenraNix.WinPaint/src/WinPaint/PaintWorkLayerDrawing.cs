/*
 * Holds an in-progress drawing as a bitmap the size of the canvas, placed at the canvas location,
 * and merges it into the document image only when Apply runs. Refresh takes points in the same
 * coordinates as CanvasRectangle and shifts them into bitmap coordinates for the subclass's
 * RefreshInner. It then stores the unshifted points as DrawStart and DrawEnd, which Rectangle and
 * Copy use. GetLayers shows the bitmap as a preview, and Dispose releases it.
 */
using System.Drawing;
using FenraNix.Drawing;
using FenraNix.Utils;
using FenraNix.WinPaint.Helpers;
using DrawObject = FenraNix.WinPaint.DrawObjects.DrawObject;

namespace FenraNix.WinPaint
{
    public abstract class PaintWorkLayerDrawing : PaintWorkLayer
    {
        #region Properties

        public override PaintMode PaintMode => PaintMode.Draw;
        public override bool DrawImageBackground => true;
        public override bool ClipBySelection => true;
        public Rectangle CanvasRectangle { get; private set; }
        public PaintDrawSettings DrawSettings { get; private set; }

        public DrawObject DrawObject { get; private set; }

        public Bitmap DrawingBitmap { get; protected set; }
        /// <summary>
        /// The bitmap's own coordinate space: canvas size at origin 0,0, used as the drawing and
        /// clipping bounds.
        /// </summary>
        public Rectangle BitmapRectangle => new Rectangle(0, 0, CanvasRectangle.Width, CanvasRectangle.Height);
        public string DrawingToolName { get; private set; }
        public Point DrawStart { get; protected set; }
        public Point DrawEnd { get; protected set; }
        public Rectangle Rectangle => PointExtensions.ToRectangle(DrawStart, DrawEnd).ResizeBy(1, 1);

        #endregion

        #region Constructor

        internal PaintWorkLayerDrawing(PaintDrawSettings settings, DrawObject drawObject, Rectangle canvaseRectangle)
        {
            Guard.ArgumentNotNull(settings, nameof(settings));
            Guard.ArgumentNotNull(drawObject, nameof(drawObject));

            DrawSettings = settings;
            DrawObject = drawObject;
            CanvasRectangle = canvaseRectangle;
        }

        #endregion

        #region Methods

        public override PaintLayer[] GetLayers()
        {
            return new PaintLayer[] { new PaintLayer(DrawingBitmap, false, CanvasRectangle.Location) };
        }

        public override void Apply(PaintControl control)
        {
            // Nothing is committed until a subclass has created the bitmap.
            if (DrawingBitmap != null)
            {
                var bitmap = control.Document.Image.JoinLayers(DrawingBitmap, CanvasRectangle.Location);
                control.Document.ExecuteOperation(bitmap, control.Document.SelectedRegion, DrawingToolName);
            }
        }
        public override Bitmap Copy(PaintControl control)
        {
            if (DrawingBitmap == null)
                return null;
            // Rectangle is in screen coordinates while the bitmap starts at the canvas location,
            // so the canvas offset is removed and the area is kept within the bitmap.
            var area = Rectangle;
            area.Offset(-CanvasRectangle.X, -CanvasRectangle.Y);
            area.Intersect(BitmapRectangle);
            // A rectangle lying fully outside the bitmap intersects to an empty area, which Clone
            // would not accept, so null is returned instead.
            if (area.Width <= 0 || area.Height <= 0)
                return null;
            return DrawingBitmap.Clone(area, DrawingBitmap.PixelFormat);
        }
        public override Bitmap Cut(PaintControl control)
        {
            // Cut returns the same copy as Copy and leaves the drawing bitmap unchanged.
            return Copy(control);
        }

        public virtual void Refresh(Point start, Point end)
        {
            // For example, with the canvas at (10,20), a start of (15,25) reaches RefreshInner as
            // (5,5); DrawStart and DrawEnd are stored only after the redraw.
            RefreshInner(start.Subtract(CanvasRectangle.Location), end.Subtract(CanvasRectangle.Location));

            DrawStart = start;
            DrawEnd = end;
        }
        protected abstract void RefreshInner(Point start, Point end);

        protected override void Dispose(bool disposing)
        {
            if (DrawingBitmap != null)
            {
                DrawingBitmap.Dispose();
                // Setting the bitmap to null makes a second Dispose harmless, and Apply and Copy
                // then treat the layer as empty.
                DrawingBitmap = null;
            }
        }

        #endregion
    }
}
