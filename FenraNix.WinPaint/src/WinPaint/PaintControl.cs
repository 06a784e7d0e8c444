using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.WinPaint.CanvasModes;
using FenraNix.WinPaint.Commands;
using FenraNix.WinPaint.Helpers;

namespace FenraNix.WinPaint
{
    /// <summary>
    /// The paint editor: a canvas showing Document, the mode that takes the mouse, the current work
    /// layer and the commands bound to keys and to the canvas context menu.
    /// </summary>
    public class PaintControl : UserControl
    {
        private PaintDocument m_document;
        private PaintMode m_mode = PaintMode.Preview;
        private PaintWorkLayer m_workLayer;

        internal PaintCanvas Canvas { get; }
        /// <summary>
        /// Takes the typing of the text tool; it sits outside the visible area.
        /// </summary>
        internal TextBox TextBox { get; }
        internal CanvasMode CanvasMode { get; private set; }

        public PaintCommandManager CommandManager { get; set; } = PaintCommandManager.CreateDefaultManager();
        public PaintDrawSettings DrawSettings { get; } = new PaintDrawSettings();
        public PaintViewSettings ViewSettings { get; } = new PaintViewSettings();

        public PaintDocument Document
        {
            get => m_document;
            set
            {
                if (m_document == value)
                    return;

                DropWorkLayer();
                if (m_document != null)
                    m_document.Changed -= DocumentChanged;

                m_document = value;
                if (m_document != null)
                    m_document.Changed += DocumentChanged;

                Canvas.NeedInvalidate();
            }
        }
        /// <summary>
        /// Changing the mode commits the work layer first.
        /// </summary>
        public PaintMode Mode
        {
            get => m_mode;
            set
            {
                if (m_mode == value)
                    return;

                CommitWorkLayer();
                m_mode = value;
                CanvasMode = CreateCanvasMode(value);
                Canvas.NeedInvalidate();
            }
        }
        /// <summary>
        /// A replaced work layer is dropped (disposed) without being applied.
        /// </summary>
        public PaintWorkLayer WorkLayer
        {
            get => m_workLayer;
            set
            {
                if (m_workLayer == value)
                    return;

                m_workLayer?.Dispose();
                m_workLayer = value;
                Canvas.NeedInvalidate();
            }
        }
        /// <summary>
        /// Kept by the document and clipped to its image.
        /// </summary>
        public Rectangle SelectedRegion
        {
            get => m_document?.SelectedRegion ?? Rectangle.Empty;
            set
            {
                if (m_document == null)
                    return;

                m_document.SelectedRegion = Rectangle.Intersect(value, new Rectangle(Point.Empty, m_document.Size));
            }
        }
        /// <summary>
        /// The region tools may change: the selection, or the whole image when nothing is selected.
        /// </summary>
        public Rectangle AffectedRegion
        {
            get
            {
                if (m_document == null)
                    return Rectangle.Empty;

                var selection = SelectedRegion;
                return selection.IsEmpty ? new Rectangle(Point.Empty, m_document.Size) : selection;
            }
        }

        public PaintControl()
        {
            Canvas = new PaintCanvas(this) { Dock = DockStyle.Fill };
            TextBox = new TextBox { Location = new Point(-1000, -1000), Width = 100 };
            TextBox.TextChanged += TextBoxTextChanged;

            Controls.Add(Canvas);
            Controls.Add(TextBox);

            ViewSettings.AutoZoomProvider = GetAutoZoom;
            ViewSettings.Changed += (s, e) => Canvas.NeedInvalidate();
        }

        #region Work layer

        /// <summary>
        /// Writes the work layer into the document and removes it.
        /// </summary>
        public void CommitWorkLayer()
        {
            var layer = m_workLayer;
            if (layer == null)
                return;

            m_workLayer = null;
            layer.Apply(this);
            layer.Dispose();
            TextBox.Text = string.Empty;
            Canvas.NeedInvalidate();
        }
        public void DropWorkLayer()
        {
            WorkLayer = null;
            TextBox.Text = string.Empty;
        }
        public Bitmap CutWorkLayer()
        {
            if (m_workLayer == null)
                return null;

            var bitmap = m_workLayer.Cut(this);
            WorkLayer = null;
            return bitmap;
        }

