/*
 * Extension methods that configure and size DevExpress SimpleButton controls from icon, caption
 * and layout settings. Initialize applies fixed text and focus options, then calls
 * SetImageOnly(false), which switches between a flat, transparent image-only style and normal
 * sizing rules. RefreshImage builds the glyph from the control's icon at the size chosen by
 * GetPreferredImageSize, and RefreshImagaLocation places it against the caption. The private
 * getters read icon settings from DvCheckButtonControl or DvButtonControl and fall back to false,
 * null or default for any other SimpleButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Common
{
    internal static class DvButtonControlHelper
    {
        internal static void Initialize(this SimpleButton button)
        {
            button.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            button.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            button.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            button.Padding = new Padding(1);
            button.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.False;
            button.BackgroundImageLayout = ImageLayout.Zoom;

            // Starting in normal mode gives a fresh button the normal size limits, style and
            // anchoring.
            SetImageOnly(button, false);
        }
        internal static void SetImageOnly(this SimpleButton button, bool value)
        {
            // Sizes are given in unscaled pixels and multiplied by this factor, so at 1.5 the
            // 25x20 minimum becomes 37x30.
            var scale = button.GetScaleFactor();
            if (value)
            {
                // Image Only
                button.Appearance.BackColor = Color.Transparent;
                button.BackColor = Color.Transparent;
                button.ButtonStyle = BorderStyles.UltraFlat;
                button.MinimumSize = new Size((int)(25 * scale), (int)(20 * scale));
                button.MaximumSize = Size.Empty;
                button.Width = 25;
            }
            else
            {
                // Normal
                button.ButtonStyle = BorderStyles.Default;
                // Check buttons get no size limits and slightly wider side padding, while other
                // buttons keep autosizing within scaled bounds.
                if (button is DvCheckButtonControl)
                {
                    button.MinimumSize = Size.Empty;
                    button.MaximumSize = Size.Empty;
                    button.Padding = new Padding(3, 1, 3, 1);
                }
                else
                {
                    // At scale 1.5 the width stays between 112 and 225 pixels, and the zero
                    // heights leave the height unconstrained.
                    button.MinimumSize = new Size((int)(75 * scale), 0);
                    button.MaximumSize = new Size((int)(150 * scale), 0);
                    button.AutoSize = true;
                }
            }
            // Applied in both modes.
            button.Anchor = AnchorStyles.Right;
        }

        internal static void RefreshImagaLocation(this SimpleButton button)
        {
            button.ImageToTextAlignment = ImageAlignToText.None;
            // The image is centered when there is no caption or no image; otherwise it goes above
            // the text when IconOnTop is set, or to its left.
            button.ImageLocation = string.IsNullOrEmpty(button.Text) || button.Image == null
                ? ImageLocation.MiddleCenter
                : button.GetIconOnTop() ? ImageLocation.TopCenter : ImageLocation.MiddleLeft;
        }
        internal static void RefreshImage(this SimpleButton button)
        {
            var icon = button.GetIcon();
            // A null icon clears any previous image instead of keeping a stale one.
            if (icon == null)
            {
                button.Image = null;
                return;
            }

            var size = button.GetPreferredImageSize();
            button.Image = WinFormsTypesConverter.GetIconImage(icon, size, IconSizeSerachMode.Auto, WinFormsTypesConverter.ToColor(button.GetColor(), button.ForeColor));
        }

        internal static Size GetPreferredSize(this SimpleButton button, Size proposedSize, Func<Size, Size> getPreferredSizeBase)
        {
            var scale = button.GetScaleFactor();
            var iconOnly = button.GetIconOnly();

            int GetPreferredWidth(Size p)
            {
                var image = button.Image;
                if (iconOnly)
                    return (int)((image == null ? 25 : image.Width == 12 ? 20 : image.Width + 9) * scale);

                if (image == null)
                    return getPreferredSizeBase(p).Width;

                // Text width plus padding, margin, image width and 10 pixels of spacing, raised to
                // at least MinimumSize.Width.
                var width = TextRenderer.MeasureText(button.Text, button.Font).Width;
                width += button.Padding.Horizontal + button.Margin.Horizontal + image.Width + 10;
                if (width < button.MinimumSize.Width)
                    width = button.MinimumSize.Width;
                return width;
            }

            var w = GetPreferredWidth(proposedSize);

            var max = button.MaximumSize;
            // A maximum width of zero means no limit, so the width is only capped when one is set.
            if (max.Width > 0)
                w = Math.Min(w, max.Width);

            // The height ignores proposedSize and is fixed at 21 or 23 scaled pixels.
            return new Size(w, (int)((iconOnly ? 21 : 23) * scale));
        }
        internal static UIIconSize GetPreferredImageSize(this SimpleButton button)
        {
            var scale = button.GetScaleFactor();
            // Divided by the scale so the size thresholds below work in unscaled units.
            var minSize = (double)Math.Min(button.Width, button.Height) / scale;

            if (button.GetIconOnTop())
                minSize = (int)(minSize * 0.75);

            var pad = 6;
            // A 40x40 button at scale 1 gives 32, since 40 is at least 38; with IconOnTop it
            // shrinks to 30 and gives 24. From 100 upward the size is the side minus 6.
            var size = minSize >= 100 ? minSize - pad : minSize >= 64 + pad ? 64 : minSize >= 32 + pad ? 32 : minSize >= 24 + pad ? 24 : 16;
            return (UIIconSize)((int)(size * scale));
        }

        /// <summary>
        /// These getters treat any SimpleButton other than the two known controls as having no icon
        /// settings.
        /// </summary>
        private static bool GetIconOnTop(this SimpleButton button)
        {
            return button is DvCheckButtonControl c1 ? c1.IconOnTop : button is DvButtonControl c2 ? c2.IconOnTop : false;
        }
        private static bool GetIconOnly(this SimpleButton button)
        {
            return button is DvCheckButtonControl c1 ? c1.IconOnly : button is DvButtonControl c2 ? c2.IconOnly : false;
        }
        private static object GetIcon(this SimpleButton button)
        {
            return button is DvCheckButtonControl c1 ? c1.Icon : button is DvButtonControl c2 ? c2.Icon : null;
        }
        private static UIColor GetColor(this SimpleButton button)
        {
            return button is DvCheckButtonControl c1 ? c1.Color : button is DvButtonControl c2 ? c2.Color : default(UIColor);
        }
    }
}
