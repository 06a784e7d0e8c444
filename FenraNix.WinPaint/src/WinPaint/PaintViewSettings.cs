using System;
using System.Drawing;
using System.Linq;

namespace FenraNix.WinPaint
{
    /// <summary>
    /// Zoom and position of the view. Offset is the view centre relative to the image centre, -1
    /// to 1 per axis from edge to edge. With AutoZoom the zoom fits the image into the canvas until
    /// a zoom is set.
    /// </summary>
    public class PaintViewSettings
    {
        private static readonly float[] s_zoomLevels = { 0.05f, 0.1f, 0.25f, 0.5f, 0.75f, 1f, 1.5f, 2f, 3f, 4f, 6f, 8f, 12f, 16f };

        private float m_zoom = 1;
        private bool m_autoZoom = true;
        private PointF m_offset;

        public event EventHandler Changed;

        /// <summary>
        /// Gives the fitting zoom while AutoZoom is on; set by the owner control.
        /// </summary>
        internal Func<float> AutoZoomProvider { get; set; }

        public float Zoom
        {
            get => m_autoZoom && AutoZoomProvider != null ? AutoZoomProvider() : m_zoom;
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(value));

                m_zoom = value;
                m_autoZoom = false;
                OnChanged();
            }
        }
        public bool AutoZoom
        {
            get => m_autoZoom;
            set
            {
                m_autoZoom = value;
                OnChanged();
            }
        }
        public PointF Offset
        {
            get => m_offset;
            set
            {
                m_offset = new PointF(Math.Max(-1, Math.Min(1, value.X)), Math.Max(-1, Math.Min(1, value.Y)));
                OnChanged();
            }
        }

        /// <summary>
        /// The next zoom step above the current zoom; the current zoom at the top step.
        /// </summary>
        public float NextZoomIn()
        {
            var zoom = Zoom;
            return s_zoomLevels.Where(x => x > zoom).DefaultIfEmpty(zoom).First();
        }
        public float NextZoomOut()
        {
            var zoom = Zoom;
            return s_zoomLevels.Where(x => x < zoom).DefaultIfEmpty(zoom).Last();
        }
        public bool CanZoomIn() => NextZoomIn() != Zoom;
        public bool CanZoomOut() => NextZoomOut() != Zoom;
        public void ZoomIn() => Zoom = NextZoomIn();
        public void ZoomOut() => Zoom = NextZoomOut();

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
