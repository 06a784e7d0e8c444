/*
 * Abstract base for shapes placed in a FlowchartContainer. Geometry, value and ID live in an
 * ElementData record, whose Type must match the element's runtime type. Mouse-over, focus, edit
 * mode and controller lookups are read from the owning Container, and selection and rectangle
 * changes are reported back to it, so Container must be set before most members are used.
 * Subclasses supply the outline through GetDrawPath and the connector handlers through
 * GetConnectors, which the filtering, nearest-handler and by-id helpers build on. Draw renders the
 * shape, its title, free connector handles while connecting, and corner resize squares.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Zalledor.Controls.Flowchart
{
    public abstract class Element
    {
        /// <summary>
        /// Backing record for Rectangle, Value and ID; only replaced through the Data setter, which
        /// checks its Type.
        /// </summary>
        private ElementData m_data;

        public FlowchartContainer Container { get; internal set; }

        /// <summary>
        /// Pixel tolerance for resize-edge hits and the side length of the drawn corner resize
        /// squares.
        /// </summary>
        private const int ResizeSpace = 6;

        public Rectangle Rectangle
        {
            get {
                // A non-positive width or height falls back to MinimumSize at the stored location,
                // e.g. stored (10,20,0,30) with a 50x50 minimum gives (10,20,50,50); the setter
                // stores the value unchanged.
                if (Data.Rectangle.Width <= 0 || Data.Rectangle.Height <= 0)
                    return new Rectangle(Location, MinimumSize);
                else return Data.Rectangle;
            }
            set
            {
                m_data.Rectangle = value;
            }
        }
        public Point Location { get { return Data.Rectangle.Location; } }
        public Size Size { get { return Data.Rectangle.Size; } }

        public Size MinimumSize { get; protected set; }
        public Size MaximumSize { get; protected set; }

        public virtual bool ConstWidthHeightRatio { get { return false; } }

        /// <summary>
        /// Resizing is offered only in edit mode when this element is the single selected item.
        /// </summary>
        public bool CanResize { get { return this.EditMode && this.Selected && this.Container.SelectedItemsCount == 1; } }

        public static Font Font { get; set; }
        public static StringFormat StringFormat { get; set; }

        public Color TopFillColor = Color.White;
        public Color BottomFillColor = Color.FromArgb(192, 255, 192);
        public float FillAngle = 45;

        public ElementState State
        {
            get
            {
                // Combines flags, so a selected element under the mouse yields MouseOn | Selected.
                ElementState state = ElementState.Normal;
                if (this.MouseOn) state |= ElementState.MouseOn;
                if (this.Selected) state |= ElementState.Selected;
                if (this.Focus) state |= ElementState.Focus;
                return state;
            }
        }
        public bool EditMode
        {
            get { return this.Container.EditMode; }
        }

        private bool m_selected;
        public bool Selected
        {
            get { return m_selected; }
            // The container is notified only on an actual change, so repeated assignments of the
            // same value are silent.
            set
            {
                if (m_selected != value)
                {
                    m_selected = value;
                    Container.ElementSelectChanged(this);
                }
            }
        }
        public bool MouseOn { get { return this.Container.MouseOnItem == this; } }
        public bool Focus
        {
            get { return this.Container.FocusItem == this; }
            set
            {
                // Invalidates the container only when focus really moves to or away from this
                // element.
                if (value && this.Container.FocusItem != this)
                {
                    this.Container.FocusItem = this;
                    this.Container.Invalidate();
                }
                else if (!value && this.Container.FocusItem == this)
                {
                    this.Container.FocusItem = null;
                    this.Container.Invalidate();
                }
            }
        }

        public Pen BorderPen;
        public Brush Brush;
        
        /// <summary>
        /// Resolved through the container's registry by the data's element type; null while the
        /// element has no container.
        /// </summary>
        public virtual ElementController Controller { get { return this.Container == null ? null : this.Container.Controllers.GetController(Data.Type); } }

        public virtual IElementData Data
        {
            get { return m_data; }
            set
            {
                // The data must be an ElementData whose Type equals this element's runtime type,
                // otherwise an InvalidCastException is thrown.
                if (value == null) throw new ArgumentNullException();

                ElementData data = value as ElementData;
                if (data == null) throw new InvalidCastException();
                if (!data.Type.Equals(this.GetType())) throw new InvalidCastException();

                m_data = data;
            }
        }
        public object Value { get { return Data.Value; } set { m_data.Value = value; } }
        public ElementID ID { get { return Data.ID; } internal set { m_data.ID = value; } }

        public Element()
        {
            // Data is created with this element's runtime type, so it passes the Data setter's
            // type check.
            m_data = new ElementData(this.GetType());

            Rectangle = new Rectangle(0, 0, 100, 100);
            BorderPen = Pens.Silver;
            Brush = Brushes.White;
            MinimumSize = new Size(50, 50);
        }
        /// <summary>
        /// Font and string format are shared by all elements; text is centered both ways inside the
        /// rectangle.
        /// </summary>
        static Element()
        {
            Font = new Font("Verdana", 7.5f, FontStyle.Regular);
            StringFormat = new StringFormat();
            StringFormat.Alignment = StringAlignment.Center;
            StringFormat.LineAlignment = StringAlignment.Center;
        }

        public bool HitTest(Rectangle rec)
        {
            return this.Rectangle.IntersectsWith(rec);
        }
        public bool HitTest(Point point)
        {
            return this.Rectangle.Contains(point);
        }
        /// <summary>
        /// Returns a direction per axis: -1 near the left/top edge, 1 near the right/bottom, 0
        /// otherwise, and (0,0) outside the rectangle. For (0,0,100,100) and point (97,3): right is
        /// within 6, top is within 6, giving (1,-1). Left and top are tested first, so they win
        /// when both edges are within range.
        /// </summary>
        public Point HitTestResizing(Point point)
        {
            int x = 0, y = 0;
            if (Rectangle.Contains(point))
            {
                if (Math.Abs(Rectangle.Left - point.X) <= ResizeSpace) x = -1;
                else if (Math.Abs(Rectangle.Right - point.X) <= ResizeSpace) x = 1;

                if (Math.Abs(Rectangle.Top - point.Y) <= ResizeSpace) y = -1;
                else if (Math.Abs(Rectangle.Bottom - point.Y) <= ResizeSpace) y = 1;
            }

            return new Point(x, y);
        }
        public bool HasNoIntersect()
        {
            return HasNoIntersect(this.Rectangle);
        }
        /// <summary>
        /// Tests the given rectangle against every other element in the container, so it can check
        /// a proposed position before moving there.
        /// </summary>
        public bool HasNoIntersect(Rectangle rec)
        {
            foreach (Element item in Container.Elements)
                if (item != this && item.HitTest(rec))
                    return false;

            return true;
        }

        public bool CanMoveOn(Point offset)
        {
            // Just suggest
            Rectangle rec = GetMovedRectangle(offset, false);
            return rec.Left >= 0 && rec.Top >= 0;
        }
        /// <summary>
        /// With correctIt, negative coordinates are clamped to zero per axis: (5,5) moved by
        /// (-10,3) gives (-5,8), corrected to (0,8); size is unchanged.
        /// </summary>
        public Rectangle GetMovedRectangle(Point offset, bool correctIt)
        {
            Rectangle rec = Rectangle;
            rec.Offset(offset);
            if (correctIt)
            {
                if (rec.Left < 0) rec.X = 0;
                if (rec.Top < 0) rec.Y = 0;
            }
            return rec;
        }
        /// <summary>
        /// The rectangle is updated before the container is told, then the additional points of
        /// each attached connector are cleared, and the layout is refreshed last.
        /// </summary>
        public void Move(Point offset)
        {
            Rectangle = GetMovedRectangle(offset, true);
            Container.ElementRectangleChanged(this);

            foreach (ElementConnectorHandler ech in GetConnectors())
                if(ech.Connector != null)
                    ech.Connector.ClearAdditionalPoint();

            Container.RefreshLayout();
        }

        /// <summary>
        /// Default has no connectors; the In/Out and Free helpers below all filter this sequence.
        /// </summary>
        public virtual IEnumerable<ElementConnectorHandler> GetConnectors() { return Enumerable.Empty<ElementConnectorHandler>(); }
        public IEnumerable<ElementConnectorHandler> GetInConnectors() { return GetConnectors(GetConnectors(), true, false); }
        public IEnumerable<ElementConnectorHandler> GetInFreeConnectors() { return GetConnectors(GetConnectors(), true, true); }
        public IEnumerable<ElementConnectorHandler> GetOutConnectors() { return GetConnectors(GetConnectors(), false, false); }
        public IEnumerable<ElementConnectorHandler> GetOutFreeConnectors() { return GetConnectors(GetConnectors(), false, true); }

        public ElementConnectorHandler GetFirstFreeInConnector(Point location) { return GetFirstFreeConnector(GetInFreeConnectors(), location); }
        public ElementConnectorHandler GetFirstOutFreeConnector(Point location) { return GetFirstFreeConnector(GetOutFreeConnectors(), location); }

        /// <summary>
        /// Picks the handler nearest to location by squared distance; on ties the earlier handler
        /// wins, and with a single candidate it is returned without measuring. Empty input gives
        /// null.
        /// </summary>
        private ElementConnectorHandler GetFirstFreeConnector(IEnumerable<ElementConnectorHandler> cons, Point location)
        {
            if (cons.Count() == 0) return null;

            ElementConnectorHandler result = cons.First();
            double resultDistance = double.PositiveInfinity;

            if (cons.Count() != 1)
                foreach (ElementConnectorHandler handler in cons)
                {
                    double distance = Math.Pow(location.X - handler.Location.X, 2) + Math.Pow(location.Y - handler.Location.Y, 2);
                    if (distance < resultDistance)
                    {
                        resultDistance = distance;
                        result = handler;
                    }
                }

            return result;
        }

        /// <summary>
        /// incs selects in-connectors (true) or out-connectors (false); free additionally keeps
        /// only handlers with no connector attached.
        /// </summary>
        private IEnumerable<ElementConnectorHandler> GetConnectors(IEnumerable<ElementConnectorHandler> cons, bool incs, bool free)
        {
            if (free)
                return cons.Where(h => h.IsInConnector == incs && h.Connector == null);
            else return cons.Where(h => h.IsInConnector == incs);
        }
        public virtual ElementConnectorHandler GetInConnectorById(string id) { return GetConnectorById(id, true); }
        public virtual ElementConnectorHandler GetOutConnectorById(string id) { return GetConnectorById(id, false); }

        private ElementConnectorHandler GetConnectorById(string id, bool inConnector)
        {
            IEnumerable<ElementConnectorHandler> cons = inConnector ? GetInConnectors() : GetOutConnectors();
            // A null or empty id means the first connector of that direction, or null if there are
            // none.
            if (String.IsNullOrEmpty(id))
                return cons.Count() > 0 ? cons.First() : null;

            foreach (ElementConnectorHandler con in cons)
                if (con.ID == id) return con;

            return null;
        }

        /// <summary>
        /// Hook for subclasses, empty by default.
        /// </summary>
        protected internal virtual void OnConnect(ElementConnectorHandler ech, Element connectedTo) { }

        protected virtual void Draw(Graphics graphics, Rectangle rec, bool vidmoMode, bool drawText)
        {
            // A new pen is created only for a selected element outside vidmoMode, and only that
            // pen is disposed afterwards; the shared Pens.Silver and BorderPen are left alone.
            bool ownPen = !vidmoMode && this.Selected;
            Pen borderPen = vidmoMode ? Pens.Silver : this.Selected ? new Pen(Color.FromArgb(0, 162, 232)) : this.BorderPen;
            using (GraphicsPath path = GetDrawPath(rec))
            using (Brush fillBrush = new LinearGradientBrush(rec, TopFillColor, BottomFillColor, FillAngle))
            {
                graphics.FillPath(fillBrush, path);
                graphics.DrawPath(borderPen, path);
            }
            if (ownPen) borderPen.Dispose();

            if (drawText)
                using (Brush textBrush = new SolidBrush(Color.FromArgb(60, 60, 60)))
                    graphics.DrawString(Controller.GetTitle(this.Data), Element.Font, textBrush, rec, Element.StringFormat);

            // In connect mode, out-handles are shown until a source handler is chosen, then
            // in-handles are shown on every element except the source; because of the else branch,
            // both are never drawn at once.
            bool drawOut = Container.ContainerMode == ContainerMode.ConnectElements && Container.m_addingConnector.FromHandler == null;
            bool drawIn = Container.ContainerMode == ContainerMode.ConnectElements && Container.m_addingConnector.ToHandler == null && this != Container.m_addingConnector.From;

            if (drawOut)
                foreach (ElementConnectorHandler handler in this.GetOutFreeConnectors())
                    handler.Draw(graphics);
            else if (drawIn)
                foreach (ElementConnectorHandler handler in this.GetInFreeConnectors())
                    handler.Draw(graphics);

            // Four ResizeSpace-sized squares mark the corners, matching the zones HitTestResizing
            // detects.
            if (this.CanResize)
            {
                Pen pen = Pens.Silver;

                graphics.DrawRectangle(pen, rec.Left, rec.Top, ResizeSpace, ResizeSpace);
                graphics.DrawRectangle(pen, rec.Right - ResizeSpace, rec.Top, ResizeSpace, ResizeSpace);
                graphics.DrawRectangle(pen, rec.Left, rec.Bottom - ResizeSpace, ResizeSpace, ResizeSpace);
                graphics.DrawRectangle(pen, rec.Right - ResizeSpace, rec.Bottom - ResizeSpace, ResizeSpace, ResizeSpace);
            }
        }
        public void Draw(Graphics graphics) { Draw(graphics, this.Rectangle, false, true); }
        /// <summary>
        /// Draws a preview at the offset without clamping, using vidmoMode so the border is always
        /// silver.
        /// </summary>
        public void DrawShift(Graphics graphics, Point offset) { Draw(graphics, GetMovedRectangle(offset, false), true, true); }

        /// <summary>
        /// Override to give the element its shape; the caller owns and disposes the returned path.
        /// </summary>
        public virtual GraphicsPath GetDrawPath(Rectangle rec)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(rec);
            return path;
        }
    }
}
