/*
 * Redraws a figure from scratch on every refresh: the old bitmap is disposed, and a new
 * canvas-sized one gets the figure between the current start and end points. Only the latest shape
 * is therefore kept while the pointer moves.
 */
using System.Drawing;
using FenraNix.WinPaint.DrawObjects;
using FenraNix.WinPaint.Helpers;

namespace FenraNix.WinPaint
{
    public sealed class PaintWorkLayerDrawingFigure : PaintWorkLayerDrawing
    {
        #region Properties
        
        public new DrawObjectFigure DrawObject => (DrawObjectFigure)base.DrawObject;

        #endregion

        #region Constructor
               
        public PaintWorkLayerDrawingFigure(PaintDrawSettings settings, DrawObjectFigure drawObject, Rectangle canvaseRectangle, Point start, Point end)
            : base(settings, drawObject, canvaseRectangle)
        {
            // The first render runs once the base constructor has set the settings and
            // CanvasRectangle that RefreshInner needs.
            Refresh(start, end);
        }
        
        #endregion

        #region Methods

        protected override void RefreshInner(Point start, Point end)
        {
            if (DrawingBitmap != null)
                DrawingBitmap.Dispose();

            DrawingBitmap = BitmapHelper.Create(CanvasRectangle.Size);
            DrawObject.Apply(DrawSettings, DrawingBitmap, BitmapRectangle, start, end);
        }

        #endregion
    }
}
