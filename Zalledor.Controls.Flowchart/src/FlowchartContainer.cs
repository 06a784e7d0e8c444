/*
 * Keeps the elements and connectors of a flowchart drawn on a WinForms control, turns mouse and
 * key input into edits, and reports changes through DataChanged. Input handlers convert screen
 * points to map coordinates with Zoom, then act on ContainerMode: a mouse-down picks the mode,
 * mouse-moves update a preview and grow the canvas, and a mouse-up commits moves, selections or
 * connector edits before returning to Normal. SuspendLayout and ResumeLayout wrap batches of edits
 * so that repaints and DataChanged are held back and raised once at the outermost resume. The Data
 * property exposes a live view for reading and rebuilds everything from a cloned FlowchartData
 * when set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Zalledor.Controls.Flowchart
{
    public class FlowchartContainer
    {
        /// <summary>
        /// Live view over the owning container: Elements and Connectors read through Owner on every
        /// enumeration, so later edits to the container show up here.
        /// </summary>
        private class FlowchartContainerData : IFlowchartData, ICloneable
        {
            public FlowchartContainer Owner { get; set; }
            public IEnumerable<IElementData> Elements => Owner.ElementsData;

            public IEnumerable<IElementConnectorData> Connectors => Owner.ConnectorsData;

            public IElementData GetElementDataByID(ElementID id)
            {
                var element = Owner.GetElementByID(id);
                return element == null ? null : element.Data;
            }

            /// <summary>
            /// Linear search returning the first connector whose two element IDs and two handle IDs
            /// all match, or null when none does.
            /// </summary>
            public IElementConnectorData GetConnector(ElementID from, string fromHandlerID, ElementID to, string toHandlerID)
            {
                foreach (var item in Connectors)
                {
                    if (item.From == from && item.To == to && item.FromHandleID == fromHandlerID && item.ToHandleID == toHandlerID)
                        return item;
                }
                return null;
            }

            object ICloneable.Clone()
            {
                return Clone();
            }

            /// <summary>
            /// Deep copy into a standalone FlowchartData, cloning each element and connector;
            /// elements are keyed by ID, so two elements with the same ID make Dictionary.Add
            /// throw.
            /// </summary>
            public FlowchartData Clone()
            {
                var result = new FlowchartData();

                foreach (var item in Elements)
                {
                    result.m_elements.Add(item.ID, (IElementData) item.Clone());
                }
                foreach (var item in Connectors)
                {
                    result.m_connectors.Add((IElementConnectorData) item.Clone());
                }
                return result;
            }
        }

        #region Fields

        /// <summary>
        /// When true, the mouse, double-click and key handlers return at once.
        /// </summary>
        bool m_suppressEvents;

        /// <summary>
        /// Suspension depth held as a non-positive count: SuspendLayout decrements and ResumeLayout
        /// increments, and only at zero do repaints and DataChanged go out directly.
        /// </summary>
        int m_invalidate;
        /// <summary>
        /// Set while suspended when a repaint was asked for, so the outermost ResumeLayout repaints
        /// once.
        /// </summary>
        bool m_needInvalidate;
        /// <summary>
        /// Set while suspended when data changed, so the outermost ResumeLayout raises DataChanged
        /// once.
        /// </summary>
        bool m_callDataChanged;
        /// <summary>
        /// Set while a dragged connector point moves so that each step does not raise a data
        /// change; the release raises one.
        /// </summary>
        bool m_ignoreMovingPointsEvent;

        /// <summary>
        /// Drag anchor in map coordinates; together with m_location it gives the move offset and
        /// the rubber-band rectangle.
        /// </summary>
        Point m_fromLocation;
        Point m_location;

        private Dictionary<ElementID, Element> m_elements = new Dictionary<ElementID, Element>();
        private List<ElementConnector> m_connectors = new List<ElementConnector>();
        /// <summary>
        /// Connectors whose both ends are selected when a move starts; they shift their points
        /// along with the elements.
        /// </summary>
        private List<ElementConnector> m_connectorsToMove = new List<ElementConnector>();
        private Element m_addingElement;
        private Element m_resizingElement;

        /// <summary>
        /// Per-axis direction of the grabbed resize handle, each component -1, 0 or 1 as compared
        /// in the resize code.
        /// </summary>
        private Point m_resizingDirection;

        internal ElementConnector m_addingConnector;
        private ContainerMode _containerMode;

        private float m_zoom = 1;

        private ElementsControllersCollection m_controllers = new ElementsControllersCollection();

        /// <summary>
        /// Elements queued by DeleteSeleted and taken out by CleanUp.
        /// </summary>
        private List<Element> m_elementsToRemove = new List<Element>();

        #endregion
        #region Constructor

        /// <summary>
        /// Owner is assigned before anything that may repaint, since Invalidate calls
        /// Owner.Invalidate; Zoom = 1 matches the field's start value, so it triggers no layout
        /// refresh.
        /// </summary>
        public FlowchartContainer(Control owner)
        {
            this.Controllers = new ElementsControllersCollection();

            this.Owner = owner;
            this.ContainerMode = ContainerMode.Normal;
            this.Width = MinWidth;
            this.Height = MinHeight;
            this.Zoom = 1;
            this.EditMode = true;
        }

        #endregion
        #region Properties

        public const int MinWidth = 200;
        public const int MinHeight = 200;

        /// <summary>
        /// Lazy query re-evaluated on each enumeration, so it always reflects current Selected
        /// flags.
        /// </summary>
        public int Count => m_elements.Count;
        public IEnumerable<Element> Elements => m_elements.Values;
        public IEnumerable<Element> SelectedItems => Elements.Where(i => i.Selected);
        public int SelectedItemsCount { get; private set; }
        public ElementConnector SelectedConnector { get; private set; }
        public Element MouseOnItem { get; private set; }

        public Element FocusItem { get; set; }
        public ContainerMode ContainerMode
        {
            get => _containerMode;
            // ContainerModeChanged fires only when the mode actually changes.
            private set
            {
                if (_containerMode != value)
                {
                    _containerMode = value;

                    if (ContainerModeChanged != null)
                        ContainerModeChanged(this, EventArgs.Empty);
                }
            }
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public float Zoom
        {
            get => m_zoom;
            // A new zoom recomputes the canvas size and repaints through RefreshLayout.
            set
            {
                if (m_zoom != value)
                {
                    m_zoom = value;
                    RefreshLayout();
                }
            }
        }
        public Control Owner { get; private set; }

        public bool EditMode { get; set; }

        /// <summary>
        /// Multi-selection is tied to edit mode: it is on exactly when EditMode is on.
        /// </summary>
        public bool MultiSelect => EditMode;

        public ElementsControllersCollection Controllers
        {
            get => m_controllers;
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                m_controllers = value;
            }
        }

        #endregion
        #region Data Properties

        public event EventHandler DataChanged;
        public event EventHandler DataInitalized;
        public event EventHandler ContainerModeChanged;

        public IFlowchartData Data
        {
            // Each read returns a fresh live view bound to this container.
            get => new FlowchartContainerData { Owner = this };
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                // Assigning this container's own view back is a no-op, so the Data property can be
                // read and written back without clearing.
                if (value is FlowchartContainerData fcdata && fcdata.Owner == this)
                    return;

                // Anything that is not a FlowchartData, including a view of another container, is
                // rejected here.
                if (!(value is FlowchartData data))
                    throw new InvalidCastException();

                // Rebuild runs suspended so the per-element and per-connector change notifications
                // collapse.
                SuspendLayout();
                Clear();
                // Items are cloned, so the container never shares data objects with the value
                // passed in.
                foreach (var item in value.Elements)
                    AddElement((IElementData)item.Clone());
                foreach (var item in value.Connectors)
                    AddConnector((IElementConnectorData)item.Clone());

                Invalidate();
                // Drops the change notifications queued during the rebuild; the explicit
                // DataChanged below replaces them.
                m_callDataChanged = false;
                ResumeLayout();

                RefreshLayout();

                ContainerMode = ContainerMode.Normal;
                if (DataChanged != null)
                    DataChanged(this, EventArgs.Empty);
                if (DataInitalized != null)
                    DataInitalized(this, EventArgs.Empty);
            }
        }
        public IEnumerable<IElementData> ElementsData => m_elements.Select(i => i.Value.Data);
        public IEnumerable<IElementConnectorData> ConnectorsData => m_connectors.Select(i => i.Data);

        #endregion
        #region Public Methods

        /// <summary>
        /// Elements are copied to a list first because RemoveElement deletes from the dictionary
        /// being enumerated; connectors are walked backwards because RemoveConnector shrinks the
        /// list.
        /// </summary>
        public void Clear()
        {
            var elements = new List<Element>();
            elements.AddRange(this.m_elements.Values);

            foreach (var item in elements)
            {
                RemoveElement(item);
            }

            for (int i = m_connectors.Count - 1; i >= 0; i--)
            {
                RemoveConnector(m_connectors[i]);
            }

            CleanUp();
        }
        /// <summary>
        /// Selected elements are queued instead of removed in the loop, because SelectedItems is a
        /// lazy query over the dictionary and removing while enumerating it would throw; CleanUp
        /// then removes them. A null SelectedConnector is ignored by RemoveConnector.
        /// </summary>
        public void DeleteSeleted()
        {
            if (SelectedItemsCount > 0 || SelectedConnector != null)
            {
                foreach (var item in SelectedItems)
                {
                    MarkToRemove(item);
                }
                RemoveConnector(SelectedConnector);
                CleanUp();
            }
        }

        #endregion
        #region Protected

        private void OnElemetAdd(Element data)
        {
            OnDataChanged();
        }
        private void OnElemetRemove(Element data)
        {
            OnDataChanged();
        }
        private void OnElementDataChanged(Element data)
        {
            OnDataChanged();
        }

        private void OnConnectorAdd(ElementConnector data)
        {
            OnDataChanged();
        }
        private void OnConnectorRemove(ElementConnector data)
        {
            OnDataChanged();
        }
        private void OnConnectorDataChanged(ElementConnector data)
        {
            OnDataChanged();
        }
        /// <summary>
        /// While suspended the event is deferred through m_callDataChanged; ResumeLayout raises it
        /// once the depth returns to zero.
        /// </summary>
        private void OnDataChanged()
        {
            if (m_invalidate == 0)
            {
                m_callDataChanged = false;
                if (DataChanged != null)
                    DataChanged(this, EventArgs.Empty);
            }
            else
                m_callDataChanged = true;
        }
        private void MarkToRemove(Element element)
        {
            m_elementsToRemove.Add(element);
        }

        #endregion
        #region Methods

        /// <summary>
        /// Returns null for a null ID or an ID not in the container instead of throwing.
        /// </summary>
        public Element GetElementByID(ElementID id)
        {
            if (id == null)
                return null;

            Element result;
            if (!m_elements.TryGetValue(id, out result))
                return null;

            return result;
        }
        /// <summary>
        /// Builds the element from the type recorded in the data, so that type needs a public
        /// parameterless constructor and must derive from Element.
        /// </summary>
        public void AddElement(IElementData ed)
        {
            var element = (Element)Activator.CreateInstance(ed.Type);
            element.Data = ed;

            AddElement(element);
        }
        public void AddElement(Element element)
        {
            element.Container = this;
            // Dictionary.Add throws on an ID already present.
            m_elements.Add(element.ID, element);

            ContainerMode = ContainerMode.Normal;

            OnElemetAdd(element);
        }
        /// <summary>
        /// Connectors attached to the element's handles are removed first, and the selection count
        /// is recounted from the remaining elements.
        /// </summary>
        public void RemoveElement(Element element)
        {
            if (element == null)
                return;

            foreach (var item in element.GetConnectors())
            {
                if (item.Connector != null)
                    RemoveConnector(item.Connector);
            }

            m_elements.Remove(element.ID);
            SelectedItemsCount = Elements.Where(i => i.Selected).Select(i => 1).Sum(i => i);
            element.Container = null;
            m_elements.Remove(element.ID);

            ContainerMode = ContainerMode.Normal;

            OnElemetRemove(element);
        }

        /// <summary>
        /// Resolves both elements and their handles by ID and adds nothing when an element or
        /// handle is missing or a handle already holds a connector, so stale or duplicate connector
        /// data is skipped.
        /// </summary>
        public void AddConnector(IElementConnectorData data)
        {
            var from = GetElementByID(data.From);
            var to = GetElementByID(data.To);
            if (from == null || to == null)
                return;

            var fromCon = from.GetOutConnectorById(data.FromHandleID);
            var toCon = to.GetInConnectorById(data.ToHandleID);
            if (fromCon == null || toCon == null || !fromCon.IsFree || !toCon.IsFree)
                return;

            var connector = new ElementConnector();
            connector.Container = this;
            connector.Data = data;
            // Both handles point at the new connector before it is registered.
            fromCon.Connector = connector;
            toCon.Connector = connector;

            AddConnector(connector);
        }
        /// <summary>
        /// The connector is registered and both ends are notified only when IsOk passes and it
        /// belongs to this container; DataChanged is raised only in that case.
        /// </summary>
        public void AddConnector(ElementConnector connector)
        {
            var fire = connector.IsOk() && connector.Container == this;
            if (connector.IsOk() && connector.Container == this)
            {
                m_connectors.Add(connector);
                connector.To.OnConnect(connector.ToHandler, connector.From);
                connector.From.OnConnect(connector.FromHandler, connector.To);
            }

            // Any connector being drawn is replaced by a fresh one, and the mode returns to
            // Normal.
            m_addingConnector = new ElementConnector();
            ContainerMode = ContainerMode.Normal;

            if (fire)
                OnConnectorAdd(connector);
        }
        /// <summary>
        /// Clears selection and drawing references to the connector and detaches both handlers;
        /// DataChanged is raised only if it belonged to this container.
        /// </summary>
        public void RemoveConnector(ElementConnector connector)
        {
            if (connector == null)
                return;

            var fire = connector.Container == this;

            if (connector == SelectedConnector)
                SelectedConnector = null;
            if (connector == m_addingConnector)
                m_addingConnector = null;

            connector.ToHandler = null;
            connector.FromHandler = null;

            m_connectors.Remove(connector);
            ContainerMode = ContainerMode.Normal;

            if (fire)
                OnConnectorRemove(connector);
        }

        /// <summary>
        /// Starts placing a new element: the preview is created with a fresh ID and the mode
        /// switches to AddElement. Anchoring at half the element's size makes the move offset the
        /// cursor minus that half; for a 100x40 element, anchor (50,20) and cursor (237,118) give
        /// (187,98), snapped to (180,90).
        /// </summary>
        public void AddElementMode(Type type, object value)
        {
            CleanUp();

            var element = (Element) Activator.CreateInstance(type);
            element.Container = this;
            element.ID = ElementID.Create(Data);
            element.Value = value;

            m_addingElement = element;
            m_fromLocation = new Point(m_addingElement.Size.Width / 2, m_addingElement.Size.Height / 2);
            m_location = m_fromLocation;

            ContainerMode = ContainerMode.AddElement;
        }
        /// <summary>
        /// Gives a new connector for the user to build; the first click picks its source handle.
        /// </summary>
        public void ConnectElementsMode()
        {
            m_addingConnector = new ElementConnector();
            m_addingConnector.Container = this;

            ContainerMode = ContainerMode.ConnectElements;
        }

        #endregion
        #region Misc Methods

        /// <summary>
        /// Applies queued removals, discards any element or connector preview, and resets the mode,
        /// all in one suspended batch.
        /// </summary>
        private void CleanUp()
        {
            SuspendLayout();

            foreach (var item in m_elementsToRemove)
                RemoveElement(item);

            if (m_addingElement != null)
            {
                m_addingElement.Container = null;
                m_addingElement = null;
            }

            if (m_addingConnector != null)
            {
                m_addingConnector.Dispose();
                m_addingConnector = null;
            }
            m_elementsToRemove.Clear();
            m_connectorsToMove.Clear();
            ContainerMode = ContainerMode.Normal;

            Invalidate();
            ResumeLayout();
        }

        /// <summary>
        /// Runs suspended so clearing the old selection and setting the new one repaint once.
        /// </summary>
        public void Select(Element element)
        {
            SuspendLayout();
            UnselectAll();
            if (element != null)
                element.Selected = true;
            ResumeLayout();
        }

        public void UnselectAll()
        {
            SuspendLayout();
            foreach (var item in Elements)
                item.Selected = false;
            if (SelectedConnector != null)
                SelectedConnector = null;
            ResumeLayout();
        }

        /// <summary>
        /// Converts control coordinates to map coordinates; at Zoom 2 the point (100,50) maps to
        /// (50,25).
        /// </summary>
        public Point TransformToMapCoordinates(Point point)
        {
            return new Point((int)(point.X / Zoom), (int)(point.Y / Zoom));
        }
        /// <summary>
        /// Snaps to the 10-unit grid by truncating toward zero: (37,42) becomes (30,40) and -23
        /// becomes -20.
        /// </summary>
        public Point GetToleratePoint(Point point)
        {
            var tolerate = 10;
            return new Point(point.X - point.X % tolerate, point.Y - point.Y % tolerate);
        }
        private Point GetMoveOffset(bool current)
        {
            return GetMoveOffset(current, true);
        }
        /// <summary>
        /// Offset from the drag anchor to the latest pointer position; the single-argument overload
        /// always snaps it to the grid.
        /// </summary>
        private Point GetMoveOffset(bool current, bool withTolerate)
        {
            var result = m_location;
            result.Offset(-m_fromLocation.X, -m_fromLocation.Y);

            if (!withTolerate)
                return result;

            return GetToleratePoint(result);
        }

        /// <summary>
        /// Walks elements in reverse enumeration order, so an element painted later, over earlier
        /// ones, wins the hit test.
        /// </summary>
        public Element GetFirstElementAt(Point point)
        {
            foreach (var item in Elements.Reverse())
            {
                if (item.HitTest(point))
                    return item;
            }
            return null;
        }
        public ElementConnector GetFirstConnectorAt(Point point)
        {
            foreach (var item in m_connectors)
            {
                if (item.HitTest(point))
                    return item;
            }
            return null;
        }
        private void SuspendLayout()
        {
            m_invalidate--;
        }
        private void ResumeLayout()
        {
            m_invalidate++;

            if (m_invalidate == 0)
            {
                if (m_needInvalidate)
                    Invalidate();
                if (m_callDataChanged)
                    OnDataChanged();
            }
        }

        /// <summary>
        /// Skipped while suspended. Otherwise the canvas is reset to the minimum size and grown to
        /// fit every element, so it can also shrink.
        /// </summary>
        public void RefreshLayout()
        {
            if (m_invalidate != 0)
                return;

            Width = MinWidth;
            Height = MinHeight;

            foreach (var item in Elements)
            {
                IncreseSizeIfNeede(item.Rectangle);
            }

            OnSizeChanged();
            Invalidate();
        }

        /// <summary>
        /// While suspended the request is only recorded in m_needInvalidate; at depth zero the
        /// owner repaints and the flag clears.
        /// </summary>
        internal void Invalidate()
        {
            if (m_invalidate == 0)
            {
                Owner.Invalidate();
            }
            m_needInvalidate = m_invalidate != 0;
        }

        /// <summary>
        /// Grows the canvas only, keeping a 10-unit margin: an element whose right edge is 350 with
        /// Width 200 sets Width to 360; returns whether either side grew.
        /// </summary>
        public bool IncreseSizeIfNeede(Rectangle rec)
        {
            bool resize = false;
            if (rec.Right + 10 > Width)
            {
                Width = rec.Right + 10;
                resize = true;
            }
            if (rec.Bottom + 10 > Height)
            {
                Height = rec.Bottom + 10;
                resize = true;
            }

            if (resize)
                OnSizeChanged();

            return resize;
        }
        public bool IncreseSizeIfNeede(Point p)
        {
            // Treats the point as a 5x5 box, so (400,300) needs Width at least 415 and Height at
            // least 315.
            return IncreseSizeIfNeede(new Rectangle(p.X, p.Y, 5, 5));
        }
        /// <summary>
        /// Sizes the owner control to the zoomed canvas but never smaller than its parent: Width
        /// 300 at Zoom 1.5 gives 450, raised to 600 in a 600-wide parent.
        /// </summary>
        private void OnSizeChanged()
        {
            var width = (int)(Width * Zoom);
            var height = (int)(Height * Zoom);

            if (Owner.Parent != null && Owner.Parent.Width > width)
                width = Owner.Parent.Width;
            if (Owner.Parent != null && Owner.Parent.Height > height)
                height = Owner.Parent.Height;

            Owner.Size = new Size(width, height);
        }

        #endregion
        #region Method Handlers

        internal void OnMouseDown(MouseEventArgs e)
        {
            if (m_suppressEvents)
                return;

            var point = TransformToMapCoordinates(e.Location);
            MouseOnItem = GetFirstElementAt(point);
            m_location = point;

            // Outside edit mode a click only selects the element under the pointer.
            if (!EditMode)
            {
                Select(MouseOnItem);
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                // A right click drops any element or connector being placed.
                if (ContainerMode == ContainerMode.ConnectElements || ContainerMode == ContainerMode.AddElement)
                {
                    CleanUp();
                    ContainerMode = ContainerMode.Normal;
                }
            }

            if (e.Button == MouseButtons.Left)
            {
                if (ContainerMode == ContainerMode.ConnectElements)
                {
                    // First click in connect mode picks a free outgoing handle; clicking empty
                    // space leaves the mode.
                    if (m_addingConnector.FromHandler == null)
                    {
                        if (MouseOnItem == null)
                        {
                            ContainerMode = ContainerMode.Normal;
                            return;
                        }
                        var hanlder = MouseOnItem.GetFirstOutFreeConnector(point);
                        if (hanlder != null)
                        {
                            m_addingConnector.FromHandler = hanlder;
                        }
                    }
                    else
                    {
                        // Later clicks on empty space add waypoints; a click on an element ends
                        // the connector at a free incoming handle when both elements' controllers
                        // accept the link.
                        if (MouseOnItem == null)
                            m_addingConnector.AddPoint(point);
                        else
                        {
                            var hanlder = MouseOnItem.GetFirstFreeInConnector(point);
                            if (hanlder != null && MouseOnItem.Controller.CanConnect(m_addingConnector.FromHandler, hanlder) && m_addingConnector.From.Controller.CanConnect(m_addingConnector.FromHandler, hanlder))
                            {
                                m_addingConnector.ToHandler = hanlder;
                                AddConnector(m_addingConnector);
                                // Connect mode restarts at once so the user can draw the next
                                // connector.
                                ConnectElementsMode();
                            }
                        }
                    }
                }
                else if (ContainerMode == ContainerMode.AddElement)
                {
                    var pos = GetMoveOffset(false);
                    // The preview is placed only where CanMoveOn allows; m_addingElement is
                    // cleared so CleanUp does not detach the placed element. The mode returns to
                    // Normal either way.
                    if (m_addingElement.CanMoveOn(pos))
                    {
                        m_addingElement.Move(GetMoveOffset(true));
                        AddElement(m_addingElement);
                        Select(m_addingElement);
                        m_addingElement = null;
                    }

                    ContainerMode = ContainerMode.Normal;
                }
                else if (MouseOnItem == null)
                {
                    // With Ctrl held, a click on empty space keeps the current selection and
                    // starts nothing.
                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        return;

                    UnselectAll();

                    // A hit connector gets its nearest point grabbed for dragging; otherwise a
                    // rubber-band selection starts at this point.
                    SelectedConnector = GetFirstConnectorAt(point);
                    if (SelectedConnector != null)
                    {
                        SelectedConnector.SelectPoint(point);
                        ContainerMode = ContainerMode.MoveingConnector;
                    }
                    else
                    {
                        m_fromLocation = point;
                        ContainerMode = ContainerMode.Selecting;
                    }
                }
                else
                {
                    // Resizing starts only when the element is already selected, resizable and
                    // grabbed on a handle; every other case becomes a move.
                    m_resizingDirection = MouseOnItem.HitTestResizing(point);
                    if (!MouseOnItem.Selected || !MouseOnItem.CanResize || m_resizingDirection == Point.Empty)
                    {
                        if (!MouseOnItem.Selected)
                        {
                            // Ctrl adds the element to the selection; without it the element
                            // becomes the only selected one.
                            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                                MouseOnItem.Selected = true;
                            else
                                Select(MouseOnItem);
                        }

                        m_fromLocation = point;
                        ContainerMode = ContainerMode.MoveingItems;
                        m_connectorsToMove.Clear();

                        // Only connectors with both ends selected move with the elements; the
                        // others follow their handles.
                        foreach (var item in m_connectors)
                        {
                            if (SelectedItems.Contains(item.From) && SelectedItems.Contains(item.To))
                                m_connectorsToMove.Add(item);
                        }
                    }
                    else
                    {
                        m_resizingElement = MouseOnItem;
                        m_fromLocation = point;
                        ContainerMode = ContainerMode.ResizingElement;
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (ContainerMode == ContainerMode.ConnectElements)
                {
                    RemoveConnector(m_addingConnector);
                }
                else if (ContainerMode == ContainerMode.AddElement)
                {
                    ContainerMode = ContainerMode.Normal;
                }
            }

            Invalidate();
        }
        internal void OnMouseUp(MouseEventArgs e)
        {
            if (m_suppressEvents)
                return;

            TransformToMapCoordinates(e.Location);

            if (ContainerMode == ContainerMode.ConnectElements || ContainerMode == ContainerMode.AddElement)
                return;

            // A right-button release cancels the move; any other release applies the snapped
            // offset to each selected element that accepts it and to the collected connectors, in
            // one suspended batch.
            if (ContainerMode == ContainerMode.MoveingItems)
            {
                if (e.Button != MouseButtons.Right)
                {
                    if (SelectedConnector != null)
                        SelectedConnector.ClearAdditionalPoint();

                    var pos = GetMoveOffset(false);

                    SuspendLayout();
                    foreach (var item in SelectedItems)
                    {
                        if (item.CanMoveOn(pos))
                            item.Move(pos);
                    }
                    foreach (var item in m_connectorsToMove)
                    {
                        item.MoveAllPoints(pos);
                    }
                    ResumeLayout();
                }

                CleanUp();
            }
            else if (ContainerMode == ContainerMode.Selecting)
            {
                // Elements hit by the rubber band are added to the selection, with a single
                // repaint on resume.
                SuspendLayout();
                var rec = GetRectangleFromPoints(m_fromLocation, m_location);
                foreach (var item in Elements)
                {
                    if (item.HitTest(rec))
                        item.Selected = true;
                }
                Invalidate();
                ResumeLayout();
            }
            else if (ContainerMode == ContainerMode.MoveingConnector)
            {
                // The drag ran with point events ignored, so the change is reported once here.
                SelectedConnector.ClearAdditionalPoint();
                ConnectorMiddlePointsChanged(SelectedConnector);
                Invalidate();
            }
            ContainerMode = ContainerMode.Normal;
        }
        internal void OnMouseMove(MouseEventArgs e)
        {
            if (m_suppressEvents)
                return;

            var point = TransformToMapCoordinates(e.Location);
            MouseOnItem = GetFirstElementAt(point);

            var prev = m_location;
            m_location = point;

            switch (ContainerMode)
            {
                case ContainerMode.AddElement:
                    {
                        // Grows the canvas so the preview at the current snapped offset stays
                        // inside it.
                        IncreseSizeIfNeede(m_addingElement.GetMovedRectangle(GetMoveOffset(true), false));
                        Invalidate();
                        break;
                    }
                case ContainerMode.MoveingItems:
                    {
                        m_location = point;
                        var pos = GetMoveOffset(true);
                        // An offset that snaps to zero needs no work; this also skips the cursor
                        // update below.
                        if (pos == Point.Empty)
                            return;

                        // The move is all-or-nothing: if any selected element or collected
                        // connector refuses the offset, m_location reverts to its previous value
                        // and the preview stays at the last valid position.
                        bool canMove = true;
                        foreach (var item in SelectedItems)
                        {
                            if (!item.CanMoveOn(pos))
                            {
                                canMove = false;
                                break;
                            }
                        }

                        foreach (var item in m_connectorsToMove)
                        {
                            if (!item.CanMoveAllPoints(pos))
                            {
                                canMove = false;
                                break;
                            }
                        }

                        if (canMove)
                        {
                            foreach (var item in SelectedItems)
                            {
                                IncreseSizeIfNeede(item.GetMovedRectangle(GetMoveOffset(true), false));
                            }
                        }
                        else
                            m_location = prev;
                        Invalidate();
                        break;
                    }
                case ContainerMode.MoveingConnector:
                    {
                        m_ignoreMovingPointsEvent = true;
                        SelectedConnector.MoveSelectedPoint(GetToleratePoint(point));
                        m_ignoreMovingPointsEvent = false;
                        IncreseSizeIfNeede(point);
                        Invalidate();
                        break;
                    }
                case ContainerMode.ConnectElements:
                    {
                        m_addingConnector.m_tmpMousePoint = point;
                        Invalidate();
                        break;
                    }
                case ContainerMode.Selecting:
                    {
                        Invalidate();
                        break;
                    }
                case ContainerMode.ResizingElement:
                    {
                        // arec and brec are the coordinates of the grabbed edges; on an axis with
                        // direction 0 they equal the pointer, so that axis's delta is 0 and it
                        // stays unchanged.
                        var rec = m_resizingElement.Rectangle;
                        var arec = point.X;
                        if (m_resizingDirection.X == -1)
                            arec = rec.Left;
                        else if (m_resizingDirection.X == 1)
                            arec = rec.Right;
                        var brec = point.Y;
                        if (m_resizingDirection.Y == -1)
                            brec = rec.Top;
                        else if (m_resizingDirection.Y == 1)
                            brec = rec.Bottom;

                        var da = arec - point.X;
                        var db = brec - point.Y;
                        // With a fixed width-to-height ratio, side handles are ignored and only
                        // corners resize.
                        if (m_resizingElement.ConstWidthHeightRatio)
                            if (m_resizingDirection.X == 0 || m_resizingDirection.Y == 0)
                                return;

                        // Left or top edges move with the pointer while the opposite edge stays;
                        // right or bottom edges change only the size. For rectangle
                        // (100,50,80,40), dragging the right edge to x 200 gives da -20 and
                        // (100,50,100,40); dragging the left edge to x 90 gives da 10 and
                        // (90,50,90,40).
                        rec = new Rectangle(m_resizingDirection.X == -1 ? da * m_resizingDirection.X + rec.Left : rec.Left, m_resizingDirection.Y == -1 ? db * m_resizingDirection.Y + rec.Top : rec.Top, (m_resizingDirection.X == 1 ? -da : -da * m_resizingDirection.X) + rec.Width,
                                            (m_resizingDirection.Y == 1 ? -db : -db * m_resizingDirection.Y) + rec.Height);

                        // A maximum of 0 means no upper bound; a dimension outside the limits
                        // keeps its previous position and size.
                        var validWidth = m_resizingElement.MinimumSize.Width <= rec.Size.Width && (m_resizingElement.MaximumSize.Width == 0 || !(m_resizingElement.MaximumSize.Width < rec.Size.Width));
                        var validHeight = m_resizingElement.MinimumSize.Height <= rec.Size.Height && (m_resizingElement.MaximumSize.Height == 0 || !(m_resizingElement.MaximumSize.Height < rec.Size.Height));

                        // Under a fixed ratio both dimensions change together or neither does.
                        if (m_resizingElement.ConstWidthHeightRatio)
                        {
                            validWidth &= validHeight;
                            validHeight = validWidth;
                        }

                        m_resizingElement.Rectangle = new Rectangle(validWidth ? rec.Left : m_resizingElement.Rectangle.Left, validHeight ? rec.Top : m_resizingElement.Rectangle.Top, validWidth ? rec.Width : m_resizingElement.Rectangle.Width, validHeight ? rec.Height : m_resizingElement.Rectangle.Height);
                        Invalidate();
                        break;
                    }
            }

            if (ContainerMode == ContainerMode.ConnectElements)
            {
                Owner.Cursor = Cursors.Cross;
            }
            else if (MouseOnItem != null)
            {
                // Cursor follows the resize handle: a side handle gives a horizontal or vertical
                // arrow; a corner whose directions multiply to -1, such as (1,-1) for the
                // top-right, gives SizeNESW, and other corners give SizeNWSE.
                if (MouseOnItem.CanResize)
                {
                    var hit = MouseOnItem.HitTestResizing(point);
                    if (hit == Point.Empty)
                        Owner.Cursor = Cursors.Hand;
                    else if (hit.X == 0 || hit.Y == 0)
                    {
                        if (hit.X != 0)
                            Owner.Cursor = Cursors.SizeWE;
                        else
                            Owner.Cursor = Cursors.SizeNS;
                    }
                    else
                        if (hit.X * hit.Y == -1)
                        Owner.Cursor = Cursors.SizeNESW;
                    else
                        Owner.Cursor = Cursors.SizeNWSE;
                }
                else
                    Owner.Cursor = Cursors.Hand;
            }
            else
                Owner.Cursor = Cursors.Arrow;
        }
        internal void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (m_suppressEvents)
                return;

            // Uses the element found by the last mouse-down or mouse-move, and hands its data to
            // its controller's details action.
            if (MouseOnItem != null)
            {
                ContainerMode = ContainerMode.Normal;
                MouseOnItem.Controller.OnDetails(MouseOnItem.Data);
            }
        }
        internal void OnKeyDown(Keys key)
        {
            if (m_suppressEvents)
                return;

            if (key == Keys.Delete)
                DeleteSeleted();
        }
        #endregion
        #region Notifications

        /// <summary>
        /// Keeps SelectedItemsCount in step incrementally each time an element reports a selection
        /// change.
        /// </summary>
        internal void ElementSelectChanged(Element element)
        {
            if (element.Selected)
                SelectedItemsCount++;
            else
                SelectedItemsCount--;
            Invalidate();
        }
        /// <summary>
        /// Rectangle changes of the element being placed are preview-only and raise no data change.
        /// </summary>
        internal void ElementRectangleChanged(Element element)
        {
            if (element != m_addingElement)
                OnElementDataChanged(element);
        }
        internal void ConnectorMiddlePointsChanged(ElementConnector connector)
        {
            if (!m_ignoreMovingPointsEvent && connector != m_addingConnector)
                OnConnectorDataChanged(connector);
        }

        #endregion
        #region Draw Methods

        private Rectangle GetRectangleFromPoints(Point a, Point b)
        {
            return new Rectangle(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
        }
        /// <summary>
        /// The graphics transform is replaced by the zoom scale, so drawing below uses map
        /// coordinates. ConnectPoint elements are painted after connectors so they stay on top,
        /// then the previews for the current mode, then the dotted rubber band.
        /// </summary>
        public void Draw(Graphics graphics)
        {
            using (var matrix = new System.Drawing.Drawing2D.Matrix())
            {
                matrix.Scale(Zoom, Zoom, System.Drawing.Drawing2D.MatrixOrder.Append);
                graphics.Transform = matrix;
            }

            foreach (var item in Elements)
                if (!(item is Elements.ConnectPoint))
                    item.Draw(graphics);

            foreach (var item in m_connectors)
            {
                item.Draw(graphics);
            }

            foreach (var item in Elements)
                if (item is Elements.ConnectPoint)
                    item.Draw(graphics);

            if (ContainerMode == ContainerMode.MoveingItems)
            {
                foreach (var item in SelectedItems)
                    item.DrawShift(graphics, GetMoveOffset(true));
            }
            else if (ContainerMode == ContainerMode.AddElement)
            {
                m_addingElement.DrawShift(graphics, GetMoveOffset(true));
            }
            else if (ContainerMode == ContainerMode.ConnectElements)
            {
                m_addingConnector.Draw(graphics);
                if (m_addingConnector.FromHandler != null)
                    m_addingConnector.FromHandler.Draw(graphics);
            }

            if (ContainerMode == ContainerMode.Selecting)
            {
                var rec = GetRectangleFromPoints(m_fromLocation, m_location);
                using (var pen = new Pen(Color.Silver))
                {
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    graphics.DrawRectangle(pen, rec);
                }
            }
        }

        #endregion
    }
}
