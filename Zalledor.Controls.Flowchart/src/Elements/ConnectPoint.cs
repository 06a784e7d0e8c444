/*
 * Small junction dot that takes any number of incoming links and keeps one outgoing handler. Its
 * handler list starts with the output, then grows with inputs numbered "0", "1" and so on, all
 * anchored at the centre. GetConnectors and GetInConnectorById add inputs on demand, so a free or
 * requested input is there when needed. The size is fixed at 20x20, and only a black 10x10 dot is
 * painted.
 */
using Zalledor.Controls.Flowchart.Controllers;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(ConnectPointController))]
    public class ConnectPoint : Element
    {
        private List<ElementConnectorHandler> m_connectors = new List<ElementConnectorHandler>();

        public ConnectPoint()
        {
            m_connectors.Add(new ElementConnectorHandler(null, this, false, new PointF(0.5f, 0.5f)));
            AddNextHandler();

            Rectangle = new Rectangle(0, 0, 20, 20);
            MinimumSize = Rectangle.Size;
            MaximumSize = Rectangle.Size;


            BottomFillColor = Color.LightBlue;
            FillAngle = 90;
        }

        protected override void Draw(Graphics graphics, Rectangle rec, bool vidmoMode, bool drawText)
        {
            using (var path = GetDrawPath(rec))
                graphics.FillPath(Brushes.Black, path);
        }
        public override GraphicsPath GetDrawPath(Rectangle rec)
        {
            var e = new Rectangle(rec.X + 5, rec.Y + 5, 10, 10);
            var ret = new GraphicsPath();
            ret.AddEllipse(e);

            return ret;
        }
        public override IEnumerable<ElementConnectorHandler> GetConnectors()
        {
            // If no input is free, a spare input is appended, so a new link always has somewhere
            // to attach.
            var f = false;
            foreach (var tmp in m_connectors)
            {
                if (tmp.IsInConnector && tmp.IsFree)
                {
                    f = true;
                    break;
                }
            }

            if (!f)
                AddNextHandler();

            return m_connectors;
        }

        public override ElementConnectorHandler GetInConnectorById(string id)
        {
            if (int.TryParse(id, out var index))
            {
                // Count - 1 is the number of inputs, so the loop runs until input "index" exists.
                // For example, with only input "0" (Count 2), id "1" adds one input and stops at
                // Count 3. Negative or non-numeric ids add nothing.
                while (index >= (m_connectors.Count - 1))
                    AddNextHandler();
            }

            return base.GetInConnectorById(id);
        }

        private void AddNextHandler()
        {
            m_connectors.Add(new ElementConnectorHandler((m_connectors.Count - 1).ToString(), this, true, new PointF(0.5f, 0.5f)));
        }

        protected internal override void OnConnect(ElementConnectorHandler ech, Element connectedTo)
        {
            if (ech.IsInConnector)
                ech.Connector.DrawEndArrow = false;
        }
    }
}
