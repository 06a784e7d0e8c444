using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ELMEVEX.UI.Forms.Helpers
{
    /// <summary>
    /// Helpers of text boxes.
    /// </summary>
    public static class TextBoxHelper
    {
        private const int EM_SETRECT = 0xB3;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref RECT lParam);

        /// <summary>
        /// Keeps the text the margin (pixels) off every edge of the box, also after a resize. On
        /// Windows the box's formatting rectangle is set; elsewhere a rich text box gets the margin
        /// as the left and right indent of its text.
        /// </summary>
        public static void SetInnerMargins(TextBoxBase textBox, int margin)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                if (textBox is RichTextBox richTextBox)
                {
                    var start = richTextBox.SelectionStart;
                    var length = richTextBox.SelectionLength;
                    richTextBox.SelectAll();
                    richTextBox.SelectionIndent = margin;
                    richTextBox.SelectionRightIndent = margin;
                    richTextBox.Select(start, length);
                }
                return;
            }

            void Apply()
            {
                var rect = new RECT { Left = margin, Top = margin, Right = Math.Max(margin, textBox.ClientSize.Width - margin), Bottom = Math.Max(margin, textBox.ClientSize.Height - margin) };
                SendMessage(textBox.Handle, EM_SETRECT, IntPtr.Zero, ref rect);
            }

            if (textBox.IsHandleCreated)
                Apply();
            textBox.HandleCreated += (s, e) => Apply();
            textBox.Resize += (s, e) =>
            {
                if (textBox.IsHandleCreated)
                    Apply();
            };
        }
    }
}
