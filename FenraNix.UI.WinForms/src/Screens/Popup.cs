using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Screens
{
    /// <summary>
    /// A drop-down that shows a control below an area of its owner and closes when the user clicks
    /// elsewhere; a resizable popup can be sized by its bottom-right corner.
    /// </summary>
    public class Popup : ToolStripDropDown
    {
        private const int WM_NCHITTEST = 0x84;
        private const int HTBOTTOMRIGHT = 17;
        private const int GripSize = 12;

        public Control Content { get; }
        public bool Resizable { get; set; }

        public Popup(Control content)
        {
            Content = content ?? throw new ArgumentNullException(nameof(content));
            AutoSize = false;
            Padding = Padding.Empty;
            Margin = Padding.Empty;
            // The content at the host's top left (Mono centred it on the host as sized before).
            var host = new ToolStripControlHost(content) { AutoSize = false, Padding = Padding.Empty, Margin = Padding.Empty, ControlAlign = ContentAlignment.TopLeft };
            Items.Add(host);
            SizeChanged += (s, e) => host.Size = ClientSize;
        }

        /// <summary>
        /// Shows the popup below the area (in the owner's coordinates).
        /// </summary>
        public void Show(Control owner, Rectangle area)
        {
            Show(owner, new Point(area.Left, area.Bottom));
            Content.Focus();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (Resizable && m.Msg == WM_NCHITTEST)
            {
                var point = PointToClient(new Point(unchecked((short)(long)m.LParam), unchecked((short)((long)m.LParam >> 16))));
                if (point.X >= ClientSize.Width - GripSize && point.Y >= ClientSize.Height - GripSize)
                    m.Result = (IntPtr)HTBOTTOMRIGHT;
            }
        }
    }
}
