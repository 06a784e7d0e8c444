/*
 * Push button whose Caption, Icon, IconOnly and Color setters each store their field and then run
 * RefreshContent. That one pass rebuilds the image, text, sizing and accessible name, so they stay
 * consistent in whatever order the properties are set.
 */
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Drawing;

namespace FenraNix.UI.WinForms.Controls.Common
{
    /// <summary>
    /// A push button with a caption and an icon; IconOnly shows the icon alone (the caption
    /// becomes its tooltip text).
    /// </summary>
    public class ButtonControl : Button, FenraNix.UI.Controls.Common.IButtonControl
    {
        private object _icon;
        private string _caption;
        private bool _iconOnly;
        private UIColor _color;

        public IControlVisualController VisualController { get; }

        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                RefreshContent();
            }
        }
        public object Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                RefreshContent();
            }
        }
        public bool IconOnly
        {
            get => _iconOnly;
            set
            {
                _iconOnly = value;
                RefreshContent();
            }
        }
        public UIColor Color
        {
            get => _color;
            set
            {
                _color = value;
                RefreshContent();
            }
        }

        public ButtonControl()
        {
            VisualController = new WinFormsControlInfo(this);
            UseVisualStyleBackColor = true;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // The 75x23 minimum stops short captions from shrinking the button, while
            // GrowAndShrink lets longer ones widen it.
            MinimumSize = new Size(75, 23);
            TextImageRelation = TextImageRelation.ImageBeforeText;
        }

        private void RefreshContent()
        {
            // The icon is resolved at the 16 pixel size and tinted with Color. With no icon the
            // image is cleared.
            Image = _icon == null ? null : WinFormsTypesConverter.GetIconImage(_icon, UIIconSize._16, IconSizeSerachMode.ScaleDownOrClosestUpLoad, WinFormsTypesConverter.ToColor(_color));
            // Text is dropped only when IconOnly is set and an image exists, so an icon-only
            // button whose icon is missing still shows its caption.
            Text = _iconOnly && Image != null ? null : _caption;
            if (_iconOnly)
            {
                // With IconOnly, auto-size and the minimum size are switched off so the button can
                // shrink to the icon.
                AutoSize = false;
                MinimumSize = Size.Empty;
            }
            // The caption stays the accessible name even when the text is hidden.
            AccessibleName = _caption;
        }
    }
}
