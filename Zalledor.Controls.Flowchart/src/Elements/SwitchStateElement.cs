/*
 * Switch element drawn as a flat hexagon, with one input connector and a growing set of output
 * connectors along the bottom edge. Outputs are added on demand. GetConnectors adds one whenever
 * no output is free, and GetOutConnectorById adds outputs until a requested numeric id exists.
 * AddNextHandler gives each new output its index among the outputs as its id, then spaces all
 * outputs evenly strictly between 0.2 and 0.8 of the width.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Zalledor.Controls.Flowchart.Controllers;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(SwitchStateController))]
    public class SwitchStateElement : Element
    {
        /// <summary>
        /// Caps the whole connector list, and the input connector counts toward it, so at most 49
        /// outputs can exist.
        /// </summary>
        public const int MaxOutConnectorHandlers = 50;

        public override bool ConstWidthHeightRatio
        {
            get { return true; }
        }

        public ElementConnectorHandler InConnector { get; private set; }

        /// <summary>
        /// The input connector sits at index 0, and outputs follow in creation order with ids "0",
        /// "1", "2" and so on.
        /// </summary>
        private List<ElementConnectorHandler> m_connectors = new List<ElementConnectorHandler>();

        public SwitchStateElement()
        {
            InConnector = new ElementConnectorHandler(null, this, true, new PointF(0.5f, 0));
            m_connectors.Add(InConnector);

            AddNextHandler();

            Rectangle = new Rectangle(0, 0, 100, 60);
            MinimumSize = Rectangle.Size;
            BottomFillColor = Color.LightBlue;
            FillAngle = 80;
        }

        protected override void Draw(Graphics graphics, Rectangle rec, bool vidmoMode, bool drawText)
        {
            base.Draw(graphics, rec, vidmoMode, drawText);
        }

        public override GraphicsPath GetDrawPath(Rectangle rec)
        {
            // For a 100x60 rectangle at the origin, y is 30 and dx is 20, so the points run
            // (0,30), (20,0), (80,0), (100,30), (80,60), (20,60) and back to (0,30).
            var y = rec.Top + rec.Height / 2;
            var dx = rec.Width / 5;

            var path = new GraphicsPath();
            path.AddLines(new Point[]
            {
                new Point(rec.Left,y),
                new Point(rec.Left+dx,rec.Top),
                new Point(rec.Right-dx,rec.Top),
                new Point(rec.Right,y),

                new Point(rec.Right-dx,rec.Bottom),
                new Point(rec.Left+dx,rec.Bottom),
                new Point(rec.Left,y),
            });

            return path;
        }

        public override IEnumerable<ElementConnectorHandler> GetConnectors()
        {
            var addNew = false;
            foreach (var connector in m_connectors)
            {
                // Only a free output counts here, so a spare output is kept available for a new
                // connection whenever the cap allows.
                if (!connector.IsInConnector && connector.IsFree)
                {
                    addNew = true;
                    break;
                }
            }
            if (!addNew)
                AddNextHandler();
            return m_connectors;
        }

        public override ElementConnectorHandler GetOutConnectorById(string id)
        {
            if (int.TryParse(id, out var index))
            {
                // Example for id "2": the list starts with the input and output "0" (count 2). The
                // loop adds "1" (count 3) and "2" (count 4), then stops because 2 < 3. Ids of 50
                // or more, or a full list, end the loop without adding.
                while (index >= m_connectors.Count - 1 && index < MaxOutConnectorHandlers && m_connectors.Count < MaxOutConnectorHandlers)
                    AddNextHandler();
            }
            return base.GetOutConnectorById(id);
        }

        private void AddNextHandler()
        {
            if (m_connectors.Count >= MaxOutConnectorHandlers)
                return;

            var start = 0.2f;
            // Space is computed from the count before the add, so the outputs divide 0.6 evenly.
            // One output lands at 0.5; with two outputs, space is 0.6/3 = 0.2, giving 0.4 and 0.6.
            var space = (1 - 2 * start) / (m_connectors.Count + 1);

            // The id is the output's index, and the location given here is replaced by the
            // respacing loop below.
            m_connectors.Add(new ElementConnectorHandler((m_connectors.Count - 1).ToString(), this, false, new PointF(0.5f, 1)));

            // The loop starts at 1 so the input connector at index 0 keeps its top position.
            for (var n = 1; n < m_connectors.Count; n++)
                m_connectors[n].InnerLocation = new PointF(start + space * n, 1);
        }
    }
}
