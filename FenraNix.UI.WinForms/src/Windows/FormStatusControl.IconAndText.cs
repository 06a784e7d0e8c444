/*
 * Shows a status line with a top border, made of a left-aligned label that can wrap or show an
 * ellipsis, and an optional icon docked to the left. Setting Icon creates the icon box on first
 * use, sizes it and the label's minimum height to the icon, then recomputes the label's maximum
 * width. Every resize recomputes that width again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.WinForms.Controls.Panels;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Windows;

internal class FormStatusControl : FrameControl
{
    private readonly Label _text;
    private IconBoxControl? _image;

    public override string Text
    {
        get => _text.Text;
        set => _text.Text = value;
    }
    public Icon? Icon
    {
        get => _image?.Icon;
        set
        {
            if (Icon != value)
            {
                SuspendLayout();

                // The icon box is created on the first Icon assignment and afterwards only hidden
                // or shown.
                if (_image is null)
                {
                    _image = new IconBoxControl();
                    _image.Dock = DockStyle.Left;
                    Controls.Add(_image);
                }

                _image.Icon = value;
                _image.Visible = value is not null;

                if (value is null)
                {
                    _text.MinimumSize = new Size(0, 0);
                }
                else
                {
                    // The extra 6 pixels leave a gap between the icon and the text. The label's
                    // minimum height keeps it at least as tall as the icon.
                    _image.Size = new Size(value.Width + 6, value.Height);
                    _text.MinimumSize = new(0, value.Height);
                }

                ResumeLayout(false);

                RefreshTextSize();
            }
        }
    }

    public FormStatusControl()
    {
        SuspendLayout();

        AutoSize = true;
        Edges = FrameControlEdge.Top;
        Padding = new Padding(10, 4, 9, 4);

        _text = new Label();
        _text.Dock = DockStyle.Fill;
        _text.AutoSize = true;
        _text.AutoEllipsis = true;
        _text.TextAlign = ContentAlignment.MiddleLeft;
        Controls.Add(_text);

        ResumeLayout();
    }

    private void RefreshTextSize()
    {
        var imageWidth = Icon is null ? 0 : Icon.Width + 6;
        // Caps the label to the space beside the icon and at 70 pixels high. Example: width 300,
        // padding 10+9 and a 16-pixel icon give 300-19-22 = 259.
        _text.MaximumSize = new Size(Width - Padding.Horizontal - imageWidth, 70);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);

        RefreshTextSize();
    }

    private class IconBoxControl : Panel
    {
        private Icon? _icon;

        public Icon? Icon
        {
            get => _icon;
            set
            {
                if (_icon != value)
                    _icon = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The icon is drawn at its natural size, offset by the box's padding.
            if (Icon is not null)
                e.Graphics.DrawIcon(Icon, Padding.Left, Padding.Top);
        }
    }
}
