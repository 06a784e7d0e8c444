/*
 * Adapts a native backstage item with a caption, glyph and tag. Caption and Tag pass straight
 * through, while Image keeps the caller's object and converts it into the native glyph.
 */
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.DevForms.Controls.Ribbons;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms;

namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    class DvBackstageViewItem : DvBackstageViewItemBase, IBackstageViewItem
    {
        /// <summary>
        /// Keeps the object as the caller set it, because the native Glyph holds only the converted
        /// image; the Image getter returns this object.
        /// </summary>
        object _image;

        public new BackstageViewItem RealItem => (BackstageViewItem)base.RealItem;

        public string Caption
        {
            get => RealItem.Caption;
            set => RealItem.Caption = value;
        }
        public object Image
        {
            get => _image;
            set
            {
                if (_image != value)
                {
                    _image = value;

                    if (_image == null)
                        RealItem.Glyph = null;
                    else
                    {
                        // A non-null value becomes an icon of at least 32 size, and glyph skinning
                        // is on only when the converter reports skins. Setting null clears the
                        // glyph but leaves AllowGlyphSkinning as it was.
                        RealItem.Glyph = WinFormsTypesConverter.GetIconImage(value, UIIconSize.Size32, IconSizeSerachMode.EqualOrGreater, out var hasSkins);
                        RealItem.AllowGlyphSkinning = hasSkins ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                    }
                }
            }
        }
        public object Tag
        {
            get => RealItem.Tag;
            set => RealItem.Tag = value;
        }

        public DvBackstageViewItem(BackstageViewItem realItem) : base(realItem)
        {

        }
    }
}
