/*
 * Renders a text string within the area between two points and draws it again on a fresh bitmap
 * whenever the area or the text changes.
 */
using System.Drawing;
using FenraNix.Utils;
using FenraNix.WinPaint.DrawObjects;
using FenraNix.WinPaint.Helpers;

namespace FenraNix.WinPaint
{
    public sealed class PaintWorkLayerDrawingText : PaintWorkLayerDrawing
    {
        #region Properties

        public new DrawObjectText DrawObject => (DrawObjectText)base.DrawObject;
        public string Text { get; private set; }

        #endregion

        #region Constructor

        public PaintWorkLayerDrawingText(PaintDrawSettings settings, DrawObjectText drawObject, Rectangle canvaseRectangle, Point start, Point end, string text)
            : base(settings, drawObject, canvaseRectangle)
        {
            // Text must be set before the first Refresh because RefreshInner reads it.
            Text = text;

            Refresh(start, end);
        }

        #endregion

        #region Methods

        public void Refresh(string newText)
        {
            Text = newText;
            // Reuses the stored points, which are in outer coordinates, so Refresh shifts them
            // into bitmap coordinates again and only the text changes.
            Refresh(DrawStart, DrawEnd);
        }
        /// <summary>
        /// Each refresh draws on a fresh bitmap so that shorter or moved text leaves no earlier
        /// glyphs behind.
        /// </summary>
        protected override void RefreshInner(Point start, Point end)
        {
            if (DrawingBitmap != null)
                DrawingBitmap.Dispose();

            DrawingBitmap = BitmapHelper.Create(CanvasRectangle.Size);
            // A null text is drawn as an empty string.
            DrawObject.Apply(DrawSettings, DrawingBitmap, BitmapRectangle, start, end, Text ?? string.Empty);
        }

        #endregion
    }
}
