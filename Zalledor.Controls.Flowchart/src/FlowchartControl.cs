/*
 * A WinForms control that hands painting, mouse and key input to the FlowchartContainer it creates
 * for itself. User painting with double buffering lets the container draw each frame.
 */
using System;
using System.Windows.Forms;

namespace Zalledor.Controls.Flowchart
{
    public class FlowchartControl : System.Windows.Forms.Control
    {
        public FlowchartContainer Container { get; private set; }

        public FlowchartControl()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            this.DoubleBuffered = true;

            Container = new FlowchartContainer(this);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus on click lets later key presses reach OnKeyDown.
            this.Select();
            Container.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Container.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Container.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Container.Draw(e.Graphics);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // With zoom 1.0, one wheel notch (delta 120) gives 1.12. The result is always clamped
            // to the range 0.1 to 5.
            var nz = Math.Min(Math.Max(Container.Zoom + e.Delta * 0.001f, 0.1f), 5f);
            Container.Zoom = nz;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            Select();
            Container.OnMouseDoubleClick(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            Container.OnKeyDown(e.KeyData);
            // The container handles the key first, then the base raises the KeyDown event for
            // subscribers.
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }
    }
}
