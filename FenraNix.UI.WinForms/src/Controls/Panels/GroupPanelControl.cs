/*
 * Paints a panel with a caption header strip above a framed body, and moves the child area below
 * that strip. Every appearance setter stores a backing field and calls Invalidate only when the
 * value actually changes, so OnPaint picks up the new state on the next repaint. DisplayRectangle
 * and GetPreferredSize both subtract or add HeadHeight and the one-pixel border. This keeps docked
 * children and auto-size in line with what OnPaint draws. Caption and Content forward to Text and
 * to the control collection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;

namespace FenraNix.UI.WinForms.Controls.Panels
{
    [DefaultEvent("Enter")]
    [Designer("System.Windows.Forms.Design.GroupBoxDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DefaultProperty("Text")]
    public class GroupPanelControl : Panel, IGroupPanelControl
    {
        private Color _backgroundColor = Color.Transparent;
        private Color _borderColor = Color.FromArgb(210, 210, 210);
        private Padding _padding = new Padding(1);
        private int _headHeight = 20;
        /// <summary>
        /// Color.Empty means no explicit header text color, so HeadFontColor falls back to
        /// ForeColor.
        /// </summary>
        private Color _headFontColor = Color.Empty;
        private Font _headFont = new Font("Verdana", 8.25f, FontStyle.Regular);
        private Color _headColorTop = Color.WhiteSmoke;
        private Color _headColorBottom = Color.WhiteSmoke;
        private bool _roundEdge = false;
        private bool _showBorder = true;
        /// <summary>
        /// Starts as StringAlignment.Near, the enum's zero value.
        /// </summary>
        private StringAlignment _headStringAlignment;
        private bool _fullHeaderWidth = true;
        /// <summary>
        /// Converted to a drawing color at paint time; an empty result draws no state stripe under
        /// the header.
        /// </summary>
        private UIColor _dataStateColor;
        private int fontHeight = -1;
        private Font cachedFont;

        public IControlVisualController VisualController { get; }

        /// <summary>
        /// Goes through the Text setter, so a caption change also triggers its repaint.
        /// </summary>
        public string Caption { get => Text; set => Text = value; }

        public object Content
        {
            get => Controls.GetContentFormControlCollection();
            set => Controls.SetContentFormControlCollection(value);
        }

        [Browsable(true)]
        public override string Text
        {
            get => base.Text;
            set
            {
                // The header text is drawn only in OnPaint, so a changed value must invalidate; an
                // equal value skips the repaint.
                if (Text != value)
                {
                    base.Text = value;
                    Invalidate();
                }
            }
        }

        public Color BorderColor
        {
            get => _borderColor;
            set
            {
                if (_borderColor != value)
                {
                    _borderColor = value;
                    Invalidate();
                }
            }
        }

        public Color BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    Invalidate();
                }
            }
        }

        [DefaultValue(20)]
        public int HeadHeight
        {
            get => _headHeight;
            set
            {
                if (_headHeight != value)
                {
                    _headHeight = value;
                    Invalidate();
                }
            }
        }

        public Font HeadFont
        {
            get => _headFont;
            set
            {
                // Compared by reference, so assigning a different Font instance with equal
                // settings still repaints.
                if (!ReferenceEquals(_headFont, value))
                {
                    _headFont = value;
                    Invalidate();
                }
            }
        }

        public Color HeadFontColor
        {
            // While no color has been assigned, the header follows ForeColor. Assigning
            // Color.Empty brings back that fallback.
            get => _headFontColor.IsEmpty ? ForeColor : _headFontColor;
            set
            {
                if (_headFontColor != value)
                {
                    _headFontColor = value;
                    Invalidate();
                }
            }
        }

        public Color HeadFillColorTop
        {
            get => _headColorTop;
            set
            {
                if (_headColorTop != value)
                {
                    _headColorTop = value;
                    Invalidate();
                }
            }
        }

        public Color HeadFillColorBottom
        {
            get => _headColorBottom;
            set
            {
                if (_headColorBottom != value)
                {
                    _headColorBottom = value;
                    Invalidate();
                }
            }
        }

        public StringAlignment HeadStringAlignment
        {
            get => _headStringAlignment;
            set
            {
                if (_headStringAlignment != value)
                {
                    _headStringAlignment = value;
                    Invalidate();
                }
            }
        }


        [DefaultValue(false)]
        public bool RoundEdge
        {
            get => _roundEdge;
            set
            {
                if (_roundEdge != value)
                {
                    _roundEdge = value;
                    Invalidate();
                }
            }
        }

        [DefaultValue(true)]
        public bool ShowBorder
        {
            get => _showBorder;
            set
            {
                if (_showBorder != value)
                {
                    _showBorder = value;
                    Invalidate();
                }
            }
        }

        [DefaultValue(true)]
        public bool FullHeaderWidth
        {
            get => _fullHeaderWidth;
            set
            {
                if (_fullHeaderWidth != value)
                {
                    _fullHeaderWidth = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// These attributes make AutoSize show in the property grid and be serialized by the
        /// designer; GetPreferredSize below supplies the header-aware size.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override bool AutoSize { get => base.AutoSize; set => base.AutoSize = value; }

        public UIColor DataStateColor
        {
            get => _dataStateColor;
            set
            {
                if (_dataStateColor != value)
                {
                    _dataStateColor = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// UserPaint, AllPaintingInWmPaint and double buffering let OnPaint draw the whole control
        /// without flicker. ResizeRedraw is needed because header width depends on Width.
        /// SupportsTransparentBackColor must be set before BackColor can be Transparent.
        /// </summary>
        public GroupPanelControl()
        {
            VisualController = new WinFormsControlInfo(this);
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            TabStop = false;
            BackColor = Color.Transparent;
        }

        private int GetStandardFontHeight()
        {
            if (fontHeight == -1)
            {
                fontHeight = Font.Height;
                cachedFont = Font;
            }
            else if (cachedFont != Font)
            {
                fontHeight = Font.Height;
                cachedFont = Font;
            }

            return fontHeight;
        }

        /// <summary>
        /// Layout area for children, placed below the header and inside padding and border.
        /// Example: ClientSize 200x100, Padding 1 on each side, HeadHeight 20, border shown gives
        /// X=2, Y=22, width 200-2-2=196, height 100-20-2-2=76. Width and height are clamped to 0 on
        /// tiny controls.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                var sz = ClientSize;
                var pd = Padding;

                return new Rectangle(
                    pd.Left + (ShowBorder ? 1 : 0),
                    HeadHeight + pd.Top + (ShowBorder ? 1 : 0),
                    Math.Max(sz.Width - pd.Horizontal - (ShowBorder ? 2 : 0), 0),
                    Math.Max(sz.Height - HeadHeight - pd.Vertical - (ShowBorder ? 2 : 0), 0));
            }
        }

        /// <summary>
        /// Adds the header and the two border pixels to the base preferred size, e.g. HeadHeight 20
        /// with border adds 22.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            var size = base.GetPreferredSize(proposedSize);
            size.Height += HeadHeight + (ShowBorder ? 2 : 0);
            return size;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var alignment = new StringFormat
            {
                Alignment = HeadStringAlignment,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            };

            // The tab is the measured caption width plus a 15 px margin, measured within the
            // control's width.
            var headWidth = (int)e.Graphics.MeasureString(Text, HeadFont, Width, alignment).Width + 15;

            // The header takes the whole width when FullHeaderWidth is set or when the caption
            // does not fit.
            if (headWidth > Width || FullHeaderWidth)
                headWidth = Width;

            var headRect = new Rectangle(0, 0, headWidth, HeadHeight);

            // Places a narrow tab. Example: Width 200, headWidth 80: Center shifts it by 60, Far
            // by 200-80-1=119. After that the text is centered inside the tab itself.
            if (!FullHeaderWidth && headWidth < Width)
            {
                if (HeadStringAlignment == StringAlignment.Center)
                    headRect.Offset((Width - headWidth) / 2, 0);
                else if (HeadStringAlignment == StringAlignment.Far)
                    headRect.Offset(Width - headWidth - 1, 0);

                alignment.Alignment = StringAlignment.Center;
            }

            // Without a border the caption is always left-aligned, overriding the choices above.
            if (!ShowBorder)
                alignment.Alignment = StringAlignment.Near;

            // Nothing of the header is drawn when HeadHeight or Width is zero.
            if (headRect.Width > 0 && headRect.Height > 0)
            {
                if (ShowBorder)
                {
                    // Fills the whole header strip in the parent's back color, so the area beside
                    // a narrow tab matches the parent.
                    if (Parent != null)
                    {
                        using (var brush = new SolidBrush(Parent.BackColor))
                        {
                            e.Graphics.FillRectangle(brush, new Rectangle(0, 0, Width, HeadHeight));
                        }
                    }

                    using (var path = new GraphicsPath(FillMode.Alternate))
                    {
                        // The polygon cuts 3 px chamfers at both top corners. Closing it back to
                        // the first point draws the bottom line.
                        if (RoundEdge)
                        {
                            //add headerPath with bottom line
                            path.AddPolygon(new[] {
                                new Point(headRect.Left, headRect.Bottom),
                                new Point(headRect.Left, headRect.Top + 3),
                                new Point(headRect.Left + 3, headRect.Top),
                                new Point(headRect.Right - 4, headRect.Top),
                                new Point(headRect.Right - 1, headRect.Top + 3),
                                new Point(headRect.Right - 1, headRect.Bottom)
                            });
                        }
                        else
                        {
                            // One pixel narrower so the outline drawn by DrawPath stays inside
                            // headRect.
                            path.AddRectangle(new Rectangle(headRect.X, headRect.Y, headRect.Width - 1, headRect.Height));
                        }
                        

                        using (var headBrush = new LinearGradientBrush(headRect, HeadFillColorTop, HeadFillColorBottom, LinearGradientMode.Vertical))
                        {
                            e.Graphics.FillPath(headBrush, path);
                        }

                        // The state stripe is 2 px tall along the header's bottom, inset 1 px on
                        // each side, and needs a header of at least 3x3. It is drawn before the
                        // outline so the border stays on top.
                        var c = WinFormsTypesConverter.ToColor(DataStateColor, Color.Empty);
                        if (!c.IsEmpty && headRect.Width >= 3 && headRect.Height >= 3)
                        {
                            using (var b = new SolidBrush(c))
                            {
                                e.Graphics.FillRectangle(b, new Rectangle(headRect.Left + 1, headRect.Bottom - 2, headRect.Width - 2, 2));
                            }
                        }

                        using (var pen = new Pen(BorderColor))
                        {
                            e.Graphics.DrawPath(pen, path);
                        }
                    }

                }

                // With a border, text is inset 5 px per side in HeadFont. Without one, it is inset
                // 1 px in a bold copy of the control Font. Either font is created per paint and
                // disposed by the using block.
                var padding = ShowBorder ? 5 : 1;
                var font = ShowBorder ? new Font(HeadFont, HeadFont.Style) : new Font(Font, FontStyle.Bold);
                using (font)
                using (var textBrush = new SolidBrush(HeadFontColor))
                {
                    e.Graphics.DrawString(Text, font, textBrush,
                        new RectangleF(headRect.X + padding, headRect.Y, headRect.Width - 2 * padding, headRect.Height), alignment);
                }
            }

            // Draw border panel
            if (ShowBorder)
            {
                // The frame's top edge lies on y = HeadHeight, the header's bottom edge. Width-1
                // and Height-HeadHeight-1 keep DrawRectangle inside the control.
                using (var bodyBrush = new SolidBrush(BackgroundColor))
                using (var framePen = new Pen(BorderColor))
                {
                    e.Graphics.FillRectangle(bodyBrush, 0, HeadHeight, Width - 1, Height - HeadHeight - 1);
                    e.Graphics.DrawRectangle(framePen, 0, HeadHeight, Width - 1, Height - HeadHeight - 1);
                }
            }

            alignment.Dispose();
        }
    }
}
