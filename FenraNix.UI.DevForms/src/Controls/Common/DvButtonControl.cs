/*
 * Adapts a DevExpress SimpleButton to the toolkit's button interface, mapping caption, visibility,
 * enablement, font and the Click event onto the WinForms members. Changes to the icon, caption or
 * icon-only mode go through DvButtonControlHelper, which reloads the image and repositions it.
 * Each of these setters skips that work when the value is unchanged. Sizing is also delegated to
 * the helper, and a resize reloads the image whenever its height no longer matches the helper's
 * preferred image size.
 */
using System;

using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Common
{
    public class DvButtonControl : SimpleButton, IButtonControl
    {
        private bool _imageOnly;
        private object _icon;
        private UIFont _font;

        public IControlVisualController VisualController { get; }

        public object Icon
        {
            get => _icon;
            set
            {
                // Both operands are typed object, so this is a reference comparison: assigning an
                // equal but distinct object still triggers a refresh.
                if (_icon != value)
                {
                    _icon = value;
                    DvButtonControlHelper.RefreshImage(this);
                    DvButtonControlHelper.RefreshImagaLocation(this);
                }
            }
        }
        public string Caption
        {
            get => Text;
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
                    // _font keeps the UIFont exactly as assigned, so the getter returns it; the
                    // WinForms font is converted from it, with the current base font also passed
                    // to the converter.
                    base.Font = WinFormsTypesConverter.ToFont(value, base.Font);
                }
            }
        }
        public override string Text
        {
            // With IconOnly on, Text and therefore Caption read as empty, while the stored
            // base.Text is kept for when icon-only mode is switched off.
            get => IconOnly ? string.Empty : base.Text;
            set
            {
                // Compares against base.Text rather than the overridden getter, so re-setting the
                // same caption while IconOnly is on is still treated as unchanged.
                if (base.Text != value)
                {
                    base.Text = value;
                    DvButtonControlHelper.RefreshImagaLocation(this);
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
                    _imageOnly = value;
                    DvButtonControlHelper.SetImageOnly(this, value);
                    DvButtonControlHelper.RefreshImagaLocation(this);
                }
            }
        }
        public bool IconOnTop { get; set; }

        public DvButtonControl()
        {
            DevFormsStyleController.Register(this);

            VisualController = new WinFormsControlInfo(this);

            DvButtonControlHelper.Initialize(this);
        }

        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
        {
            return DvButtonControlHelper.GetPreferredSize(this, proposedSize, base.GetPreferredSize);
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            // A size change that leaves the image height equal to the preferred size skips the
            // reload; otherwise the image is rebuilt before the base handler runs.
            if (Image != null && Image.Height != (int)DvButtonControlHelper.GetPreferredImageSize(this))
                DvButtonControlHelper.RefreshImage(this);

            base.OnSizeChanged(e);
        }

        /// <summary>
        /// The interface's Click event is forwarded to the control's own Click, so handlers added
        /// through IButton fire on normal WinForms clicks.
        /// </summary>
        event EventHandler IButton.Click { add => Click += value; remove => Click -= value; }
    }
}
