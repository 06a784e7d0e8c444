/*
 * Resizable rectangle node that stands for a nested flowchart, with an input at the top centre and
 * an output at the bottom centre. Draw paints the box without text, then adds an icon and a gray
 * caption in a 32-pixel band along the bottom. If asked, it then writes the controller's title for
 * Data in the area above that band.
 */
using Zalledor.Controls.Flowchart.Controllers;
using Zalledor.Forms.Flowchart.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(DefaultController))]
    public class NestedFlowchartElement : Element
    {
        public ElementConnectorHandler InConnectHandle { get; private set; }
        public ElementConnectorHandler OutConnectHandle { get; private set; }

        public NestedFlowchartElement()
        {
            InConnectHandle = new ElementConnectorHandler(null, this, true, new PointF(0.5f, 0));
            OutConnectHandle = new ElementConnectorHandler(null, this, false, new PointF(0.5f, 1f));

            MinimumSize = new Size(140, 140);
            Rectangle = new Rectangle(0, 0, 140, 120);
        }

        public override IEnumerable<ElementConnectorHandler> GetConnectors()
        {
            return new[] { InConnectHandle, OutConnectHandle };
        }
        public override GraphicsPath GetDrawPath(Rectangle rec)
        {
            var gp = new GraphicsPath();
            gp.AddRectangle(rec);

            return gp;
        }

        protected override void Draw(Graphics graphics, Rectangle rec, bool vidmoMode, bool drawText)
        {
            // The base is told not to draw text; this method writes the title itself into the area
            // above the icon band.
            base.Draw(graphics, rec, vidmoMode, false);

            var sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            // The band sits 5 pixels in from the left, right and bottom, so for a 140x120 box at
            // the origin it is (5,83,130,32). The icon is drawn at its own size at the band's
            // top-left corner.
            var drawRectangle = new Rectangle(rec.Left + 5, rec.Bottom - 32 - 5, rec.Width - 10, 32);
            graphics.DrawImage(Icons.nested_flowchart_32x32, drawRectangle.X, drawRectangle.Y);

            // The caption text starts right of the icon. Width shrinks by the same 33 that X
            // moves, so the text stays inside the band.
            drawRectangle.X += 33;
            drawRectangle.Width -= 33;
            // A new Font, StringFormat and brush are made on every draw and disposed after use.
            using (var font = new Font("Verdana", 7.25f, FontStyle.Regular))
                graphics.DrawString(Names.NestedFlowchartElement_Draw_procedura_zagniezdzona, font, Brushes.Gray, drawRectangle, sf);
            sf.Dispose();

            if (drawText)
            {
                drawRectangle = rec;
                // Taking 40 off the height keeps the title clear of the band, which fills the
                // bottom 37 pixels.
                drawRectangle.Height -= 40;

                using (var brush = new SolidBrush(Color.FromArgb(60, 60, 60)))
                    graphics.DrawString(Controller.GetTitle(Data), Font, brush, drawRectangle, StringFormat);
            }
        }
    }
}
