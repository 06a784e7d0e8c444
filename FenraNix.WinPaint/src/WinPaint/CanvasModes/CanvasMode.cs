/*
 * Base class for canvas interaction modes. A mode receives mouse and key input, can supply a
 * cursor and an extra layer, reports a region location and size, and draws on top of the canvas.
 * Every default does nothing or returns null or false, so a mode overrides only what it needs. All
 * shortcut properties read through Control, which must be set before any other member is used.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.WinPaint.CanvasModes
{
    internal abstract class CanvasMode
    {
        public PaintControl Control { get; set; }
        public PaintCanvas Canvas => Control.Canvas;
        public PaintDocument Document => Control.Document;
        public PaintWorkLayer WorkLayer { get => Control.WorkLayer; set => Control.WorkLayer = value; }
        public PaintDrawSettings DrawSettings => Canvas.Owner.DrawSettings;
        public PaintViewSettings ViewSettings => Canvas.Owner.ViewSettings;
        public PointF Offset => ViewSettings.Offset;
        public float Zoom => ViewSettings.Zoom;

        public virtual void OnMouseDown(PointF point) { }
        public virtual void OnMouseMove(PointF point) { }
        public virtual void OnMouseUp(PointF point) { }
        public virtual bool OnPreviewKeyDown(Keys key) { return false; }
        public virtual bool OnKeyDown(Keys key) { return false; }

        public virtual Cursor GetCursor(PointF point)
        {
            return null;
        }
        public virtual Bitmap GetLayer()
        {
            return null;
        }
        /// <summary>
        /// Null location and size mean there is no region to report.
        /// </summary>
        public virtual void GetRegionInfo(out Point? location, out Size? size)
        {
            location = null;
            size = null;
        }
        public virtual void Draw(Graphics graphics, Rectangle controlRectangle, Rectangle bitmapRectangle) { }
    }
}
