/*
 * Tab panel where every header is 20 px tall, whether active or not. Padding is fixed at 0,21,0,0,
 * so pages fill the width below the header. OnPaint fills the header strip and draws a silver line
 * under it. Each tab from the base GetPages then gets a right-hand separator, an optional state
 * stripe and its caption.
 */
using System;
using System.Drawing;

namespace FenraNix.UI.WinForms.Controls.Panels
{
    public class ViewTabPanel : TabPanelBase
    {
        private const int HeaderHeight = 20;

        // =================================================

        public ViewTabPanel()
        {
            // Top padding 21 leaves the 20 px header plus the separator line.
            Padding = new System.Windows.Forms.Padding(0, 21, 0, 0);
        }

        // =================================================

        protected override int GetHeaderHeight(Page page)
        {
            return HeaderHeight;
        }
        /// <summary>
        /// Example: a 300x200 control gives a 300x179 page area.
        /// </summary>
        protected override Size GetPageSize()
        {
            var size = Size;
            var padding = Padding;

            return new Size(Math.Max(0, size.Width - padding.Horizontal), Math.Max(0, size.Height - padding.Vertical));
        }

        /// <summary>
        /// Re-applies the fixed padding after any change. An equal assignment raises no further
        /// change.
        /// </summary>
        protected override void OnPaddingChanged(EventArgs e)
        {
            // Set
            Padding = new System.Windows.Forms.Padding(0, 21, 0, 0);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);

            // Head background
            e.Graphics.FillRectangle(Brushes.WhiteSmoke, new Rectangle(0, 0, Width, HeaderHeight));
            // The line at y = HeaderHeight sits right above the page area, which starts at 21.
            e.Graphics.DrawLine(Pens.Silver, 0, HeaderHeight, Width, HeaderHeight);

            using (var alignment = new StringFormat())
            {
                alignment.LineAlignment = StringAlignment.Center;

                //draw headers
                foreach (var panel in GetPages())
                {
                    var rect = panel.Item2;

                    // Caption text starts 10 px right of the tab's left edge.
                    var textRect = new Rectangle(rect.X + 10, rect.Y, rect.Width, rect.Height);

                    //draw backround

                    e.Graphics.FillRectangle(Brushes.WhiteSmoke, rect);

                    //draw border

                    e.Graphics.DrawLine(Pens.Silver, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom);

                    // Draw state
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
                            // The stripe stops 1 px short of the right edge, leaving the separator
                            // line visible.
                            e.Graphics.FillRectangle(k, new Rectangle(rect.Left, rect.Bottom - h, rect.Width - 1, h));
                        }
                    }

                    //draw text
                    Brush brush = panel.Item1 == ActivePanel ? Brushes.Black : Brushes.DimGray;
                    e.Graphics.DrawString(panel.Item1.Text, Font, brush, textRect, alignment);
                }
            }
        }
    }
}
