/*
 * Gold 60x60 circle that marks where a flow begins; it offers a single output at the bottom centre
 * and no input, so nothing can link into it.
 */
using Zalledor.Controls.Flowchart.Controllers;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(StartController))]
    public class StartElement : Element
    {
        public ElementConnectorHandler OutConnectHandle { get; private set; }

        public StartElement()
        {
            OutConnectHandle = new ElementConnectorHandler(null, this, false, new PointF(0.5f, 1f));

            BottomFillColor = Color.Gold;
            Rectangle = new Rectangle(0, 0, 60, 60);
        }

        public override IEnumerable<ElementConnectorHandler> GetConnectors()
        {
            return new[] { OutConnectHandle };
        }
        public override GraphicsPath GetDrawPath(Rectangle rec)
        {
            var gp = new GraphicsPath();
            // The ellipse fills the whole rectangle, so a square box gives a circle.
            gp.AddEllipse(rec);

            return gp;
        }
    }
}
