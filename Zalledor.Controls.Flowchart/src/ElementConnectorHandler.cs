/*
 * Represents a connection point on an element. Its position is stored as fractions of the
 * element's size, so it follows the element when the element is moved or resized. A handle counts
 * as free until a connector is assigned to it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zalledor.Controls.Flowchart
{
    public class ElementConnectorHandler
    {
        PointF m_innerLocation;

        public string ID
        {
            get;
            private set;
        }
        public ElementConnector Connector
        {
            get;
            internal set;
        }
        public Element Element
        {
            get;
            private set;
        }
        public Point Location
        {
            get
            {
                // An element at (100,50) sized 80x40 with inner point (0.5,1) gives (140,90), and
                // the int cast truncates fractional pixels.
                var x = (int)(Element.Location.X + Element.Size.Width * m_innerLocation.X);
                var y = (int)(Element.Location.Y + Element.Size.Height * m_innerLocation.Y);
                return new Point(x, y);
            }
        }
        public bool IsInConnector
        {
            get;
            private set;
        }
        public bool IsFree
        {
            get
            {
                return Connector == null;
            }
        }

        public PointF InnerLocation
        {
            get => m_innerLocation;
            set => m_innerLocation = value;
        }

        public ElementConnectorHandler(string id, Element owner, bool isInConnector, PointF innerPoint)
        {
            ID = id;
            IsInConnector = isInConnector;
            Element = owner;
            m_innerLocation = innerPoint;
        }

        public void Draw(Graphics graph)
        {
            var loc = Location;
            // The 5x5 box starts 2 pixels left of and above the point, so it is centred on the
            // point. Incoming handles are filled green and the others blue.
            var r = new Rectangle(loc.X - 2, loc.Y - 2, 5, 5);
            graph.FillEllipse(IsInConnector ? Brushes.LightGreen : Brushes.LightBlue, r);
            graph.DrawEllipse(Pens.Blue, r);
        }
    }
}
