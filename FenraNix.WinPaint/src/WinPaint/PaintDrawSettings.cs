using System.Drawing;
using System.Windows.Forms;
using FenraNix.WinPaint.DrawObjects;

namespace FenraNix.WinPaint
{
    /// <summary>
    /// Tool and colours used by the draw mode: the pen draws in ForeColor, fills and erased areas
    /// take BackColor.
    /// </summary>
    public class PaintDrawSettings
    {
        public DrawObject DrawObject { get; set; } = new SimplePen();
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.White;
        public Font Font { get; set; } = Control.DefaultFont;
        public int PenSize { get; set; } = 1;
        public bool FillFigure { get; set; }
    }
}
