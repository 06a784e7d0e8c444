/*
 * Models a flowchart link drawn as a polyline from an outgoing handler of one element, through
 * editable bend points, to an incoming handler of another. Endpoints are stored only as element
 * and handler IDs in an ElementConnectorData, so From, To and the handler properties resolve them
 * through the Container on every read and yield null while the connector is detached. Mouse code
 * calls HitTest to find the link, SelectPoint to grab or insert a bend, MoveSelectedPoint while
 * dragging, and ClearAdditionalPoint to drop bends that are too close together or collinear.
 * MoveAllPoints, MoveSelectedPoint, AddPoint and ClearAdditionalPoint report changed bends to the
 * container through ConnectorMiddlePointsChanged. Draw renders the path with optional arrowheads
 * and ends at m_tmpMousePoint while the target handler is unresolved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zalledor.Controls.Flowchart
{
    public class ElementConnector : IDisposable
    {
        /// <summary>
        /// Shared by every connector: silver for normal drawing, gold when selected, each 2 px
        /// wide; the constructor assigns them.
        /// </summary>
        private static Pen s_pen;
        private static Pen s_penSellected;
        private static Pen s_penArrow;
        private static Pen s_penArrowSellected;

        public IElementConnectorData Data
        {
            get { return m_data; }
            // Only ElementConnectorData is accepted, because the handler setters and point editing
            // write straight into m_data's fields and list; null throws ArgumentNullException and
            // any other implementation throws InvalidCastException.
            set
            {
                if (value == null)
                    throw new  ArgumentNullException();

                var v = value as ElementConnectorData;
                if (v == null)
                    throw new InvalidCastException();

                m_data = v;
            }
        }
        public FlowchartContainer Container { get; internal set; }
        public IEnumerable<Point> MiddlePoints { get { return Data.MiddlePoints; } }
        public IEnumerable<Point> AllPoints { get { return new PointsEnumerable(this); } }
        public Element From
        {
            get
            {
                if (Container == null)
                    return null;
                // Resolved from the stored ID on every read, so it reflects whatever the container
                // currently holds for that ID.
                return Container.GetElementByID(Data.From);
            }
        }
        public Element To
        {
            get
            {
                if (Container == null)
                    return null;
                return Container.GetElementByID(Data.To);
            }
        }
        public ElementConnectorHandler FromHandler
        {
            get
            {
                var from = From;
                if (from == null)
                    return null;
                return from.GetOutConnectorById(Data.FromHandleID);
            }
            // Releases the old handler only if it still points back here, then records both the
            // element ID and the handler ID, or clears both when given null.
            set
            {
                var h = FromHandler;
                if (h != null && h.Connector == this)
                    h.Connector = null;

                if (value != null)
                {
                    value.Connector = this;
                    m_data.From = value.Element.ID;
                    m_data.FromHandleID = value.ID;
                }
                else
                {
                    m_data.From = null;
                    m_data.FromHandleID = null;
                }
            }
        }
        public ElementConnectorHandler ToHandler
        {
            get
            {
                var to = To;
                if (to == null)
                    return null;
                return to.GetInConnectorById(Data.ToHandleID);
            }
            set
            {
                var h = ToHandler;
                if (h != null && h.Connector == this)
                    h.Connector = null;
                if (value != null)
                {
                    value.Connector = this;
                    m_data.To = value.Element.ID;
                    m_data.ToHandleID = value.ID;
                }
                else
                {
                    m_data.To = null;
                    m_data.ToHandleID = null;
                }
            }
        }
        /// <summary>
        /// Point.Empty, that is (0,0), stands in when the handler cannot be resolved.
        /// </summary>
        public Point FromPoint { get { return FromHandler == null ? Point.Empty : FromHandler.Location; } }
        public Point ToPoint { get { return ToHandler == null ? Point.Empty : ToHandler.Location; } }

        /// <summary>
        /// Index into MiddlePoints of the bend being dragged; -1 means none.
        /// </summary>
        private int SelectedPoint { get; set; }
        public bool IsSelected { get { return Container != null && Container.SelectedConnector == this; } }
        public bool IsPointSelected { get { return SelectedPoint != -1; } }

        public bool DrawBeginArrow { get; set; }
        public bool DrawEndArrow { get; set; }
        /// <summary>
        /// Substitute end point that Draw uses while ToHandler is still null, for example during a
        /// drag.
        /// </summary>
        internal Point m_tmpMousePoint = Point.Empty;

        private ElementConnectorData m_data = new ElementConnectorData();

        public ElementConnector()
        {
            s_pen = new Pen(Color.Silver, 2.0f);
            s_penSellected = new Pen(Color.Gold, 2.0f);
            s_penArrow = new Pen(Color.Silver, 2.0f);
            s_penArrowSellected = new Pen(Color.Gold, 2.0f);
            
            SelectedPoint = -1;
            DrawBeginArrow = false;
            DrawEndArrow = true;
        }
        ~ElementConnector()
        {
            Dispose();
        }

        /// <summary>
        /// Rejects an offset that would push any bend below zero on either axis: a bend at (5,3)
        /// with offset (-6,0) lands on (-1,3) and gives false; with no bends the answer is true.
        /// </summary>
        public bool CanMoveAllPoints(Point offset)
        {
            foreach (var p in MiddlePoints)
            {
                var moved = p;
                moved.Offset(offset);
                if (moved.X < 0 || moved.Y < 0)
                    return false;
            }
            return true;
        }
        public void MoveAllPoints(Point offset)
        {
            for (int i = 0; i < m_data.MiddlePoints.Count; i++)
            {
                // Point is a value type, so Offset changes only this copy and it has to be written
                // back into the list.
                var p = m_data.MiddlePoints[i];
                p.Offset(offset);
                m_data.MiddlePoints[i] = p;
            }
            if (m_data.MiddlePoints.Count > 0 && Container != null)
                Container.ConnectorMiddlePointsChanged(this);
        }
        /// <summary>
        /// Tests each segment in order, From to the first bend, bend to bend, last bend to To, with
        /// a 10 px tolerance.
        /// </summary>
        public bool HitTest(Point p)
        {
            int tolerate = 10;
            var prev = FromPoint;
            foreach (var middle in MiddlePoints)
            {
                if (HitTest(prev, middle, p, tolerate))
                    return true;
                prev = middle;
            }
            return HitTest(prev, ToPoint, p, tolerate);
        }
        /// <summary>
        /// First tries to grab an existing bend closer than 10 px; if none, finds the hit segment
        /// and inserts p as a new bend at that segment's index, so it splits the segment. With
        /// bends [A,B] and a click on B-to-To, i ends at 2 and the list becomes [A,B,p]. No hit
        /// returns false and leaves the selection unchanged.
        /// </summary>
        public bool SelectPoint(Point p)
        {
            int tolerate = 10;

            int i = 0;
            bool ok = false;
            foreach (var middle in MiddlePoints)
            {
                if (Distance(middle, p) < tolerate)
                {
                    ok = true;
                    break;
                }
                i++;
            }
            if (!ok)
            {
                i = 0;
                var prev = FromPoint;
                foreach (var middle in MiddlePoints)
                {
                    if (HitTest(prev, middle, p, tolerate))
                    {
                        ok = true;
                        break;
                    }
                    prev = middle;
                    i++;
                }
                if (!ok && !HitTest(prev, ToPoint, p, tolerate))
                    return false;

                SelectedPoint = i;

                if (i > m_data.MiddlePoints.Count)
                    m_data.MiddlePoints.Add(p);
                else
                    m_data.MiddlePoints.Insert(i, p);
            }

            SelectedPoint = i;
            return true;
        }
        public bool MoveSelectedPoint(Point p)
        {
            // Rejects both "no selection" (-1) and an index left stale after bends were removed.
            if (SelectedPoint < 0 || SelectedPoint >= m_data.MiddlePoints.Count)
                return false;

            m_data.MiddlePoints[SelectedPoint] = p;
            if (Container != null)
                Container.ConnectorMiddlePointsChanged(this);

            return true;
        }
        public void UnselectPoint()
        {
            SelectedPoint = -1;
        }

        private bool HitTest(Point p1, Point p2, Point mouse, int tolerate)
        {
            return HitTest(p1, p2, mouse, tolerate, false);
        }
        /// <summary>
        /// A vertical segment is handled separately because the slope below would divide by zero;
        /// there the mouse must lie within the tolerance horizontally and its ±tolerance span must
        /// overlap the segment's Y range in either point order.
        /// </summary>
        private bool HitTest(Point p1, Point p2, Point mouse, int tolerate, bool ignoreEnds)
        {
            if (p1.X == p2.X)
            {
                int miny = mouse.Y - tolerate;
                int maxy = mouse.Y + tolerate;
                return Math.Abs(mouse.X - p1.X) < tolerate && ((miny < p1.Y && maxy > p2.Y) || (miny < p2.Y && maxy > p1.Y));
            }
            // The inflated bounding box limits the test to the segment's extent rather than the
            // whole infinite line.
            var r = GetRectangle(p1, p2, tolerate);
            if (!r.Contains(mouse))
                return false;

            // Distance to the line y = a·x + b is measured vertically: for p1 (0,0), p2 (100,50) a
            // is 0.5 and b is 0, so mouse (40,25) sits in the band 10..30 and hits.
            float a = (p2.Y - p1.Y) / (float)(p2.X - p1.X);
            float b = p1.Y - (a * p1.X);

            float down = a * mouse.X + b + tolerate;
            float up = a * mouse.X + b - tolerate;

            return mouse.Y < down && mouse.Y > up;
        }
        /// <summary>
        /// Normalizes two corners into a rectangle grown by tolerate on every side; (10,20) and
        /// (4,30) with tolerance 10 give x -6, y 10, width 26, height 30.
        /// </summary>
        private Rectangle GetRectangle(Point p1, Point p2, int tolerate)
        {
            int minx = Math.Min(p1.X, p2.X);
            int miny = Math.Min(p1.Y, p2.Y);
            int w = Math.Max(p1.X, p2.X) - minx;
            int h = Math.Max(p1.Y, p2.Y) - miny;
            return new Rectangle(minx - tolerate, miny - tolerate, w + 2 * tolerate, h + 2 * tolerate);
        }
        private double Distance(Point a, Point b)
        {
            return Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2));
        }

        /// <summary>
        /// The new bend is appended next to To and then the whole list is simplified, which can
        /// remove the bend just added.
        /// </summary>
        public void AddPoint(Point point)
        {
            m_data.MiddlePoints.Add(point);
            ClearAdditionalPoint_NoCallChanges();
            if (Container != null)
                Container.ConnectorMiddlePointsChanged(this);
        }
        public void ClearAdditionalPoint()
        {
            // Counts before and after so the container is notified only when a bend was actually
            // removed.
            var count = m_data.MiddlePoints.Count;
            ClearAdditionalPoint_NoCallChanges();
            if (count != m_data.MiddlePoints.Count && Container != null)
                Container.ConnectorMiddlePointsChanged(this);
        }
        /// <summary>
        /// Simplifies bends in place without notifying anyone; iterating from the end keeps
        /// remaining indices valid while removing.
        /// </summary>
        private void ClearAdditionalPoint_NoCallChanges()
        {
            if (m_data.MiddlePoints.Count == 0)
                return;

            const int tolerate = 10;
            const int tolerate2 = tolerate * 2;

            // Pass one walks from To toward From and drops each bend lying within a 20×20 box of
            // the next kept point; prev ends on the surviving bend nearest From.
            var prev = ToPoint;
            for (int i = m_data.MiddlePoints.Count - 1; i >= 0; i--)
            {
                var r = GetRectangle(prev, m_data.MiddlePoints[i], 0);
                if (r.Width < tolerate2 && r.Height < tolerate2)
                    m_data.MiddlePoints.RemoveAt(i);
                else
                    prev = m_data.MiddlePoints[i];
            }

            if (m_data.MiddlePoints.Count == 0)
                return;

            {
                // prev now holds the bend at index 0, which is dropped if it lies that close to
                // FromPoint.
                var r = GetRectangle(prev, FromPoint, 0);
                if (r.Width < tolerate2 && r.Height < tolerate2)
                    m_data.MiddlePoints.RemoveAt(0);
            }

            // Pass two drops each interior bend that lies within 10 px of the straight segment
            // between its kept neighbours, so it adds no visible corner.
            prev = ToPoint;
            for (int i = m_data.MiddlePoints.Count - 2; i >= 0; i--)
            {
                if (HitTest(prev, m_data.MiddlePoints[i], m_data.MiddlePoints[i + 1], tolerate, true))
                    m_data.MiddlePoints.RemoveAt(i + 1);
                else
                    prev = m_data.MiddlePoints[i + 1];
            }

            if (m_data.MiddlePoints.Count < 1)
                return;

            {
                // Checks the first bend against the segment from its kept successor, or from To
                // when it is the only bend, to From: with From (0,0), bend (50,2) and To (100,0),
                // the band is -10..10 around y 0, so the bend is removed.
                if (HitTest(prev, FromPoint, m_data.MiddlePoints[0], tolerate, true))
                    m_data.MiddlePoints.RemoveAt(0);
            }
        }

        public bool IsOk()
        {
            // A usable connection needs both handlers resolved and the From and To elements to
            // compare unequal.
            return FromHandler != null && ToHandler != null && To != From;
        }
        public void Draw(Graphics graphics)
        {
            if (FromHandler == null)
                return;

            Pen pen;
            Pen penArrow;

            if (IsSelected)
            {
                pen = s_penSellected;
                penArrow = s_penArrowSellected;
            }
            else
            {
                pen = s_pen;
                penArrow = s_penArrow;
            }

            var prev = FromPoint;
            // While the target handler is unresolved the line ends at the temporary mouse point.
            var end = ToHandler == null ? m_tmpMousePoint : ToPoint;

            if (DrawBeginArrow)
            {
                // The begin arrow points from the first bend, or from the end when there are no
                // bends, back onto FromPoint.
                var middle1 = m_data.MiddlePoints.Count == 0 ? end : m_data.MiddlePoints[0];
                DrawArrow(graphics, pen, Brushes.Silver, middle1, prev);
            }
            foreach (var middle in MiddlePoints)
            {
                if (IsSelected)
                    graphics.DrawEllipse(Pens.Black, middle.X - 2, middle.Y - 2, 5, 5);
                graphics.DrawLine(pen, prev, middle);
                prev = middle;
            }
            // Pulls the last segment's end 3 px back toward prev, so the line and the end arrow's
            // tip stop short of the end point.
            ClosePointsInLine(ref prev, ref end, 0, 3);
            graphics.DrawLine(pen, prev, end);

            if (DrawEndArrow)
                DrawArrow(graphics, pen, Brushes.Silver, prev, end);
        }
        /// <summary>
        /// Moves p1 forward by moveP1 and p2 back by moveP2 along the unit direction, truncating to
        /// whole pixels: p1 (0,0), p2 (10,0), moveP2 3 gives p2 (7,0). Coincident points are left
        /// unchanged.
        /// </summary>
        private void ClosePointsInLine(ref Point p1, ref Point p2, float moveP1, float moveP2)
        {
            var c = new PointF(p2.X - p1.X, p2.Y - p1.Y);
            var lenght = Length(c);
            if (lenght == 0.0)
                return;

            c = new PointF(c.X / lenght, c.Y / lenght);
            p1.X += (int)(c.X * moveP1);
            p1.Y += (int)(c.Y * moveP1);
            p2.X -= (int)(c.X * moveP2);
            p2.Y -= (int)(c.Y * moveP2);
        }
        public void DrawArrow(Graphics g, Pen pen, Brush brush, PointF p1, PointF p2)
        {
            PointF[] points = new PointF[3];
            points[0] = p2;
            var c = new PointF(p2.X - p1.X, p2.Y - p1.Y);
            // c rotated by 90 degrees, giving the direction across the shaft.
            var p = new PointF(-c.Y, c.X);
            var lenght = Length(c);
            if (lenght == 0.0f)
                return;

            // Scale factors applied to the unnormalized vectors: the head's half-width comes out
            // at 3.5 px and its length at 7 / (2·tan 0.35) ≈ 9.6 px, so the head's half-angle is
            // 0.35 rad.
            float widthByLenght = 7 / (2 * lenght);
            float headLenth = 7 / (2 * (float)Math.Tan(0.35f) * lenght);
            var p0 = new PointF(points[0].X + (-headLenth * c.X), points[0].Y + (-headLenth * c.Y));

            points[1] = new PointF(p0.X + widthByLenght * p.X, p0.Y + widthByLenght * p.Y);
            points[2] = new PointF(p0.X + (-widthByLenght * p.X), p0.Y + (-widthByLenght * p.Y));

            // The shaft stops at the head's base p0, then the triangle is filled and outlined.
            g.DrawLine(pen, p1, p0);
            g.FillPolygon(brush, points);
            g.DrawPolygon(pen, points);
        }
        public float Length(PointF point)
        {
            return (float)Math.Sqrt(point.X * point.X + point.Y * point.Y);
        }
        
        /// <summary>
        /// Goes through the handler setters, so each handler still pointing here is released and
        /// both endpoint IDs are cleared in the data.
        /// </summary>
        public void Dispose()
        {
            ToHandler = null;
            FromHandler = null;
        }

        public class PointsEnumerable : IEnumerable<Point>
        {
            private ElementConnector m_elementConnector;
            public PointsEnumerable(ElementConnector elementConnector)
            {
                m_elementConnector = elementConnector;
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
            /// <summary>
            /// Lazily yields FromPoint, the bends and ToPoint, reading the connector's current
            /// state each time it is enumerated.
            /// </summary>
            public IEnumerator<Point> GetEnumerator()
            {
                yield return m_elementConnector.FromPoint;

                foreach (var p in m_elementConnector.MiddlePoints)
                    yield return p;

                yield return m_elementConnector.ToPoint;
            }
        }
    }
}
