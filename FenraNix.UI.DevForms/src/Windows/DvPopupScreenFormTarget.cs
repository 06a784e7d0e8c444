/*
 * A popup form with no border and a shadow, centred on the screen, kept out of the taskbar and
 * without caption buttons or icon. The user can drag it from any point of its client area.
 */
using DevExpress.XtraEditors;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FenraNix.UI.DevForms.Windows
{
    class DvPopupScreenFormTarget : DvFormTarget
    {
        /// <summary>
        /// Windows message and hit-test codes used to fake a press on the caption.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HTCAPTION = 0x2;

        public DvPopupScreenFormTarget()
        {
            StartPosition = FormStartPosition.CenterScreen;

            FormBorderStyle = FormBorderStyle.None;
            FormBorderEffect = FormBorderEffect.Shadow;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A left press releases the mouse capture and sends the window a non-client
            // button-down on the caption, so Windows starts its own window move, as if the user
            // were dragging a title bar.
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(Handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);
            }
        }

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();
    }
}
