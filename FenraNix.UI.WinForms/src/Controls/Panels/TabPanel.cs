/*
 * Tab panel that draws its tab headers during OnPaintBackground, using rectangles from the base
 * GetPages. The active tab is 20 px tall and the others 18 px, so the selected tab stands out.
 * Padding is fixed at 1,21,1,1, so pages sit below the header line inside a one-pixel frame.
 */
using System;
using System.Drawing;
using FenraNix.UI.Controls.Panels;

namespace FenraNix.UI.WinForms.Controls.Panels
{
    public class TabPanel : TabPanelBase
    {
        /// <summary>
        /// Owned by this control and disposed in Dispose.
        /// </summary>
        private readonly Font HeadFont = new Font("Verdana", 8.25f, FontStyle.Regular);
        private const int HeaderHeight = 20;

        public TabPanel()
        {
            // Top padding 21 is the 20 px header plus the frame line; the 1 px sides leave room
            // for the frame.
            Padding = new System.Windows.Forms.Padding(1, 21, 1, 1);
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                HeadFont.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// GetPages uses this height for each header rectangle, so inactive tabs are 2 px shorter
        /// than the active one.
        /// </summary>
        protected override int GetHeaderHeight(Page page)
        {
            if (page != ActivePanel)
                return HeaderHeight - 2;

            return HeaderHeight;
        }

        /// <summary>
        /// Example: a 300x200 control with padding 1,21,1,1 gives 298x178. The base Page uses this
        /// size for its first bounds.
        /// </summary>
        protected override Size GetPageSize()
        {
            var size = Size;
            var padding = Padding;

            return new Size(Math.Max(0, size.Width - padding.Horizontal), Math.Max(0, size.Height - padding.Vertical));
        }

        /// <summary>
        /// Re-applies the fixed padding after any change. An equal assignment raises no further
        /// change, so this does not recurse.
        /// </summary>
        protected override void OnPaddingChanged(EventArgs e)
        {
            // Set
            Padding = new System.Windows.Forms.Padding(1, 21, 1, 1);
        }

        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            if (Parent != null)
            {
                using (var brush = new SolidBrush(Parent.BackColor))
                {
                    e.Graphics.FillRectangle(brush, new Rectangle(0, 0, Width, HeaderHeight));
                }
            }

            using (var alignment = new StringFormat())
            {
                alignment.LineAlignment = StringAlignment.Center;

                foreach (var panel in GetPages())
                {
                    // Text starts 4 px right of the tab's left edge.
                    var b3 = new RectangleF(panel.Item2.X + 4, panel.Item2.Y, panel.Item2.Width, panel.Item2.Height);

                    //draw border and background
                    e.Graphics.FillRectangle(Brushes.WhiteSmoke, panel.Item2);
                    e.Graphics.DrawRectangle(Pens.Silver, panel.Item2);

                    //draw status
                    var c = WinFormsTypesConverter.ToColor(panel.Item1.DataStateColor, Color.Empty);
                    var h = 2;
                    // The active tab with a Transparent state color gets a 1 px silver underline
                    // instead. An Empty color draws no stripe.
                    if (c == Color.Transparent && panel.Item1 == ActivePanel)
                    {
                        c = Color.Silver;
                        h = 1;
                    }

                    if (!c.IsEmpty)
                    {
                        using (var k = new SolidBrush(c))
                        {
                            e.Graphics.FillRectangle(k, new Rectangle(panel.Item2.Left + 1, panel.Item2.Bottom - h, panel.Item2.Width - 1, h));
                        }
                    }

                    //draw text
                    var brush2 = panel.Item1 == ActivePanel ? Brushes.Black : Brushes.DimGray;
                    e.Graphics.DrawString(panel.Item1.Text, HeadFont, brush2, b3, alignment);
                }
            }

            // Frames the page area from the header line down, but only when the control is taller
            // than the header.
            if (Height > HeaderHeight)
                e.Graphics.DrawRectangle(Pens.Silver, new Rectangle(0, HeaderHeight, Width - 1, Height - HeaderHeight - 1));
        }
    }
}
