/*
 * Orange 60x60 circle that ends a flow; it offers only an input at the top centre, so links can
 * reach it but none can leave it.
 */
using Zalledor.Controls.Flowchart.Controllers;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(StopController))]
    public class StopElement : Element
    {
        public ElementConnectorHandler InConnectHandle { get; private set; }

        public StopElement()
        {
            InConnectHandle = new ElementConnectorHandler(null, this, true, new PointF(0.5f, 0));

            BottomFillColor = Color.Orange;
            Rectangle = new Rectangle(0, 0, 60, 60);
        }

        public override IEnumerable<ElementConnectorHandler> GetConnectors()
        {
            return new[] { InConnectHandle };
        }
        public override GraphicsPath GetDrawPath(Rectangle rec)
        {
            var gp = new GraphicsPath();
            // The ellipse fills the whole rectangle, so a square box gives a circle, as with
            // StartElement.
            gp.AddEllipse(rec);

            return gp;
        }
    }
}
