/*
 * Builds up free-hand strokes on one bitmap: the bitmap is created once, and each refresh draws
 * the new segment on top, so earlier segments stay. DrawStart and DrawEnd hold the top-left and
 * bottom-right corners of the box around every point seen, which Copy uses.
 */
using System;
using System.Drawing;
using FenraNix.Utils;
using FenraNix.WinPaint.DrawObjects;
using FenraNix.WinPaint.Helpers;

namespace FenraNix.WinPaint
{
    public sealed class PaintWorkLayerDrawingFreeForm : PaintWorkLayerDrawing
    {
        #region Properties

        public new DrawObjectFreeForm DrawObject => (DrawObjectFreeForm)base.DrawObject;

        #endregion

        #region Constructor

        public PaintWorkLayerDrawingFreeForm(PaintDrawSettings settings, DrawObjectFreeForm drawObject, Rectangle canvaseRectangle, Point start, Point end)
            : base(settings, drawObject, canvaseRectangle)
        {
            Refresh(start, end);
        }

        #endregion

        #region Methods

        public override void Refresh(Point start, Point end)
        {
            // A null bitmap marks the first call. For example, start (8,2) and end (3,6) give
            // DrawStart (3,2) and DrawEnd (8,6).
            if (DrawingBitmap == null)
            {
                DrawStart = new Point(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y));
                DrawEnd = new Point(Math.Max(start.X, end.X), Math.Max(start.Y, end.Y));
            }
            else
            {
                // Later calls only widen the box by the new points and never shrink it.
                DrawStart = new Point(DataHelper.Min(DrawStart.X, start.X, end.X), DataHelper.Min(DrawStart.Y, start.Y, end.Y));
                DrawEnd = new Point(DataHelper.Max(DrawEnd.X, start.X, end.X), DataHelper.Max(DrawEnd.Y, start.Y, end.Y));
            }

            // Unlike the base Refresh, the bounds are updated before drawing, and the raw points
            // are never stored.
            RefreshInner(start.Subtract(CanvasRectangle.Location), end.Subtract(CanvasRectangle.Location));          
        }
        protected override void RefreshInner(Point start, Point end)
        {
            if (DrawingBitmap == null)
                DrawingBitmap = BitmapHelper.Create(CanvasRectangle.Size);

            DrawObject.Apply(DrawSettings, DrawingBitmap, BitmapRectangle, start, end);
        }

        #endregion
    }
}