        #endregion

        #region Selection

        /// <summary>
        /// Clears the selected pixels to the back colour (to transparent in alpha images) as one
        /// operation and returns them; null without a selection.
        /// </summary>
        public Bitmap CutSelectedRegion()
        {
            if (m_document == null || SelectedRegion.IsEmpty)
                return null;

            CommitWorkLayer();
            return new PaintWorkLayerSelection(m_document.Image, SelectedRegion, DrawSettings.BackColor).Cut(this);
        }
        public Bitmap CloneSelectedRegionImage()
        {
            return m_document.Image.Clone(SelectedRegion, m_document.Image.PixelFormat);
        }
        public Bitmap CloneAffectedRegionImage()
        {
            return m_document.Image.Clone(AffectedRegion, m_document.Image.PixelFormat);
        }
        public void ClearSelectedRegion()
        {
            CommitWorkLayer();
            SelectedRegion = Rectangle.Empty;
        }
        public void SelectAll()
        {
            CommitWorkLayer();
            SelectedRegion = new Rectangle(Point.Empty, m_document.Size);
        }

        /// <summary>
        /// Runs process on the active image: a lifted or selected region (lifted first) or else the
        /// whole image, which then becomes one operation named name. A null result means cancel.
        /// </summary>
        public void ProcessActiveImage(Func<Bitmap, Bitmap> process, string name)
        {
            if (m_document == null)
                return;

            if (m_workLayer == null && !SelectedRegion.IsEmpty)
                WorkLayer = new PaintWorkLayerSelection(m_document.Image, SelectedRegion, DrawSettings.BackColor);

            if (m_workLayer is PaintWorkLayerSelection selection)
            {
                var layerResult = process(selection.SelectionLayer.Image);
                if (layerResult != null)
                    selection.SelectionLayer.Image = layerResult;
                Canvas.NeedInvalidate();
                return;
            }

            CommitWorkLayer();
            var result = process(m_document.Image);
            if (result != null)
                m_document.ExecuteOperation(result, Rectangle.Empty, name);
        }

        #endregion

        #region Coordinates

        public PointF ControlPointToBitmapPoint(Point point) => PaintControlHelper.ControlPointToBitmapPoint(this, point);
        public Point BitmapPointToControlPoint(Point point) => PaintControlHelper.BitmapPointToControlPoint(this, point);
        public Rectangle BitmapRectangleToControlRectangle(RectangleF rectangle) => PaintControlHelper.BitmapRectangleToControlRectangle(this, rectangle);
        /// <summary>
        /// Where the whole image is drawn on the canvas.
        /// </summary>
        public Rectangle GetBitmapControlRectangle() => PaintControlHelper.GetBitmapControlRectangle(this);
        public Rectangle GetCanvasRectangle() => PaintControlHelper.GetBitmapControlRectangle(this);
        public Rectangle GetBitmapView() => PaintControlHelper.GetBitmapView(this);

        #endregion

        private CanvasMode CreateCanvasMode(PaintMode mode)
        {
            switch (mode)
            {
                case PaintMode.Select: return new CanvasModeSelect { Control = this };
                case PaintMode.ColorPicker: return new CanvasModeColorPicker { Control = this };
                case PaintMode.Draw: return new CanvasModeDraw { Control = this };
                default: return null;
            }
        }
        /// <summary>
        /// Fits the image into the canvas, never above 1.
        /// </summary>
        private float GetAutoZoom()
        {
            if (m_document == null || Canvas.ClientSize.Width <= 0 || Canvas.ClientSize.Height <= 0)
                return 1;

            var zoom = Math.Min(Canvas.ClientSize.Width / (float)m_document.Width, Canvas.ClientSize.Height / (float)m_document.Height);
            return Math.Max(0.01f, Math.Min(1, zoom));
        }

        private void DocumentChanged(object sender, EventArgs e)
        {
            Canvas.NeedInvalidate();
        }
        private void TextBoxTextChanged(object sender, EventArgs e)
        {
            if (m_workLayer is PaintWorkLayerDrawingText text)
            {
                text.Refresh(TextBox.Text);
                Canvas.NeedInvalidate();
            }
        }
    }
}
