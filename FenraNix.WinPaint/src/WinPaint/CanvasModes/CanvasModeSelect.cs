/*
 * Implements rectangle selection. Dragging outside the selection draws a new one, dragging inside
 * moves its pixels, and dragging an edge handle resizes them. A press decides the Mode, each move
 * updates m_end, and the release applies the result, so the handlers rely on arriving in that
 * order. Moving and resizing lift the selected pixels into a PaintWorkLayerSelection the first
 * time they need it, and starting a new selection commits that layer back through the control. On
 * a read-only document only selecting is possible.
 */
using System.Drawing;
using System.Windows.Forms;
using FenraNix.WinPaint.Helpers;

namespace FenraNix.WinPaint.CanvasModes
{
    internal class CanvasModeSelect : CanvasMode
    {
        /// <summary>
        /// What the current drag does; reset to None on every release.
        /// </summary>
        private Mode m_mode;
        private bool m_mouseDown;
        /// <summary>
        /// Set once the pointer moves with the button down; a click without movement clears the
        /// selection instead of creating one.
        /// </summary>
        private bool m_mouseMoved;

        private PointF m_start;
        private PointF m_end;
        /// <summary>
        /// Selection location at press time; moving adds the drag vector to it.
        /// </summary>
        private PointF m_moveVector;
        /// <summary>
        /// Last hover hit test, kept so hover repaints happen only when the result changes and so
        /// Draw can show handles while hovering.
        /// </summary>
        private MoveResizeHelper.HitTestResult m_lastMouseMoveHitTestResult;
        /// <summary>
        /// Edges that a resize drag moves, as found by ResizeVectorTest at press time; empty means
        /// the press was not on a handle.
        /// </summary>
        private Point m_resizeVector = Point.Empty;

        public new PaintWorkLayerSelection WorkLayer
        {
            // Null when there is no work layer or when the layer is of another type.
            get => base.WorkLayer as PaintWorkLayerSelection;
            set => base.WorkLayer = value;
        }
        public Rectangle ActiveSelection
        {
            // Once pixels have been lifted, the selection follows the floating layer's rectangle
            // instead of the control's stored region.
            get => WorkLayer != null ? WorkLayer.SelectionLayer.Rectangle : Control.SelectedRegion;
            set => Control.SelectedRegion = value;
        }

        private void CreateWorkLayer()
        {
            // Nothing is lifted for an empty selection, and an existing layer is reused so that
            // later move steps keep the same pixels.
            if (ActiveSelection.IsEmpty || WorkLayer != null)
                return;

            // Control.SelectedRegion equals ActiveSelection here because no work layer exists yet.
            WorkLayer = new PaintWorkLayerSelection(Document.Image, Control.SelectedRegion, DrawSettings.BackColor);
        }
        private Rectangle GetCurrentSelectingRectangle()
        {
            // Builds the rectangle spanned by the press point and the current point, rounded to
            // integers and passed through ResizeBy with (1, 1).
            return PointExtensions
                .ToRectangle(m_start, m_end)
                .ToIntegerRectangle()
                .ResizeBy(new Point(1, 1));
        }
        private Rectangle GetResizeRectangle()
        {
            // Based on the selection as it was at press time, the drag from m_start to m_end, and
            // the edges named by m_resizeVector.
            return MoveResizeHelper.GetResizeRectangle(ActiveSelection, m_start.ToIntegerPoint(), m_end.ToIntegerPoint(), m_resizeVector);
        }

