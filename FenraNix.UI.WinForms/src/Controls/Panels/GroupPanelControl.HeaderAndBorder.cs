/*
 * Paints a group panel with a caption header strip of HeadHeight pixels and a framed body below
 * it, and lays child controls out beneath the header. Each appearance property stores its value
 * and repaints only when the value changes. DisplayRectangle and GetPreferredSize both reserve the
 * header height plus one pixel per border side, so content never overlaps the header or frame.
 * With ShowBorder on, the caption sits in a gradient tab sized to its text, optionally with cut
 * corners and a coloured state strip. With ShowBorder off, only the caption text is drawn, in a
 * bold copy of the control font.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;

namespace FenraNix.UI.WinForms.Controls.Panels;

[DefaultEvent("Enter")]
[DefaultProperty("Text")]
[Designer("System.Windows.Forms.Design.GroupBoxDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
public partial class GroupPanelControl : Panel, IGroupPanelControl
{
    private Color _borderColor;
    private Color _backgroundColor;
    private Padding _padding;
    private int _headHeight;
    private Font _headFont;
    private Color _headFontColor;
    private Color _headColorTop;
    private Color _headColorBottom;
    private StringAlignment _headStringAlignment;
    private bool _roundEdge;
    private bool _showBorder;
    private bool _fullHeaderWidth;
    /// <summary>
    /// Converted to a Color only when painting; an empty result means no state strip is drawn.
    /// </summary>
    private UIColor? _dataStateColor;
    /// <summary>
    /// Cached font height; -1 means nothing has been measured yet.
    /// </summary>
    private int fontHeight;
    private Font? cachedFont;

    public string? Caption
    {
        get => Text;
        set => Text = value;
    }
    public object? Content
    {
        get => WinFormsTypesConverter.GetContentFormControlCollection(Controls);
        set => WinFormsTypesConverter.SetContentFormControlCollection(Controls, value);
    }

    [Browsable(true)]
    public override string? Text
    {
        get => base.Text;
        set
        {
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
            if (_headFont != value)
            {
                _headFont = value;
                Invalidate();
            }
        }
    }
    public Color HeadFontColor
    {
        // An empty colour means the caption follows ForeColor, so it keeps tracking later
        // ForeColor changes.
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
    [DefaultValue(false)]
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
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public override bool AutoSize
    {
        get => base.AutoSize;
        set => base.AutoSize = value;
    }
    public UIColor? DataStateColor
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


    public GroupPanelControl()
    {
        _backgroundColor = Color.Transparent;
        _borderColor = Color.FromArgb(210, 210, 210);
        _padding = new Padding(1);
        _headHeight = 20;
        _headFontColor = Color.Empty;
        _headFont = new Font("Verdana", 8.25f, FontStyle.Regular);
        _headColorTop = Color.WhiteSmoke;
        _headColorBottom = Color.WhiteSmoke;
        _showBorder = true;
        fontHeight = -1;
        VisualController = new WinFormsControlInfo(this);

        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);

        TabStop = false;
        BackColor = Color.Transparent;
    }

    private int GetStandardFontHeight()
    {
        // Measures Font.Height again only on the first call or when the Font instance differs from
        // the cached one. Otherwise the stored height is returned.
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

    public override Rectangle DisplayRectangle
    {
        get
        {
            // Example with a 200x100 client area, padding 3, HeadHeight 20 and a border: the
            // result is x 4, y 24, width 200-6-2 = 192, height 100-20-6-2 = 72. Math.Max keeps the
            // size at zero or above when the panel is smaller.
            var size = ClientSize;
            var padding = Padding;

            return new Rectangle(
                padding.Left + (ShowBorder ? 1 : 0),
                HeadHeight + padding.Top + (ShowBorder ? 1 : 0),
                Math.Max(size.Width - padding.Horizontal - (ShowBorder ? 2 : 0), 0),
                Math.Max(size.Height - HeadHeight - padding.Vertical - (ShowBorder ? 2 : 0), 0)
            );
        }
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
        var preferredSize = base.GetPreferredSize(proposedSize);
        // Adds the header height and the two border pixels on top of what the base panel asks for
        // its children.
        preferredSize.Height = preferredSize.Height + (HeadHeight + (ShowBorder ? 2 : 0));
        return preferredSize;
    }
    protected override void OnPaint(PaintEventArgs e)
    {
        using var stringFormat = new StringFormat();
        stringFormat.Alignment = HeadStringAlignment;
        stringFormat.LineAlignment = StringAlignment.Center;
        stringFormat.Trimming = StringTrimming.EllipsisCharacter;

        // The tab gets the measured caption width plus 15 pixels of room. Measuring is limited to
        // the control width.
        var idealWidth = (int)e.Graphics.MeasureString(Text, HeadFont, Width, stringFormat).Width + 15;

        // A caption wider than the control, or FullHeaderWidth, makes the tab span the whole
        // width.
        if (idealWidth > Width || FullHeaderWidth)
            idealWidth = Width;

        var rectangle = new Rectangle(0, 0, idealWidth, HeadHeight);

        // A narrower tab is moved by HeadStringAlignment. For Width 300 and a 100-wide tab, Center
        // shifts it by 100 and Far by 300-100-1 = 199. Text inside the moved tab is then centred.
        if (!FullHeaderWidth && idealWidth < Width)
        {
            if (HeadStringAlignment == StringAlignment.Center)
                rectangle.Offset((Width - idealWidth) / 2, 0);
            else if (HeadStringAlignment == StringAlignment.Far)
                rectangle.Offset(Width - idealWidth - 1, 0);

            stringFormat.Alignment = StringAlignment.Center;
        }

        // Without a border there is no tab to centre in, so the caption is left-aligned.
        if (!ShowBorder)
            stringFormat.Alignment = StringAlignment.Near;

        if (rectangle.Width > 0 && rectangle.Height > 0)
        {
            if (ShowBorder)
            {
                // Clears the whole header band with the parent's colour, so the area beside a
                // narrow tab shows the parent rather than stale pixels.
                if (Parent != null)
                    using (Brush BackColorBrush = new SolidBrush(Parent.BackColor))
                        e.Graphics.FillRectangle(BackColorBrush, new Rectangle(0, 0, Width, HeadHeight));

                using (var border = new GraphicsPath(FillMode.Alternate))
                {
                    // The round shape cuts each top corner by three pixels and leaves the bottom
                    // open on the body frame line.
                    if (RoundEdge)
                        border.AddPolygon(new[] {
                            new Point(rectangle.Left, rectangle.Bottom), new Point(rectangle.Left, rectangle.Top + 3),
                            new Point(rectangle.Left + 3, rectangle.Top),  new Point(rectangle.Right - 4, rectangle.Top),
                            new Point(rectangle.Right - 1, rectangle.Top + 3), new Point(rectangle.Right - 1, rectangle.Bottom)}
                        );
                    else
                        border.AddRectangle(new Rectangle(rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height));

                    // The vertical gradient runs from HeadFillColorTop to HeadFillColorBottom
                    // across the tab bounds.
                    using (var headBrush = new LinearGradientBrush(rectangle, HeadFillColorTop, HeadFillColorBottom, LinearGradientMode.Vertical))
                        e.Graphics.FillPath(headBrush, border);

                    var dataStateColor = WinFormsTypesConverter.ToColor(DataStateColor, Color.Empty);
                    // The state strip is two pixels high along the tab bottom, inset one pixel at
                    // each side. It needs a tab of at least 3x3 pixels.
                    if (!dataStateColor.IsEmpty && rectangle.Width >= 3 && rectangle.Height >= 3)
                    {
                        using var brush = new SolidBrush(dataStateColor);
                        e.Graphics.FillRectangle(brush, new Rectangle(rectangle.Left + 1, rectangle.Bottom - 2, rectangle.Width - 2, 2));
                    }

                    // The outline is drawn last so it stays on top of the fill and the state
                    // strip.
                    using (var borderPen = new Pen(BorderColor))
                        e.Graphics.DrawPath(borderPen, border);
                }
            }

            // The text is inset 5 pixels inside a bordered tab and 1 pixel otherwise, on both
            // sides.
            var padding = ShowBorder ? 5 : 1;
            // A new Font is built on every paint so that the single using block can dispose either
            // choice.
            var headFont = ShowBorder ? new Font(HeadFont, HeadFont.Style) : new(Font, FontStyle.Bold);
            using (headFont)
            {
                using var textBrush = new SolidBrush(HeadFontColor);
                e.Graphics.DrawString(Text, headFont, textBrush, new Rectangle(rectangle.X + padding, rectangle.Y, rectangle.Width - 2 * padding, rectangle.Height), stringFormat);
            }
        }

        // The body frame starts at HeadHeight, so its top line runs directly under the tab.
        // Width-1 and Height-1 keep the right and bottom lines inside the control.
        if (ShowBorder)
        {
            using var backgroundBrush = new SolidBrush(BackgroundColor);
            using var framePen = new Pen(BorderColor);
            e.Graphics.FillRectangle(backgroundBrush, 0, HeadHeight, Width - 1, Height - HeadHeight - 1);
            e.Graphics.DrawRectangle(framePen, 0, HeadHeight, Width - 1, Height - HeadHeight - 1);
        }
    }
}
