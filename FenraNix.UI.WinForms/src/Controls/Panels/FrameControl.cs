/*
 * A panel that paints a one-pixel border on any chosen mix of its four sides. It shrinks its
 * display rectangle and grows its preferred size by one pixel for each drawn side, so docked
 * children never cover the border. DisplayRectangle, GetPreferredSize and OnPaint all test sides
 * through CanDrawSite, and ShowBorder maps onto Edges. A nested UITypeEditor gives the property
 * grid a drop-down of four toggle buttons placed at the sides they stand for. The drop-down loads
 * the current flags, rebuilds its value on each toggle and hands the result back when it closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;

namespace FenraNix.UI.WinForms.Controls.Panels
{
    public class FrameControl : Panel, IFrameControl
    {
        public IControlVisualController VisualController { get; }

        /// <summary>
        /// Insets the base rectangle by one pixel per drawn side so child layout starts inside the
        /// border; for example, with only Top and Left drawn, a 100x50 panel gives X=1, Y=1,
        /// Width=99, Height=49.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                var t = CanDrawSite(FrameControlEdge.Top) ? 1 : 0;
                var b = CanDrawSite(FrameControlEdge.Bottom) ? 1 : 0;
                var l = CanDrawSite(FrameControlEdge.Left) ? 1 : 0;
                var r = CanDrawSite(FrameControlEdge.Right) ? 1 : 0;

                var rect = base.DisplayRectangle;
                rect.X += l;
                rect.Y += t;
                rect.Width -= l + r;
                rect.Height -= t + b;
                return rect;
            }
        }
        /// <summary>
        /// Passes straight through to the GetContentFormControlCollection and
        /// SetContentFormControlCollection helpers on Controls; this class adds no logic of its own
        /// here.
        /// </summary>
        public object Content
        {
            get => Controls.GetContentFormControlCollection();
            set => Controls.SetContentFormControlCollection(value);
        }
        /// <summary>
        /// True when any side is drawn. Setting true changes Edges only when no side is drawn, so a
        /// partial set such as Top|Left survives ShowBorder = true; setting false clears every
        /// side.
        /// </summary>
        public bool ShowBorder
        {
            get => Edges != FrameControlEdge.None;
            set
            {
                if (ShowBorder != value)
                    Edges = value ? FrameControlEdge.All : FrameControlEdge.None;
            }
        }

        [DefaultValue(FrameControlEdge.All)]
        public FrameControlEdge Edges
        {
            get => _edges;
            // Layout runs before the repaint because DisplayRectangle depends on the edges, so
            // docked children must shift by the changed pixel; before the handle exists both steps
            // are skipped and the first layout picks up the value.
            set
            {
                if (_edges != value)
                {
                    _edges = value;
                    if (IsHandleCreated)
                    {
                        PerformLayout();
                        Invalidate();
                    }
                }
            }
        }

        [DefaultValue(typeof(Color), "Silver")]
        public Color BorderColor
        {
            get => _borderColor;
            set
            {
                if (_borderColor != value)
                {
                    _borderColor = value;
                    if (IsHandleCreated)
                        Invalidate();
                }
            }
        }

        private Color _borderColor = Color.Silver;
        private FrameControlEdge _edges = FrameControlEdge.All;

        /// <summary>
        /// ResizeRedraw repaints the whole border on resize rather than only the exposed strip; the
        /// double-buffer flags reduce flicker, and SupportsTransparentBackColor lets BackColor
        /// carry alpha.
        /// </summary>
        public FrameControl()
        {
            VisualController = new WinFormsControlInfo(this);

            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// Adds the same one pixel per drawn side that DisplayRectangle removes, so autosized
        /// frames leave room for the border around their content.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            var size = base.GetPreferredSize(proposedSize);
            if (CanDrawSite(FrameControlEdge.Top))
                size.Height++;
            if (CanDrawSite(FrameControlEdge.Bottom))
                size.Height++;
            if (CanDrawSite(FrameControlEdge.Left))
                size.Width++;
            if (CanDrawSite(FrameControlEdge.Right))
                size.Width++;

            return size;
        }
        /// <summary>
        /// Coordinates stop at Width - 1 and Height - 1 because a one-pixel line at x = Width would
        /// fall outside the client area; the background is filled first so the lines land on top,
        /// and base.OnPaint runs last so Paint handlers draw over both.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (var border = new Pen(BorderColor))
            using (var back = new SolidBrush(BackColor))
            {
                var rect = new Rectangle(0, 0, Width - 1, Height - 1);
                e.Graphics.FillRectangle(back, rect);

                if (CanDrawSite(FrameControlEdge.Top))
                    e.Graphics.DrawLine(border, rect.Left, rect.Top, rect.Right, rect.Top);
                if (CanDrawSite(FrameControlEdge.Bottom))
                    e.Graphics.DrawLine(border, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                if (CanDrawSite(FrameControlEdge.Left))
                    e.Graphics.DrawLine(border, rect.Left, rect.Top, rect.Left, rect.Bottom);
                if (CanDrawSite(FrameControlEdge.Right))
                    e.Graphics.DrawLine(border, rect.Right, rect.Top, rect.Right, rect.Bottom);
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// True only when every bit of site is set in Edges, so a combined flag asks for all of
        /// those sides at once.
        /// </summary>
        private bool CanDrawSite(FrameControlEdge site)
        {
            return (Edges & site) == site;
        }
    }

    /// <summary>
    /// Property-grid drop-down editor for FrameControlEdge. The DirectionUI is built on first use
    /// and reused for later edits; DropDownControl blocks until the drop-down closes, then the
    /// value built from the toggles is read and End clears the per-edit state. Without a provider
    /// or editor service the value comes back unchanged.
    /// </summary>
    sealed class FrameControlEdgeEditor : UITypeEditor
    {
        private DirectionUI _directionUI;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (provider != null)
            {
                var edSrv = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSrv != null)
                {
                    if (_directionUI == null)
                        _directionUI = new DirectionUI(this);
                    _directionUI.Start(edSrv, value);
                    edSrv.DropDownControl(_directionUI);
                    value = _directionUI.Value;
                    _directionUI.End();
                }
            }

            return value;
        }
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Four toggle-style check boxes docked to the sides of a sunken container, each standing
        /// for the matching edge; Value starts as the edited value and is rebuilt from all four
        /// boxes on every click, so closing without a click returns the original.
        /// </summary>
        private class DirectionUI : Control
        {
            public object Value { get; private set; }

            private readonly ContainerPlaceholder m_container = new ContainerPlaceholder();
            private readonly CheckBox CB_Left = new DirectionEditorCheckBox() { Dock = DockStyle.Left, Size = new Size(20, 20), TabIndex = 2, TabStop = true, Text = " ", Appearance = Appearance.Button };
            private readonly CheckBox CB_Right = new DirectionEditorCheckBox() { Dock = DockStyle.Right, Size = new Size(20, 20), TabIndex = 4, TabStop = true, Text = " ", Appearance = Appearance.Button };
            private readonly CheckBox CB_Top = new DirectionEditorCheckBox() { Dock = DockStyle.Top, Size = new Size(20, 20), TabIndex = 1, TabStop = true, Text = " ", Appearance = Appearance.Button };
            private readonly CheckBox CB_Bottom = new DirectionEditorCheckBox() { Dock = DockStyle.Bottom, Size = new Size(20, 20), TabIndex = 5, TabStop = true, Text = " ", Appearance = Appearance.Button };

            private FrameControlEdgeEditor m_editor;
            private IWindowsFormsEditorService m_editorService;
            /// <summary>
            /// Arrow keys move focus only within the Top/Bottom pair or the Left/Right pair;
            /// m_tabOrder is the cycle used by Tab and by focus on open.
            /// </summary>
            private readonly CheckBox[] m_upDownOrder;
            private readonly CheckBox[] m_leftRightOrder;
            private readonly CheckBox[] m_tabOrder;

            public DirectionUI(FrameControlEdgeEditor editor)
            {
                m_editor = editor;
                m_upDownOrder = new CheckBox[] { CB_Top, CB_Bottom };
                m_leftRightOrder = new CheckBox[] { CB_Left, CB_Right };
                m_tabOrder = new CheckBox[] { CB_Top, CB_Left, CB_Right, CB_Bottom };
                InitializeComponent();
            }

            /// <summary>
            /// Sets a 94x116 frame filled by the container, wires every box to the shared click and
            /// key handlers, and adds the boxes in an order that decides which docked box claims
            /// the corners.
            /// </summary>
            private void InitializeComponent()
            {
                SetBounds(0, 0, 94, 116);
                BackColor = System.Drawing.SystemColors.Control;
                ForeColor = System.Drawing.SystemColors.ControlText;

                m_container.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                m_container.Location = new Point(2, 2);
                m_container.Size = new Size(90, 90);
                m_container.Dock = DockStyle.Fill;

                CB_Right.Click += OnClick;
                CB_Right.KeyDown += OnKeyDown;

                CB_Left.Click += OnClick;
                CB_Left.KeyDown += OnKeyDown;

                CB_Top.Click += OnClick;
                CB_Top.KeyDown += OnKeyDown;

                CB_Bottom.Click += OnClick;
                CB_Bottom.KeyDown += OnKeyDown;

                Controls.Clear();
                Controls.AddRange(new Control[] { m_container });

                m_container.Controls.Clear();
                m_container.Controls.AddRange(new Control[] { CB_Left, CB_Right, CB_Top, CB_Bottom });
            }
            /// <summary>
            /// Must run before each drop-down is shown: it keeps the editor service and loads each
            /// box from its flag; a value that is not a FrameControlEdge, null included, leaves all
            /// four unchecked.
            /// </summary>
            public void Start(IWindowsFormsEditorService editorService, object value)
            {
                m_editorService = editorService;
                Value = value;
                if (value is FrameControlEdge)
                {
                    var structure = (FrameControlEdge)value;
                    CB_Top.Checked = (structure & FrameControlEdge.Top) == FrameControlEdge.Top;
                    CB_Left.Checked = (structure & FrameControlEdge.Left) == FrameControlEdge.Left;
                    CB_Right.Checked = (structure & FrameControlEdge.Right) == FrameControlEdge.Right;
                    CB_Bottom.Checked = (structure & FrameControlEdge.Bottom) == FrameControlEdge.Bottom;
                }
                else
                {
                    CB_Top.Checked = false;
                    CB_Left.Checked = false;
                    CB_Right.Checked = false;
                    CB_Bottom.Checked = false;
                }
            }
            /// <summary>
            /// Drops the service and value so nothing from one edit carries into the next reuse.
            /// </summary>
            public void End()
            {
                m_editorService = null;
                Value = null;
            }

            private FrameControlEdge GetDirection()
            {
                var cf = FrameControlEdge.None;
                if (CB_Top.Checked)
                    cf |= FrameControlEdge.Top;
                if (CB_Left.Checked)
                    cf |= FrameControlEdge.Left;
                if (CB_Right.Checked)
                    cf |= FrameControlEdge.Right;
                if (CB_Bottom.Checked)
                    cf |= FrameControlEdge.Bottom;

                return cf;
            }

            /// <summary>
            /// Moves focus to the first checked box in the order Top, Left, Right, Bottom; with
            /// none checked, focus stays on this control.
            /// </summary>
            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);
                for (int i = 0; i < m_tabOrder.Length; i++)
                {
                    if (m_tabOrder[i].Checked)
                    {
                        m_tabOrder[i].Focus();
                        return;
                    }
                }
            }
            private void OnClick(object sender, EventArgs eventargs)
            {
                var direction = GetDirection();
                Value = direction;
            }
            /// <summary>
            /// Return goes through the box's click path, which toggles it and rewrites Value.
            /// Arrows clamp at the ends: Up on Top stays put, and an arrow from a box outside its
            /// pair, such as Up on Left, moves nothing. Tab wraps: Tab on Bottom (index 3) gives 4
            /// % 4 = 0, Top; Shift+Tab on Top gives -1 + 4 = 3, Bottom. Other keys return before
            /// Handled is set.
            /// </summary>
            private void OnKeyDown(object sender, KeyEventArgs e)
            {
                var key = e.KeyCode;
                Control toFocus = null;
                switch (key)
                {
                    case Keys.Return:
                        InvokeOnClick(sender as Control, EventArgs.Empty);
                        return;

                    case Keys.Up:
                    case Keys.Down:
                        {
                            var length = m_upDownOrder.Length - 1;
                            for (int i = 0; i <= length; i++)
                            {
                                if (m_upDownOrder[i] == sender)
                                {
                                    if (key == Keys.Up)
                                        toFocus = m_upDownOrder[Math.Max(i - 1, 0)];
                                    else
                                        toFocus = m_upDownOrder[Math.Min(i + 1, length)];

                                    break;
                                }
                            }
                        }
                        break;

                    case Keys.Left:
                    case Keys.Right:
                        {
                            var length = m_leftRightOrder.Length - 1;
                            for (int i = 0; i <= length; i++)
                            {
                                if (m_leftRightOrder[i] == sender)
                                {
                                    if (key == Keys.Left)
                                        toFocus = m_leftRightOrder[Math.Max(i - 1, 0)];
                                    else
                                        toFocus = m_leftRightOrder[Math.Min(i + 1, length)];

                                    break;
                                }
                            }
                        }
                        break;

                    case Keys.Tab:
                        {
                            for (int i = 0; i < m_tabOrder.Length; i++)
                            {
                                if (m_tabOrder[i] == sender)
                                {
                                    i += (e.Modifiers & Keys.Shift) == 0 ? 1 : -1;
                                    i = i < 0 ? i + m_tabOrder.Length : i % m_tabOrder.Length;
                                    toFocus = m_tabOrder[i];
                                    break;
                                }
                            }
                        }
                        break;

                    default:
                        return;
                }

                e.Handled = true;
                if (toFocus != null && !ReferenceEquals(toFocus, sender))
                    toFocus.Focus();
            }

            private void Teardown()
            {
                m_editorService.CloseDropDown();
            }

            /// <summary>
            /// Paints its whole client area as a pushed button, giving the sunken frame behind the
            /// boxes; TabStop is off so keyboard focus lands only on the boxes.
            /// </summary>
            private class ContainerPlaceholder : Control
            {
                protected override void OnPaint(PaintEventArgs e)
                {
                    var controlBounds = ClientRectangle;
                    ControlPaint.DrawButton(e.Graphics, controlBounds, ButtonState.Pushed);
                }

                public ContainerPlaceholder()
                {
                    BackColor = SystemColors.Control;
                    TabStop = false;
                }
            }
            /// <summary>
            /// ShowFocusCues is forced on so the focused box stays visible even when the form hides
            /// focus rectangles. IsInputKey claims Return and the arrow keys, which lie between
            /// Keys.Left and Keys.Down, so they reach OnKeyDown instead of being taken for dialog
            /// navigation.
            /// </summary>
            private class DirectionEditorCheckBox : CheckBox
            {
                protected override bool ShowFocusCues { get { return true; } }

                protected override bool IsInputKey(Keys keyData)
                {
                    return keyData == Keys.Return ||
                        keyData >= Keys.Left &&
                        keyData <= Keys.Down ||
                        base.IsInputKey(keyData);
                }
            }
        }
    }
}
