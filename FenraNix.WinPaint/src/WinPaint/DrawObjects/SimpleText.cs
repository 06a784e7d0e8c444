/*
 * Draws the string with the foreground brush and current font inside the normalized text box, laid
 * out with the generic default string format.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FenraNix.WinPaint.DrawObjects
{
    public class SimpleText : DrawObjectTextGraphics
    {
        protected override void ApplyInner(GraphicsDrawSettings drawSettings, Graphics graphics, Rectangle textRectangle, string text)
        {
            graphics.DrawString(text, drawSettings.Font, drawSettings.Brush, textRectangle, StringFormat.GenericDefault);
        }
    }
}
