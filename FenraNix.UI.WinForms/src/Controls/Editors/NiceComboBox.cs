/*
 * Draws a flat drop-down-only combo box itself. OnPaint fills the closed control, writes the
 * current text with ellipsis trimming, then adds a one-pixel border and a small arrow. The open
 * list is owner-drawn item by item, and its width is set to fit the longest item before opening.
 * Focus, resize and selection changes invalidate the control so the border colour and text are
 * repainted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls.Editors;

[ToolboxBitmap(typeof(ComboBox))]
public class NiceComboBox : ComboBox
{
    private static readonly int DropDownButtonWidth = 17;

    public NiceComboBox()
    {
        SetStyle(ControlStyles.UserPaint, true);
        SetStyle(ControlStyles.DoubleBuffer, true);

        DrawMode = DrawMode.OwnerDrawVariable;
        DropDownStyle = ComboBoxStyle.DropDownList;
        DropDownHeight = 400;
    }

    protected override void OnSelectedValueChanged(EventArgs e)
    {
        base.OnSelectedValueChanged(e);
        Invalidate();
    }
    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;

        using var greyPen = new Pen(Enabled ? BackColor : SystemColors.Control, 2);
        var rect = new Rectangle(2, 2, Width - 3, Height - 3);
        using (var backgroundBrush = new SolidBrush(Enabled ? BackColor : Color.FromArgb(240, 240, 240)))
            g.FillRectangle(backgroundBrush, rect);
        g.DrawRectangle(greyPen, rect);

        // Text stops before the 17-pixel arrow area and is drawn on one line, centred vertically
        // and trimmed with an ellipsis.
        rect.Width -= DropDownButtonWidth;
        using (var brush = new SolidBrush(ForeColor))
        {
            using var verticalAlignment = new StringFormat();
            verticalAlignment.LineAlignment = StringAlignment.Center;
            verticalAlignment.FormatFlags |= StringFormatFlags.NoWrap;
            verticalAlignment.Trimming = StringTrimming.EllipsisCharacter;
            g.DrawString(Text, Font, brush, rect, verticalAlignment);
        }

        PaintFlatControlBorder(this, g);
        PaintFlatDropDown(this, g);
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        var index = e.Index;
        if (index < 0 || index >= Items.Count)
            return;

        // Items are painted only while the list is open; the closed view comes entirely from
        // OnPaint.
        if (!DroppedDown)
            return;

        e.DrawBackground();
        using (Brush brush = new SolidBrush(e.ForeColor))
        {
            Rectangle r = default;
            r.X = e.Bounds.Left;
            // Centres a row of ItemHeight inside the bounds: bounds 20 high with ItemHeight 16 put
            // the row 2 pixels down.
            r.Y = e.Bounds.Top + (e.Bounds.Height - ItemHeight) / 2;
            r.Width = e.Bounds.Width;
            r.Height = ItemHeight;

            e.Graphics.DrawString(GetItemText(Items[e.Index]), Font, brush, r);
        }
        e.DrawFocusRectangle();
    }

    private void PaintFlatControlBorder(Control ctrl, Graphics g)
    {
        var rect = new Rectangle(0, 0, ctrl.Width, ctrl.Height);
        if (!ctrl.Focused || !ctrl.Enabled)
        {
            ControlPaint.DrawBorder(g, rect, Color.Silver, ButtonBorderStyle.Solid);
        }
        else
        {
            ControlPaint.DrawBorder(g, rect, Color.FromArgb(164, 201, 227), ButtonBorderStyle.Solid);
        }
    }
    private static void PaintFlatDropDown(Control ctrl, Graphics g)
    {
        // top holds the starting x and left the starting y. Four lines, each one pixel lower and
        // one pixel shorter at both ends, form a downward triangle. For width 100 and height 21
        // they run from x 86 to 93 at y 9 down to x 89 to 90 at y 12.
        var top = (ctrl.Width - DropDownButtonWidth) + 3;
        var match = 7;
        var left = (ctrl.Height / 2) - 1;
        for (var i = 0; i < 4; i++)
        {
            g.DrawLine(Pens.DimGray, (top + i), (left + i), (top + match) - i, left + i);
        }
    }

    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        Invalidate();
    }
    protected override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        Invalidate();
    }
    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        Invalidate();
    }

    protected override void OnDropDown(EventArgs e)
    {
        // Width is the longest item plus 20, no less than the control's width and no more than
        // 500. For example, 300 with Width 150 gives 320, and the 500 cap is applied last, so it
        // wins even when the control is wider.
        int maxWidth = Math.Min(Math.Max(GetDropDownWidth() + 20, Width), 500);
        DropDownWidth = maxWidth;
        base.OnDropDown(e);
    }
    private int GetDropDownWidth()
    {
        int maw = 0;

        // Loop through our strings to find the longest, calculated from the font of our control
        int temp = 0;
        foreach (var s in Items)
        {
            temp = TextRenderer.MeasureText(GetItemText(s), Font).Width;
            if (temp > maw)
                maw = temp;
        }

        return maw;
    }
}
