/*
 * Adapts a DevExpress BarItem to IRibbonItem, forwarding most properties to the native item and
 * raising its clicks again as Click. Setting Icon renders large and medium glyphs from the icon
 * and picks the layout style from the sizes that were found. A change to Visible asks the owning
 * DvRibbonControl to refresh page visibility.
 */
using System;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls.Ribbons;

namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRibbonItem : IRibbonItem
    {
        /// <summary>
        /// The icon as it was assigned. Icon compares against it, so assigning the same icon again
        /// skips rendering the glyphs.
        /// </summary>
        private object m_image;
        public BarItem RealItem { get; }

        public event EventHandler Click;

        /// <summary>
        /// The owning ribbon, reached through the item's manager; null when the manager is not a
        /// RibbonBarManager.
        /// </summary>
        public object Control => (RealItem.Manager as RibbonBarManager)?.Ribbon;
        public string Caption
        {
            get => RealItem.Caption;
            set => RealItem.Caption = value;
        }
        public string ShortcutKeyDisplayString
        {
            get => RealItem.ShortcutKeyDisplayString;
            set => RealItem.ShortcutKeyDisplayString = value;
        }

        public object Icon
        {
            get => m_image;
            set
            {
                if (Equals(m_image, value))
                    return;

                m_image = value;
                // The large glyph accepts the Large size or a smaller one. The medium glyph may be
                // smaller only when a large glyph was found and must otherwise match exactly.
                // Color is read only here, so a later Color change takes effect only when a
                // different icon is assigned.
                LargeGlyph = WinFormsTypesConverter.GetIconImage(value, UIIconSize.Large, IconSizeSerachMode.ExactOrLess, Color.ToColor());
                Glyph = WinFormsTypesConverter.GetIconImage(value, UIIconSize.Medium, LargeGlyph != null ? IconSizeSerachMode.ExactOrLess : IconSizeSerachMode.Exact, Color.ToColor());
                AllowGlyphSkinning = false;

                // For example, large and medium found gives Large|Medium, only large gives
                // Large|SmallWithText, and neither gives SmallWithText.
                var layoutStyle = RibbonItemLayoutStyle.None;
                if (LargeGlyph != null)
                    layoutStyle |= RibbonItemLayoutStyle.Large;
                if (Glyph != null)
                    layoutStyle |= RibbonItemLayoutStyle.Medium;
                else
                    layoutStyle |= RibbonItemLayoutStyle.SmallWithText;

                LayoutStyle = layoutStyle;
            }
        }

        public object Glyph
        {
            get => RealItem.Glyph;
            set => RealItem.Glyph = value as System.Drawing.Image;
        }
        public object LargeGlyph
        {
            get => RealItem.LargeGlyph;
            set => RealItem.LargeGlyph = value as System.Drawing.Image;
        }

        public bool? AllowGlyphSkinning
        {
            get => RealItem.AllowGlyphSkinning.ToNullableBoolean();
            set => RealItem.AllowGlyphSkinning = value.ToDefaultBoolean();
        }

        public UIColor Color { get; set; }

        public object Tag
        {
            get => RealItem.Tag;
            set => RealItem.Tag = value;
        }

        public bool Enabled
        {
            get => RealItem.Enabled;
            set => RealItem.Enabled = value;
        }

        public bool Visible
        {
            // Only Always reads as visible; any other native visibility reads as false.
            get => RealItem.Visibility == BarItemVisibility.Always;
            set
            {
                var val = value ? BarItemVisibility.Always : BarItemVisibility.Never;
                // The ribbon is asked to refresh page visibility only on an actual change, so
                // setting the same value again does nothing.
                if (RealItem.Visibility != val)
                {
                    RealItem.Visibility = val;
                    (Control as DvRibbonControl)?.RefreshVisibility();
                }
            }
        }

        public bool HasLink => RealItem.Links.Count > 0;
        /// <summary>
        /// Anything other than a BarStaticItem reports Button.
        /// </summary>
        public RibbonItemType ItemType => RealItem is BarStaticItem ? RibbonItemType.Static : RibbonItemType.Button;
        /// <summary>
        /// Both casts rely on the two enums sharing the same numeric values.
        /// </summary>
        public RibbonItemLayoutStyle LayoutStyle { get => (RibbonItemLayoutStyle)RealItem.RibbonStyle; set => RealItem.RibbonStyle = (RibbonItemStyles)value; }
        public RibbonItemLinkAlignment Alignment
        {
            get => (RibbonItemLinkAlignment)RealItem.Alignment;
            set => RealItem.Alignment = (BarItemLinkAlignment)value;
        }


        public DvRibbonItem(BarItem realItem)
        {
            RealItem = realItem;
            RealItem.ItemClick += RealItem_ItemClick;
        }

        private void RealItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Stores the pressed link's screen bounds and the time in AppRibbonHelper before
            // raising Click, so handlers can read them.
            AppRibbonHelper.LastPressedRibbonLinkRectangle = e.Link.ScreenBounds;
            AppRibbonHelper.LastPressedRibbonLinkTime = DateTime.Now;
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}
