// Plain stand-in for DevExpress v19.2 WinForms (not served here): buttons, panels, forms and the
// split container of DevExpress.XtraEditors. They derive from the nearest WinForms control.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public enum FormBorderEffect { Default, None, Shadow, Glow }
    public enum SplitFixedPanel { None, Panel1, Panel2 }
    public enum SplitCollapsePanel { None, Panel1, Panel2 }

    public class SimpleButtonImageOptions
    {
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public Image Image { get; set; }
        public ImageLocation Location { get; set; }
    }

    /// <summary>A push button over a WinForms Button.</summary>
    public class SimpleButton : Button
    {
        private BorderStyles _buttonStyle;
        private ImageLocation _imageLocation;
        private Padding _padding;

        public SimpleButton()
        {
            Appearance.Changed += (s, e) => ApplyAppearance();
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// ImageOptions is only stored in this stub: its Image and Location never reach the Button,
        /// so no picture is drawn. The DevExpress SimpleButton does draw ImageOptions.Image next to
        /// its caption.
        /// </summary>
        public SimpleButtonImageOptions ImageOptions { get; } = new SimpleButtonImageOptions();
        public DefaultBoolean ShowFocusRectangle { get; set; }
        /// <summary>
        /// ImageToTextAlignment is only stored in this stub and does not move the image. Image
        /// placement here comes solely from the ImageLocation setter below.
        /// </summary>
        public ImageAlignToText ImageToTextAlignment { get; set; }

        /// <summary>
        /// The padding as set; the Button underneath gets only its left and right parts, as
        /// Mono's Button draws no caption once top and bottom padding leave its text less than a
        /// line of height (a 23 pixel button with Padding(1)).
        /// </summary>
        public new Padding Padding
        {
            get => _padding;
            set
            {
                _padding = value;
                base.Padding = new Padding(value.Left, 0, value.Right, 0);
            }
        }

        public BorderStyles ButtonStyle
        {
            get => _buttonStyle;
            set
            {
                _buttonStyle = value;
                FlatStyle = value == BorderStyles.UltraFlat || value == BorderStyles.NoBorder ? FlatStyle.Flat : FlatStyle.Standard;
                if (FlatStyle == FlatStyle.Flat) FlatAppearance.BorderSize = value == BorderStyles.NoBorder ? 0 : 1;
            }
        }

        public ImageLocation ImageLocation
        {
            get => _imageLocation;
            set
            {
                _imageLocation = value;
                switch (value)
                {
                    case ImageLocation.TopCenter: ImageAlign = ContentAlignment.TopCenter; TextImageRelation = TextImageRelation.ImageAboveText; break;
                    case ImageLocation.MiddleLeft: ImageAlign = ContentAlignment.MiddleLeft; TextImageRelation = TextImageRelation.ImageBeforeText; break;
                    case ImageLocation.MiddleRight: ImageAlign = ContentAlignment.MiddleRight; TextImageRelation = TextImageRelation.TextBeforeImage; break;
                    default: ImageAlign = ContentAlignment.MiddleCenter; TextImageRelation = TextImageRelation.Overlay; break;
                }
            }
        }

        protected override bool ShowFocusCues => ShowFocusRectangle != DefaultBoolean.False && base.ShowFocusCues;

        private void ApplyAppearance()
        {
            if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
            else if (BackColor != Color.Transparent) ResetBackColor();
            if (!Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
            if (Appearance.FontSizeDelta != 0 || Appearance.FontStyleDelta != FontStyle.Regular)
                Font = new Font((Parent?.Font ?? DefaultFont).FontFamily, Math.Max(1f, (Parent?.Font ?? DefaultFont).Size + Appearance.FontSizeDelta), Appearance.FontStyleDelta);
        }
    }

    /// <summary>A button that stays pressed: each click flips Checked.</summary>
    public class CheckButton : SimpleButton
    {
        private bool _checked;
        public event EventHandler CheckedChanged;
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                RaiseCheckedChanged();
            }
        }
        protected virtual void RaiseCheckedChanged() => CheckedChanged?.Invoke(this, EventArgs.Empty);
        protected override void OnClick(EventArgs e)
        {
            Checked = !Checked;
            base.OnClick(e);
        }
    }

    /// <summary>A panel with an appearance.</summary>
    public class XtraPanel : Panel
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>The control a popup container editor shows in its popup.</summary>
    public class PopupContainerControl : XtraPanel
    {
        /// <summary>The editor whose popup shows this control, while it shows it.</summary>
        public PopupBaseEdit OwnerEdit { get; set; }
    }

    public class PanelControl : XtraPanel
    {
        /// <summary>
        /// BorderStyle is only stored in this stub and draws no border. The DevExpress PanelControl
        /// paints its frame by this style.
        /// </summary>
        public BorderStyles BorderStyle { get; set; }
    }

    /// <summary>A form of the suite.</summary>
    public class XtraForm : Form
    {
        /// <summary>
        /// FormBorderEffect is only stored in this stub, so the form gets no shadow or glow.
        /// DevExpress's XtraForm draws the effect chosen here.
        /// </summary>
        public FormBorderEffect FormBorderEffect { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>A captioned group box with optional header buttons.</summary>
    public class GroupControl : GroupBox
    {
        private readonly FlowLayoutPanel _header = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Visible = false };
        private BorderStyles _borderStyle;

        public GroupControl()
        {
            CustomHeaderButtons = new BaseButtonCollection(this);
            CustomHeaderButtons.CollectionChanged += (s, e) => RefreshHeader();
            Controls.Add(_header);
        }

        public event BaseButtonEventHandler CustomButtonClick;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
        public BaseButtonCollection CustomHeaderButtons { get; }
        /// <summary>
        /// CustomHeaderButtonsLocation is only stored in this stub. The header buttons always sit
        /// in a strip docked at the top, laid out right to left. DevExpress places them by this
        /// setting.
        /// </summary>
        public GroupElementLocation CustomHeaderButtonsLocation { get; set; }
        public BorderStyles BorderStyle { get => _borderStyle; set { _borderStyle = value; FlatStyle = value == BorderStyles.NoBorder ? FlatStyle.Flat : FlatStyle.Standard; } }
        internal ButtonsPanel ButtonsPanel => CustomHeaderButtons.Panel;

        private void RefreshHeader()
        {
            _header.SuspendLayout();
            foreach (Control c in _header.Controls.Cast<Control>().ToList()) { _header.Controls.Remove(c); c.Dispose(); }
            CustomHeaderButtons.Panel.ViewInfo.Buttons.Clear();
            foreach (CustomHeaderButton b in CustomHeaderButtons)
            {
                var button = new Button
                {
                    Text = b.UseCaption ? b.Caption : "",
                    Image = b.Image,
                    AutoSize = true,
                    Visible = b.Visible,
                    Enabled = b.Enabled,
                    FlatStyle = FlatStyle.Flat,
                    TabStop = false,
                };
                var info = new BaseButtonInfo(b, button);
                button.Click += (s, e) => CustomButtonClick?.Invoke(this, new BaseButtonEventArgs(b));
                _header.Controls.Add(button);
                CustomHeaderButtons.Panel.ViewInfo.Buttons.Add(info);
            }
            _header.Visible = CustomHeaderButtons.Count > 0;
            _header.ResumeLayout();
        }

        internal void OnButtonChanged() => RefreshHeader();
    }

    /// <summary>One side of a split container.</summary>
    public class SplitGroupPanel : XtraPanel
    {
        public SplitGroupPanel(SplitContainerControl owner) { Owner = owner; }
        public SplitContainerControl Owner { get; }
        public int MinSize { get; set; }
    }

    /// <summary>Splitter size of a split container.</summary>
    public class SplitContainerViewInfo
    {
        public SplitContainerViewInfo(SplitContainerControl container) { Container = container; }
        public SplitContainerControl Container { get; }
        public int SplitterSize => GetSplitterSize();
        protected virtual int GetSplitterSize() => 5;
    }

    /// <summary>The range the splitter may take inside the container.</summary>
    public struct SplitRange
    {
        public SplitRange(int min, int max) { Min = min; Max = max; }
        public int Min { get; }
        public int Max { get; }
        public int CheckPosition(int position) => Max < Min ? position : Math.Min(Math.Max(position, Min), Max);
    }

    /// <summary>Two panels side by side (or one above the other) with a splitter between them.</summary>
    public class SplitContainerControl : XtraPanel
    {
        private readonly Control _splitter = new Control { Cursor = Cursors.VSplit, BackColor = SystemColors.ControlLight };
        private int _splitterPosition = 100;
        private bool _collapsed, _horizontal = true;
        private int? _dragOffset;

        public SplitContainerControl()
        {
            Panel1 = CreatePanel();
            Panel2 = CreatePanel();
            ViewInfo = CreateContainerInfo();
            Controls.Add(Panel1);
            Controls.Add(_splitter);
            Controls.Add(Panel2);
            _splitter.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left) _dragOffset = _horizontal ? e.X : e.Y; };
            _splitter.MouseMove += (s, e) =>
            {
                if (_dragOffset == null) return;
                var p = PointToClient(_splitter.PointToScreen(e.Location));
                SplitterPosition = (_horizontal ? p.X : p.Y) - _dragOffset.Value;
            };
            _splitter.MouseUp += (s, e) => _dragOffset = null;
            _splitter.DoubleClick += (s, e) => { if (CollapsePanel != SplitCollapsePanel.None) Collapsed = !Collapsed; };
        }

        public event EventHandler SplitterPositionChanged;
        public event EventHandler SplitGroupPanelCollapsed;

        public SplitGroupPanel Panel1 { get; }
        public SplitGroupPanel Panel2 { get; }
        public SplitContainerViewInfo ViewInfo { get; }
        /// <summary>
        /// FixedPanel is never read in this stub's layout. The splitter position always counts from
        /// the left or top, so Panel1 keeps its size on resize whatever is set. In DevExpress,
        /// Panel2 keeps its size when FixedPanel is Panel2.
        /// </summary>
        public SplitFixedPanel FixedPanel { get; set; } = SplitFixedPanel.Panel1;
        public SplitCollapsePanel CollapsePanel { get; set; }
        /// <summary>
        /// ShowSplitGlyph is only stored in this stub, and the splitter is a plain filled strip.
        /// DevExpress can draw a grip glyph on it.
        /// </summary>
        public DefaultBoolean ShowSplitGlyph { get; set; }
        public bool Horizontal { get => _horizontal; set { _horizontal = value; _splitter.Cursor = value ? Cursors.VSplit : Cursors.HSplit; PerformLayout(); } }

        public bool Collapsed
        {
            get => _collapsed;
            set
            {
                if (_collapsed == value) return;
                _collapsed = value;
                PerformLayout();
                SplitGroupPanelCollapsed?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SplitterPosition
        {
            get => _splitterPosition;
            set
            {
                var p = GetSplitRange().CheckPosition(value);
                if (_splitterPosition == p) return;
                _splitterPosition = p;
                PerformLayout();
                SplitterPositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public SplitRange GetSplitRange()
        {
            var total = _horizontal ? ClientSize.Width : ClientSize.Height;
            return new SplitRange(Panel1.MinSize, total - ViewInfo.SplitterSize - Panel2.MinSize);
        }

        protected virtual SplitGroupPanel CreatePanel() => new SplitGroupPanel(this);
        protected virtual SplitContainerViewInfo CreateContainerInfo() => new SplitContainerViewInfo(this);

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Panel1 == null || Panel2 == null) return;
            var r = DisplayRectangle;
            var size = ViewInfo.SplitterSize;
            var collapse1 = _collapsed && CollapsePanel == SplitCollapsePanel.Panel1;
            var collapse2 = _collapsed && CollapsePanel == SplitCollapsePanel.Panel2;
            var pos = collapse1 ? 0 : collapse2 ? (_horizontal ? r.Width : r.Height) - size : _splitterPosition;
            if (_horizontal)
            {
                // A collapsed panel keeps its size while hidden (Mono leaves one shown again from
                // no width unpainted).
                if (!collapse1)
                    Panel1.SetBounds(r.X, r.Y, Math.Max(0, pos), r.Height);
                _splitter.SetBounds(r.X + pos, r.Y, size, r.Height);
                Panel2.SetBounds(r.X + pos + size, r.Y, Math.Max(0, r.Width - pos - size), r.Height);
            }
            else
            {
                Panel1.SetBounds(r.X, r.Y, r.Width, Math.Max(0, pos));
                _splitter.SetBounds(r.X, r.Y + pos, r.Width, size);
                Panel2.SetBounds(r.X, r.Y + pos + size, r.Width, Math.Max(0, r.Height - pos - size));
            }
            Panel1.Visible = !collapse1;
            Panel2.Visible = !collapse2;
        }
    }
}