        public override void OnMouseDown(PointF point)
        {
            m_mouseMoved = false;
            m_mouseDown = true;
            m_start = point;
            m_end = point;

            // On a read-only document the move and resize tests are skipped, so any press starts a
            // new selection.
            if (!Document.IsReadOnly)
            {
                var selection = ActiveSelection;
                if (!selection.IsEmpty)
                {
                    // Inside the selection means move; otherwise a hit on an edge handle means
                    // resize, and anywhere else starts a new selection.
                    if (MoveResizeHelper.MoveTest(selection, m_start))
                    {
                        m_mode = Mode.Moving;
                        m_moveVector = selection.Location;
                    }
                    else
                    {
                        m_resizeVector = MoveResizeHelper.ResizeVectorTest(selection, m_start, Zoom);
                        m_mode = m_resizeVector.IsEmpty ? Mode.Selecting : Mode.Resize;
                    }
                }
                else
                    m_mode = Mode.Selecting;
            }
            else
                m_mode = Mode.Selecting;

            // Commits any floating layer before the new selection replaces the region, so lifted
            // pixels go back into the image first.
            if (m_mode == Mode.Selecting)
                Control.CommitWorkLayer();

            Canvas.NeedInvalidate();
        }
        public override void OnMouseMove(PointF point)
        {
            if (m_mouseDown)
            {
                m_mouseMoved = true;
                m_end = point;

                if (m_mode == Mode.Moving)
                {
                    // The layer is created on the first move step and only repositioned after
                    // that; its location is the press-time location plus the vector between the
                    // press point and the current point.
                    CreateWorkLayer();
                    WorkLayer.SelectionLayer.Location = m_start
                        .ToVector(m_end)
                        .Add(m_moveVector)
                        .ToIntegerPoint();
                }
                Canvas.NeedInvalidate();
            }
            else if (!Document.IsReadOnly)
            {
                // With the button up, a repaint is requested only when the hover result changes,
                // not on every mouse move.
                var result = MoveResizeHelper.HitTest(ActiveSelection, point, Zoom);
                if (result != m_lastMouseMoveHitTestResult)
                {
                    m_lastMouseMoveHitTestResult = result;
                    Canvas.NeedInvalidate();
                }
            }
        }
        public override void OnMouseUp(PointF point)
        {
            if (!m_mouseDown)
                return;

            m_mouseDown = false;
            switch (m_mode)
            {
                case Mode.Selecting:
                    // A click without a drag clears the selection.
                    Control.SelectedRegion = m_mouseMoved ? GetCurrentSelectingRectangle() : Rectangle.Empty;
                    break;

                case Mode.Resize:
                    // Resizing is applied only here; during the drag, Draw shows only the outline.
                    // The lifted image is then scaled to the new size.
                    CreateWorkLayer();
                    var resizeRectangle = GetResizeRectangle();
                    WorkLayer.SelectionLayer.Location = resizeRectangle.Location;
                    WorkLayer.SelectionLayer.Image = WorkLayer.SelectionLayer.Image.Resize(resizeRectangle.Size);
                    break;
            }

            // Moving needs no step on release because each move has already placed the layer.
            m_mode = Mode.None;
            Canvas.NeedInvalidate();
        }
        public override Cursor GetCursor(PointF point)
        {
            Cursor cursor = null;

            // Read-only documents always get the select cursor.
            if (!Document.IsReadOnly)
            {
                if (m_mouseDown)
                {
                    switch (m_mode)
                    {
                        case Mode.Moving:
                            cursor = CursorHelper.MoveCursor;
                            break;
                        case Mode.Resize:
                            cursor = CursorHelper.GetResizeCursor(m_resizeVector);
                            break;
                    }
                }
                else
                {
                    var selection = ActiveSelection;
                    // While hovering, the move cursor shows inside the selection and a resize
                    // cursor shows on a handle; whenever the helpers give no cursor, the select
                    // cursor is used.
                    if (MoveResizeHelper.MoveTest(selection, point))
                        cursor = CursorHelper.MoveCursor;
                    else
                        cursor = CursorHelper.GetResizeCursor(MoveResizeHelper.ResizeVectorTest(selection, point, Zoom));
                }
            }

            return cursor ?? CursorHelper.SelectCursor;
        }
        public override void GetRegionInfo(out Point? location, out Size? size)
        {
            // During a drag the reported region is the rectangle being drawn or the resize
            // preview; otherwise it is the current selection. An empty rectangle reports nulls.
            var isSelecting = m_mouseDown && m_mouseMoved && m_mode == Mode.Selecting;
            var isResizing = m_mouseDown && m_mouseMoved && m_mode == Mode.Resize && !Document.IsReadOnly;

            Rectangle selection;
            if (isSelecting)
                selection = GetCurrentSelectingRectangle();
            else if (isResizing)
                selection = GetResizeRectangle();
            else
                selection = ActiveSelection;

            location = selection.IsEmpty ? (Point?)null : selection.Location;
            size = selection.IsEmpty ? (Size?)null : selection.Size;
        }
        public override void Draw(Graphics graphics, Rectangle controlRectangle, Rectangle bitmapRectangle)
        {
            var isSelecting = m_mouseDown && m_mouseMoved && m_mode == Mode.Selecting;
            var isResize = m_mouseDown && m_mouseMoved && m_mode == Mode.Resize && !Document.IsReadOnly;
            // Handles are drawn while a resize drag is under way and while hovering over a handle
            // with the button up; a plain selection drag draws its rectangle without them.
            var isResizeBase = isResize || !m_mouseDown && m_lastMouseMoveHitTestResult == MoveResizeHelper.HitTestResult.Resize;

            if (isSelecting || isResizeBase)
            {
                Rectangle r;
                if (isSelecting)
                    r = GetCurrentSelectingRectangle();
                else if (isResize)
                    r = GetResizeRectangle();
                else
                    r = ActiveSelection;

                MoveResizeHelper.DrawResizeableRectangle(graphics, Canvas, r, isResizeBase);
            }
        }

        private enum Mode
        {
            None,
            Selecting,
            Moving,
            Resize,
        }
    }
}
