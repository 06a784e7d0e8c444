/*
 * Adapts a DevExpress docking header button to ICustomHeaderButton, hiding base members with new
 * ones that take platform-neutral values. Setting Image turns the value into a 16-pixel icon
 * tinted with Color, and the caption is shown only when no image comes out of that conversion.
 */
using System;
using System.Drawing;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms;

namespace FenraNix.UI.DevForms.Controls.Panels
{
    internal sealed class DvCustomHeaderButton : CustomHeaderButton, ICustomHeaderButton
    {
        private object _image;

        public new event EventHandler Click
        {
            add => base.Click += value;
            remove => base.Click -= value;
        }

        public new object Image
        {
            get => _image;
            set
            {
                // Assigning the same object again is ignored, so a later Color change does not
                // re-tint until a different image value is set.
                if (_image != value)
                {
                    _image = value;
                    // Color is read at this moment, so it should be set before Image.
                    base.Image = WinFormsTypesConverter.GetIconImage(value, UIIconSize.Size16, IconSizeSerachMode.Popular, WinFormsTypesConverter.ToColor(Color));
                    UseCaption = base.Image == null;
                }
            }
        }

        public object Icon
        {
            get => Image;
            set => Image = value;
        }

        public UIColor Color { get; set; }

        public new bool IsVisible
        {
            get => Visible;
            set => Visible = value;
        }

        public new bool IsEnabled
        {
            get => Enabled;
            set => Enabled = value;
        }

        public DvCustomHeaderButton() : base((string)null, (System.Drawing.Image)null, -1, HorizontalImageLocation.Default, ButtonStyle.PushButton, -1) { }

        /// <summary>
        /// Makes the base RaiseClick callable from elsewhere in the assembly, for example to
        /// trigger Click in code.
        /// </summary>
        internal new void RaiseClick() => base.RaiseClick();
    }
}