namespace DevExpress.XtraWaitForm
{
    /// <summary>A wait indicator: an optional caption and description over a marquee bar.</summary>
    public class ProgressPanel : Panel
    {
        private readonly Label _caption = new Label { Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleCenter, Text = "Please Wait" };
        private readonly Label _description = new Label { Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleCenter, Text = "Loading ..." };
        private readonly ProgressBar _bar = new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Top, Height = 8 };

        public ProgressPanel()
        {
            Controls.Add(_bar);
            Controls.Add(_description);
            Controls.Add(_caption);
        }

        public bool ShowCaption { get => _caption.Visible; set => _caption.Visible = value; }
        public bool ShowDescription { get => _description.Visible; set => _description.Visible = value; }
        public string Caption { get => _caption.Text; set => _caption.Text = value; }
        public string Description { get => _description.Text; set => _description.Text = value; }
        /// <summary>
        /// WaitAnimationType is only stored in this stub, which always shows a marquee progress
        /// bar. The DevExpress ProgressPanel draws the chosen wait animation.
        /// </summary>
        public DevExpress.Utils.Animation.WaitingAnimatorType WaitAnimationType { get; set; }
        /// <summary>
        /// ContentAlignment is never applied in this stub: caption and description stay centred and
        /// docked at the top. The DevExpress ProgressPanel positions its content by this value.
        /// </summary>
        public ContentAlignment ContentAlignment { get; set; } = ContentAlignment.MiddleLeft;
        protected virtual bool UseBaseBackColor => true;
    }
}
