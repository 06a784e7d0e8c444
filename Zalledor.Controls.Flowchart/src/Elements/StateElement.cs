/*
 * Plain node with an input at the top centre and an output at the bottom centre. It overrides
 * neither size nor outline, so both come from Element; only the connectors and the
 * DefaultController binding are set here.
 */
using Zalledor.Controls.Flowchart.Controllers;
using System.Collections.Generic;
using System.Drawing;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(DefaultController))]
    public class StateElement : Element
    {
        public ElementConnectorHandler InConnectHandle { get; private set; }
        public ElementConnectorHandler OutConnectHandle { get; private set; }

        public StateElement()
        {
            InConnectHandle = new ElementConnectorHandler(null, this, true, new PointF(0.5f, 0));
            OutConnectHandle = new ElementConnectorHandler(null, this, false, new PointF(0.5f, 1f));
        }

        public override IEnumerable<ElementConnectorHandler> GetConnectors()
        {
            return new[] { InConnectHandle, OutConnectHandle };
        }
    }
}
