/*
 * A toggle button that exposes caption, icon, color, font and visibility through the check-button
 * interface and relies on DvButtonControlHelper for image building, placement and sizing. Setting
 * Icon, Text or IconOnly refreshes the image or its location through the helper, and resizing
 * rebuilds the image only when its height no longer matches the preferred icon size. Checking the
 * button swaps its back color to the skin highlight color.
 */
using System;
using System.Drawing;
using DevExpress.XtraEditors;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.DevForms.Controls.Common;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;
using FenraNix.UI.Drawing;

namespace FenraNix.UI.DevForms.Controls.Common
{
    public class DvCheckButtonControl : CheckButton, ICheckButtonControl
    {
        #region Fields

        private bool _imageOnly;
        private object _icon;
        private UIFont _font;

        #endregion
        #region Properties

        public IControlVisualController VisualController { get; }

        public object Icon
        {
            get => _icon;
            set
            {
                // The helper refresh runs only on a real change, so assigning the same icon does
                // no work.
                if (_icon != value)
                {
                    _icon = value;
                    this.RefreshImage();
                    this.RefreshImagaLocation();
                }
            }
        }

        public string Caption
        {
            get => base.Text;
            // Goes through the Text override so the image location is refreshed too.
            set => Text = value;
        }
        public UIColor Color { get; set; }
        public UIFont Font
        {
            get => _font;
            set
            {
                if (_font != value)
                {
                    _font = value;
                    // The current base font is passed to the conversion along with the new UIFont.
                    base.Font = WinFormsTypesConverter.ToFont(value, base.Font);
                }
            }
        }

        public override string Text
        {
            // Hiding the text in icon-only mode makes the helper treat the button as captionless
            // and center the image; Caption still returns the stored text through base.Text.
            get => IconOnly ? string.Empty : base.Text;
            set
            {
                if (base.Text != value)
                {
                    base.Text = value;
                    this.RefreshImagaLocation();
                }
            }
        }

        public bool IsVisible
        {
            get => Visible;
            set => Visible = value;
        }
        public bool IsEnabled
        {
            get => Enabled;
            set => Enabled = value;
        }

        public bool IconOnly
        {
            get => _imageOnly;
            set
            {
                if (_imageOnly != value)
                {
                    // Restyles and resizes before the image is repositioned.
                    _imageOnly = value;
                    this.SetImageOnly(value);
                    this.RefreshImagaLocation();
                }
            }
        }
        public bool IconOnTop { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// The interface events forward to the control's own events, so handlers attached through
        /// either are raised together.
        /// </summary>
        event EventHandler ICheckButton.CheckedChanged
        {
            add => this.CheckedChanged += value;
            remove => this.CheckedChanged -= value;
        }
        event EventHandler IButton.Click
        {
            add => this.Click += value;
            remove => this.Click -= value;
        }

        #endregion

        public DvCheckButtonControl()
        {
            // Initialize runs last so the helper applies its styling after registration and the
            // visual controller are set up.
            DevFormsStyleController.Register(this);
            VisualController = new WinFormsControlInfo(this);
            this.Initialize();
        }
        protected override void RaiseCheckedChanged()
        {
            base.RaiseCheckedChanged();
            // Unchecking resets the back color to Empty, which clears the highlight.
            Appearance.BackColor = Checked ? DvSkinReader.HighlightColor : System.Drawing.Color.Empty;
        }
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
        {
            // Passes the base implementation so the helper can use it for text-only buttons.
            return this.GetPreferredSize(proposedSize, p => base.GetPreferredSize(p));
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            // The image is rebuilt only when its height differs from the preferred icon size, so
            // resizes within the same size band cost nothing.
            if (this.Image != null && this.Image.Height != (int)this.GetPreferredImageSize())
                this.RefreshImage();
            base.OnSizeChanged(e);
        }
    }
}
