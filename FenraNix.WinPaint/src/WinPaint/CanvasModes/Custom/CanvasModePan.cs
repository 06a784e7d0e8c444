/*
 * Pans the view by dragging. The press stores the pointer position and the current view offset,
 * and each move sets the offset to the stored offset plus the drag vector divided by the document
 * size. The offset is therefore kept as a fraction of the document size, not in pixels. The hand
 * cursor is supplied only while dragging; otherwise no cursor is returned.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.WinPaint.CanvasModes.Custom
{
    internal class CanvasModePan : CanvasMode
    {
        private bool m_mouseDown;
        private PointF m_start;
        private PointF m_offset;

        public override void OnMouseDown(PointF point)
        {
            m_mouseDown = true;
            m_start = point;
            m_offset = Offset;
        }
        public override void OnMouseMove(PointF point)
        {
            if (m_mouseDown)
            {
                var v = point.ToVector(m_start);
                // For example, a horizontal drag of 50 on a document 200 wide changes the X offset
                // by 0.25.
                v = new PointF(v.X / Document.Size.Width, v.Y / Document.Size.Height);
                ViewSettings.Offset = m_offset.Add(v);
            }
        }
        public override void OnMouseUp(PointF point)
        {
            m_mouseDown = false;
        }
        public override Cursor GetCursor(PointF point)
        {
            if (!m_mouseDown)
                return null;

            return Cursors.Hand;
        }
    }
}
