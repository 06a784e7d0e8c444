/*
 * Decision node: a diamond with one input at the top centre, a "true" output on the right and a
 * "false" output on the left. The Yes and No labels are drawn on the matching sides. The
 * width-to-height ratio is kept constant, and MinimumSize is 100x60.
 */
using Zalledor.Controls.Flowchart.Controllers;
using Zalledor.ResourcesClasses;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(AskController))]
    public class IFElement : Element
    {
        static Font s_font = new Font("Verdana", 6.5f, FontStyle.Regular);

        ElementConnectorHandler[] m_connectors;
        /// <summary>
        /// Share of the width taken by each side arm outside the diamond; Draw and GetDrawPath both
        /// use it, so the labels and the diamond line up.
        /// </summary>
        float m_cp = 0.2f;

        public override bool ConstWidthHeightRatio => true;

        public ElementConnectorHandler InConnector { get; private set; }
        public ElementConnectorHandler OutTrueConnector { get; private set; }
        public ElementConnectorHandler OutFalseConnector { get; private set; }

        public IFElement()
        {
            m_connectors = new[] {
                InConnector = new ElementConnectorHandler(null, this, true, new PointF(0.5f, 0f)),
                OutTrueConnector = new ElementConnectorHandler("true", this, false, new PointF(1f, 0.5f)),
                OutFalseConnector = new ElementConnectorHandler("false", this, false, new PointF(0f, 0.5f))
            };

            Rectangle = new Rectangle(0, 0, 100, 60);
            MinimumSize = Rectangle.Size;

            BottomFillColor = Color.LightBlue;
            FillAngle = 90;

        }
        protected override void Draw(Graphics graphics, Rectangle rec, bool vidmoMode, bool drawText)
        {
            // For the default 100x60 box at the origin: yLine is 30, line is 20 and yc is 10. The
            // No box is then (0,10,20,30), the Yes box is (80,10,20,30), and the bar spans the
            // full width at y 30.
            var yLine = rec.Top + rec.Height / 2;
            var line = (int)(m_cp * rec.Width);
            var yc = yLine - line;

            var tl = new Rectangle(rec.Left, yc, line, rec.Height / 2);
            var tr = new Rectangle(rec.Right - line, yc, line, rec.Height / 2);

            using (var p = new Pen(BorderPen.Color, 2f))
            {
                graphics.DrawLine(p, tl.Left, yLine, tr.Right, yLine);
            }

            graphics.DrawString(Names.No, s_font, Brushes.Black, tl);
            graphics.DrawString(Names.Yes, s_font, Brushes.Black, tr);

            base.Draw(graphics, rec, vidmoMode, drawText);
        }
        public override GraphicsPath GetDrawPath(Rectangle rec)
        {
            var mx = rec.Left + rec.Width / 2;
            var my = rec.Top + rec.Height / 2;

            var line = (int)(m_cp * rec.Width);

            var gp = new GraphicsPath();

            // For 100x60 the vertices are (20,30), (50,0), (80,30), (50,60), closing back at the
            // start, which leaves the outer 20 pixels on each side to the bar.
            gp.AddLines(new[] {
                new Point(rec.Left+line, my), new Point(mx, rec.Top), new Point(rec.Right-line, my), new Point(mx, rec.Bottom), new Point(rec.Left+line, my)
            });

            return gp;
        }
        public override IEnumerable<ElementConnectorHandler> GetConnectors()
        {
            return m_connectors;
        }
    }
}
