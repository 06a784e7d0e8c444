/*
 * Shows a status label with an optional icon docked to its left in an auto-sizing, top-edged
 * panel. Setting Icon creates the icon box on first use and ties the label's minimum height to the
 * icon. RefreshTextSize limits the label to the panel width minus padding and icon, with a height
 * of at most 70 px, on each icon change and resize.
 */
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.WinForms.Controls.Panels;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Windows
{
    internal class FormStatusControl : FrameControl
    {
        private IconBoxControl _image;
        private readonly Label _text;

        public override string Text
        {
            get => _text.Text;
            set => _text.Text = value;
        }
        public Icon Icon
        {
            get => _image?.Icon;
            set
            {
                // The comparison is by reference, so an equal but distinct Icon object still
                // rebuilds.
                if (Icon != value)
                {
                    SuspendLayout();
                    if (_image == null)
                    {
                        // Added after the fill-docked label, so it is docked first and the label
                        // fills what remains.
                        _image = new IconBoxControl() { Dock = DockStyle.Left };
                        Controls.Add(_image);
                    }
                    _image.Icon = value;
                    _image.Visible = value != null;
                    if (value == null)
                        _text.MinimumSize = new Size(0, 0);
                    else
                    {
                        // The extra 6 px is a gap before the text; RefreshTextSize subtracts the
                        // same amount.
                        _image.Size = new Size(value.Width + 6, value.Height);
                        _text.MinimumSize = new Size(0, value.Height);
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
            int imgw;
            var icon = Icon;
            if (icon == null)
                imgw = 0;
            else
                imgw = icon.Width + 6;
            // Example: width 300, padding 10+9 and a 16 px icon give a maximum size of 259 by 70.
            _text.MaximumSize = new Size(Width - Padding.Horizontal - imgw, 70);
        }
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            RefreshTextSize();
        }


        /// <summary>
        /// A panel that paints its icon at its padding offset.
        /// </summary>
        private class IconBoxControl : Panel
        {
            private Icon _icon;

            public Icon Icon
            {
                get => _icon;
                set
                {
                    if (_icon != value)
                    {
                        _icon = value;
                    }
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (Icon != null)
                    e.Graphics.DrawIcon(Icon, Padding.Left, Padding.Top);
            }
        }
    }
}
