/*
 * Draws a panel whose selected sides each get a one-pixel line in BorderColor over a BackColor
 * fill. The Edges flags drive painting, preferred size and the content area together. The display
 * rectangle and preferred size each count one pixel per flagged side, so docked children sit
 * inside the lines. When Edges changes after the handle exists, the control runs layout again and
 * repaints. ShowBorder is a shortcut that turns all four sides on or off at once.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;

namespace FenraNix.UI.WinForms.Controls.Panels;

public partial class FrameControl : Panel, IFrameControl
{
    /// <summary>
    /// Side flags; a side is drawn only when its whole flag value is set in here.
    /// </summary>
    private FrameControlEdge _edges;
    private Color _borderColor;

    public override Rectangle DisplayRectangle
    {
        get
        {
            // Each flagged side takes one pixel from the client area. With all four sides on a
            // 100x50 base rectangle at 0,0, the result is 1,1,98,48.
            var top = CanDrawSite(FrameControlEdge.Top) ? 1 : 0;
            var bottom = CanDrawSite(FrameControlEdge.Bottom) ? 1 : 0;
            var left = CanDrawSite(FrameControlEdge.Left) ? 1 : 0;
            var right = CanDrawSite(FrameControlEdge.Right) ? 1 : 0;

            var rectangle = base.DisplayRectangle;
            rectangle.X += left;
            rectangle.Y += top;
            rectangle.Width -= (left + right);
            rectangle.Height -= (top + bottom);
            return rectangle;
        }
    }

    public object? Content
    {
        get => WinFormsTypesConverter.GetContentFormControlCollection(Controls);
        set => WinFormsTypesConverter.SetContentFormControlCollection(Controls, value);
    }

    public bool ShowBorder
    {
        get => Edges != 0;
        set
        {
            // Setting true selects all four sides; setting false clears them. An unchanged value
            // leaves a partial Edges selection as it is.
            if (ShowBorder != value)
                Edges = value ? FrameControlEdge.Top | FrameControlEdge.Bottom | FrameControlEdge.Left | FrameControlEdge.Right : FrameControlEdge.None;
        }
    }

    [DefaultValue(FrameControlEdge.All)]
    public FrameControlEdge Edges
    {
        get => _edges;
        set
        {
            if (_edges != value)
            {
                _edges = value;

                // A change in Edges alters DisplayRectangle, so children are laid out again before
                // the repaint. Before the handle exists, the first layout and paint pick up the
                // value.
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


    public FrameControl()
    {
        _borderColor = Color.Silver;
        _edges = FrameControlEdge.All;
        VisualController = new WinFormsControlInfo(this);

        // ResizeRedraw is needed because the right and bottom lines follow the current size and
        // would be left behind on a resize.
        SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
        // Adds one pixel per flagged side to the base size, matching what DisplayRectangle takes
        // away.
        var size = base.GetPreferredSize(proposedSize);

        if (CanDrawSite(FrameControlEdge.Top))
            size.Height += 1;
        if (CanDrawSite(FrameControlEdge.Bottom))
            size.Height += 1;
        if (CanDrawSite(FrameControlEdge.Left))
            size.Width += 1;
        if (CanDrawSite(FrameControlEdge.Right))
            size.Width += 1;

        return size;
    }
    protected override void OnPaint(PaintEventArgs e)
    {
        using var pen = new Pen(BorderColor);
        using var brush = new SolidBrush(BackColor);

        // Subtracting one puts Right and Bottom on the last visible pixel column and row, so a
        // 100-wide control draws its right line at x = 99.
        var rectangle = new Rectangle(0, 0, Width - 1, Height - 1);

        e.Graphics.FillRectangle(brush, rectangle);

        if (CanDrawSite(FrameControlEdge.Top))
            e.Graphics.DrawLine(pen, rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Top);
        if (CanDrawSite(FrameControlEdge.Bottom))
            e.Graphics.DrawLine(pen, rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Bottom);
        if (CanDrawSite(FrameControlEdge.Left))
            e.Graphics.DrawLine(pen, rectangle.Left, rectangle.Top, rectangle.Left, rectangle.Bottom);
        if (CanDrawSite(FrameControlEdge.Right))
            e.Graphics.DrawLine(pen, rectangle.Right, rectangle.Top, rectangle.Right, rectangle.Bottom);

        // The base call runs after the lines are drawn, so Paint handlers draw on top of the
        // frame.
        base.OnPaint(e);
    }


    private bool CanDrawSite(FrameControlEdge site)
    {
        // Compares against the whole flag, so a combined value only passes when every bit in it is
        // set.
        return (Edges & site) == site;
    }
}
