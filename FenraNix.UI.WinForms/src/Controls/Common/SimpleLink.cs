using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Common
{
    /// <summary>
    /// A small, single-line text control that looks like a borderless link, with an optional bordered highlight for emphasis.
    /// </summary>
    /// <seealso cref="LinkLabel" />
    /// <seealso cref="ILabelControl" />
    /// <seealso cref="IVisualControl" />
    /// <seealso cref="IControl" />
    /// <seealso cref="IControlWithLink" />
    public class SimpleLink : LinkLabel, ILabelControl, IControlWithLink
    {
        private string _text;
        private bool _isLink;
        private bool _showBorder;
        private UIColor _color;
        /// <summary>
        /// Represents the method that will handle the <see cref="IControlWithLink.LinkClicked" /> event emitted by the control.
        /// </summary>
        public event EventHandler LinkClicked;

        /// <summary>
        /// Contains control visual properties.
        /// </summary>
        public IControlVisualController VisualController { get; }


        /// <summary>
        /// Gets or sets text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public new string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    RefreshText(value);
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is a link.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this control is a link; otherwise, <c>false</c>.
        /// </value>
        public bool IsLink
        {
            get { return _isLink; }
            set
            {
                if (_isLink != value)
                {
                    _isLink = value;
                    RefreshLink();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is automatically resized.
        /// </summary>
        /// <value>
        /// Always <c>false</c> when a border is shown.
        /// </value>
        public override bool AutoSize
        {
            get { return !ShowBorder && base.AutoSize; }
            set { base.AutoSize = !ShowBorder && value; }
        }
        /// <summary>
        /// Gets or sets the horizontal text alignment.
        /// </summary>
        public UIAlignment HorizontalTextAlignment
        {
            get { return WinFormsTypesConverter.ToHorizontalAlignment(TextAlign); }
            set { TextAlign = WinFormsTypesConverter.ToContentAlignment(value, VerticalTextAlignment); }
        }
        /// <summary>
        /// Gets or sets the vertical text alignment.
        /// </summary>
        public UIAlignment VerticalTextAlignment
        {
            get { return WinFormsTypesConverter.ToVerticalAlignment(TextAlign); }
            set { TextAlign = WinFormsTypesConverter.ToContentAlignment(HorizontalTextAlignment, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a border is drawn around the control.
        /// </summary>
        /// <value>
        /// If <c>true</c> the control is drawn with a border and an editor background.
        /// </value>
        public bool ShowBorder
        {
            get { return _showBorder; }
            set
            {
                _showBorder = value;

                BackColor = value ? WinFormsPlatform.Instance?.DefaultEditorBackColor ?? Color.WhiteSmoke : Color.Empty;
            }
        }


        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        /// <returns>The link color when the control contains links; otherwise the foreground <see cref="T:System.Drawing.Color" /> of the control.</returns>
        public override Color ForeColor
        {
            get { return Links.Count == 0 ? base.ForeColor : LinkColor; }
            set { base.ForeColor = value; }
        }

        UIColor ILabelControl.Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    var color = value.ToColor(WinFormsPlatform.Instance?.DefaultFontColor ?? Color.Empty);
                    SetColor(color);
                    _color = value;
                }
            }
        }

        UIFont ILabelControl.Font
        {
            get { return UIFont.Default; }
            set { }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleLink"/> class.
        /// </summary>
        public SimpleLink()
        {
            var scaleFactor = this.GetScaleFactor();

            VisualController = new WinFormsControlInfo(this);

            AutoEllipsis = true;
            MinimumSize = new Size(0, (int)(21 * scaleFactor));
            Size = new Size((int)(100 * scaleFactor), (int)(21 * scaleFactor));
            ShowBorder = false;
            LinkBehavior = LinkBehavior.HoverUnderline;
            TabStop = false;
            Padding = new Padding(0, 3, 0, 4);
            base.Text = " ";
            SetColor(null);

            // Events
            base.LinkClicked += (s, e) =>
            {
                if (e.Button == MouseButtons.Left)
                    LinkClicked?.Invoke(s, e);
            }; // Emit IControlWithLink
        }


        private void RefreshText(string value)
        {
            if (string.IsNullOrEmpty(value))
                value = string.Empty;
            base.Text = string.IsNullOrEmpty(value) ? " " : value;
            RefreshLink();
        }
        private void RefreshLink()
        {
            // Link area
            if (!IsLink)
            {
                if (!LinkArea.IsEmpty)
                {
                    if (Parent != null)
                        Parent.SuspendLayout();
                    LinkArea = new LinkArea();
                    if (Parent != null)
                        Parent.ResumeLayout();
                }

                Padding = ShowBorder ? new Padding(1, 3, 1, 4) : new Padding(0, 3, 0, 4);
            }
            else
            {
                var text = base.Text;
                var valueText = Text;
                var length = valueText != null && text.StartsWith(valueText) ? valueText.Length : text.Length;

                if (LinkArea.Length != length)
                {
                    if (Parent != null)
                        Parent.SuspendLayout();
                    LinkArea = new LinkArea(0, length);
                    if (Parent != null)
                        Parent.ResumeLayout();
                }

                Padding = ShowBorder ? new Padding(1, 3, 1, 0) : new Padding(0, 3, 0, 0);
            }
        }

        /// <summary>
        /// Raises the <see cref="Control.Paint"/> event.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (ShowBorder)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Silver, 1, ButtonBorderStyle.Solid, Color.Silver, 1, ButtonBorderStyle.Solid, Color.Silver, 1, ButtonBorderStyle.Solid, Color.Silver, 1, ButtonBorderStyle.Solid);

        }
        /// <summary>
        /// Raises the <see cref="Control.FontChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnFontChanged(EventArgs e)
        {
            if (ShowBorder)
            {
                var height = (int)Font.GetHeight() + 8;
                if (Height != height)
                    Height = height;
            }

            base.OnFontChanged(e);
        }

        private void SetColor(Color? color)
        {
            if (color != null && !color.Value.IsEmpty)
            {
                ForeColor = color.Value;
                LinkColor = color.Value;
                ActiveLinkColor = color.Value;
                VisitedLinkColor = color.Value;
            }
            else
            {
                ForeColor = WinFormsPlatform.Instance?.DefaultFontColor ?? Color.Empty;
                LinkColor = Color.DodgerBlue;
                ActiveLinkColor = Color.DodgerBlue;
                VisitedLinkColor = Color.DodgerBlue;
            }
        }
    }
}
