using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Common
{
    /// <summary>
    /// A single-line text control that can be displayed like a link.
    /// </summary>
    /// <seealso cref="Label"/>
    /// <seealso cref="ITextControl"/>
    /// <seealso cref="IVisualControl"/>
    /// <seealso cref="IControl"/>
    /// <seealso cref="IControlWithLink" />
    public class TextControl : Label, ITextControl, IControlWithLink, IControlWithCaption
    {
        private UIColor _color;
        private UIFont _font;
        private bool _isLink;
        private System.Drawing.Font _linkFont;

        /// <summary>
        /// Represents the method that will handle the <see cref="IControlWithLink.LinkClicked" /> event emitted by the control.
        /// </summary>
        public event EventHandler LinkClicked;


        /// <summary>
        /// Contains control visual properties.
        /// </summary>
        public IControlVisualController VisualController { get; }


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
        /// The text shown (a [UIText] member's value).
        /// </summary>
        public string Caption
        {
            get { return Text; }
            set { Text = value; }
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
        /// Gets text foreground color.
        /// </summary>
        public UIColor Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    ForeColor = value.ToColor(ForeColor);
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Gets text font.
        /// </summary>
        public new UIFont Font
        {
            get { return _font; }
            set
            {
                if (_font != value)
                {
                    _font = value;
                    base.Font = value.ToFont(base.Font);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextControl"/> class.
        /// </summary>
        public TextControl()
        {
            VisualController = new WinFormsControlInfo(this);
            Padding = new Padding(0, 3, 0, 0);
            // As wide as its text (its line is shown whole).
            AutoSize = true;
        }


        private void RefreshLink()
        {
            ForeColor = IsLink && Color.IsDefault ? System.Drawing.Color.DodgerBlue : Color.ToColor(System.Drawing.Color.Empty);
            Cursor = IsLink ? Cursors.Hand : Cursors.Default;
        }

        private void SetLinkFont(FontStyle style)
        {
            var previousFont = _linkFont;
            _linkFont = new System.Drawing.Font(base.Font, style);
            base.Font = _linkFont;
            previousFont?.Dispose();
        }

        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                _linkFont?.Dispose();
                _linkFont = null;
            }
        }

        /// <summary>
        /// Raises the <see cref="Control.Click"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            if (IsLink)
                LinkClicked?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Raises the <see cref="Control.MouseEnter"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            if (IsLink)
            {
                if (Font.IsDefault)
                    SetLinkFont(FontStyle.Underline);
            }
        }
        /// <summary>
        /// Raises the <see cref="Control.MouseLeave"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (IsLink)
            {
                if (Font.IsDefault)
                    SetLinkFont(FontStyle.Regular);
            }
        }
    }
}
