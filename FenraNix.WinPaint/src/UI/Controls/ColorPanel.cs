/*
 * WinForms panel that can outline itself with a one-pixel border in the system dark control color.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI.Controls
{
    /// <summary>
    /// Panel that can draw a one-pixel border along its edge.
    /// </summary>
    internal class ColorPanel : Panel
    {
        private bool m_showBorder;

        public bool ShowBorder
        {
            get => m_showBorder;
            set
            {
                m_showBorder = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (m_showBorder)
                e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
        }
    }
}
