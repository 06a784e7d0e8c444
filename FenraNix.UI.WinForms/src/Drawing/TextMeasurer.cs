/*
 * Measures strings with a single Graphics object for the screen, which is created per instance and
 * reused by every call, so results follow screen metrics rather than any particular control.
 */
using System;
using System.Drawing;

namespace FenraNix.UI.WinForms.Drawing
{
    internal class TextMeasurer
    {
        private readonly Graphics m_graphics;

        public TextMeasurer()
        {
            m_graphics = Graphics.FromHwnd(IntPtr.Zero);
        }

        public SizeF MeasureString(string text, Font font)
        {
            return m_graphics.MeasureString(text, font);
        }
        public SizeF MeasureString(string text, Font font, StringFormat format)
        {
            // Passing int.MaxValue as the width puts no practical wrap limit on the layout, while
            // still applying the given StringFormat.
            return m_graphics.MeasureString(text, font, int.MaxValue, format);
        }
        public SizeF MeasureString(string text, Font font, int maxWidth, StringFormat format)
        {
            return m_graphics.MeasureString(text, font, maxWidth, format);
        }
    }
}
