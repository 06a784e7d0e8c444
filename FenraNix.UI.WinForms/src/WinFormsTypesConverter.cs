/*
 * Translates the toolkit's UI types (Thickness, layout and content alignments, colors, fonts,
 * icons, data sources and single-child content) to and from their System.Windows.Forms and
 * System.Drawing counterparts. Icon handling is the central path: ToImage, ToIcon and the public
 * GetIconImage overloads all funnel into one private GetIconImage. That method unwraps colored
 * icons, names, resources, URLs, enums and byte arrays step by step until an image, icon instance
 * or font icon remains, then applies the size search mode. Colors and fonts are first resolved
 * through WinFormsPlatform.Instance.StyleManager, so these helpers need the platform instance in
 * place. The data source helpers wrap observable lists in a binding-list proxy and unwrap it
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms.Collections;
using FenraNix.UI.WinForms.Drawing;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace FenraNix.UI.WinForms
{
    public static class WinFormsTypesConverter
    {
        /// <summary>
        /// DestroyIcon releases the native icon handle that Bitmap.GetHicon creates inside ToIcon.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        extern static bool DestroyIcon(IntPtr hIcon);

        public static Thickness ConvertPaddingToThickness(Padding padding) => new(padding.Left, padding.Top, padding.Right, padding.Bottom);
        /// <summary>
        /// Negative sides are clamped to zero and fractions are truncated by the int cast. For
        /// example, Thickness(-3, 2.7, 5, 0) becomes Padding(0, 2, 5, 0).
        /// </summary>
        public static Padding ConvertThicknessToPadding(Thickness thickness) => new(
                            (int)Math.Max(0, thickness.Left),
                            (int)Math.Max(0, thickness.Top),
                            (int)Math.Max(0, thickness.Right),
                            (int)Math.Max(0, thickness.Bottom));

        // Layout
        public static AnchorStyles ToAnchorStyles(UILayoutAlignment horizontal, UILayoutAlignment vertical)
        {
            // On each axis, Start maps to Top or Left, End maps to Bottom or Right, and
            // StartAndEnd maps to both edges. Any other value, such as Center, adds no anchor on
            // that axis, so (Center, StartAndEnd) gives Top|Bottom.
            var anchor = AnchorStyles.None;

            if (vertical == UILayoutAlignment.Start)
                anchor |= AnchorStyles.Top;
            else if (vertical == UILayoutAlignment.End)
                anchor |= AnchorStyles.Bottom;
            else if (vertical == UILayoutAlignment.StartAndEnd)
                anchor |= AnchorStyles.Top | AnchorStyles.Bottom;

            if (horizontal == UILayoutAlignment.Start)
                anchor |= AnchorStyles.Left;
            else if (horizontal == UILayoutAlignment.End)
                anchor |= AnchorStyles.Right;
            else if (horizontal == UILayoutAlignment.StartAndEnd)
                anchor |= AnchorStyles.Left | AnchorStyles.Right;

            return anchor;
        }
        public static UILayoutAlignment ToHorizontalLayoutAlignment(AnchorStyles anchor)
        {
            // This inverts ToAnchorStyles for the horizontal axis. Left alone gives Start,
            // Left|Right gives StartAndEnd, Right alone gives End, and neither edge gives Center.
            if ((anchor & AnchorStyles.Left) == AnchorStyles.Left)
                return (anchor & AnchorStyles.Right) != AnchorStyles.Right ? UILayoutAlignment.Start : UILayoutAlignment.StartAndEnd;

            return (anchor & AnchorStyles.Right) == AnchorStyles.Right ? UILayoutAlignment.End : UILayoutAlignment.Center;
        }
        public static UILayoutAlignment ToVerticalLayoutAlignment(AnchorStyles anchor)
        {
            // Same rule on the vertical axis: Top alone gives Start, both edges give StartAndEnd,
            // Bottom alone gives End, and neither edge gives Center.
            if ((anchor & AnchorStyles.Top) == AnchorStyles.Top)
                return (anchor & AnchorStyles.Bottom) != AnchorStyles.Bottom ? UILayoutAlignment.Start : UILayoutAlignment.StartAndEnd;

            return (anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom ? UILayoutAlignment.End : UILayoutAlignment.Center;
        }

        // Alignment
        public static ContentAlignment ToContentAlignment(UIAlignment horizontal, UIAlignment vertical)
        {
            // The vertical value picks the row (Top, Middle or Bottom) and the horizontal value
            // picks the column. Any value other than Start, Center or End throws.
            switch (vertical)
            {
                case UIAlignment.Start:
                    switch (horizontal)
                    {
                        case UIAlignment.Start: return ContentAlignment.TopLeft;
                        case UIAlignment.Center: return ContentAlignment.TopCenter;
                        case UIAlignment.End: return ContentAlignment.TopRight;
                        default: throw new ArgumentOutOfRangeException(nameof(horizontal), horizontal, null);
                    }
                case UIAlignment.Center:
                    switch (horizontal)
                    {
                        case UIAlignment.Start: return ContentAlignment.MiddleLeft;
                        case UIAlignment.Center: return ContentAlignment.MiddleCenter;
                        case UIAlignment.End: return ContentAlignment.MiddleRight;
                        default: throw new ArgumentOutOfRangeException(nameof(horizontal), horizontal, null);
                    }
                case UIAlignment.End:
                    switch (horizontal)
                    {
                        case UIAlignment.Start: return ContentAlignment.BottomLeft;
                        case UIAlignment.Center: return ContentAlignment.BottomCenter;
                        case UIAlignment.End: return ContentAlignment.BottomRight;
                        default: throw new ArgumentOutOfRangeException(nameof(horizontal), horizontal, null);
                    }
                default: throw new ArgumentOutOfRangeException(nameof(horizontal), horizontal, null);
            }
        }
        public static UIAlignment ToHorizontalAlignment(ContentAlignment alignment)
        {
            // Each ContentAlignment member is a separate bit, so masking with the three Left cells
            // detects the column. For example, MiddleRight misses the Left mask and hits the Right
            // mask, giving End. Anything matching neither mask becomes Center.
            return (alignment & (ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft)) != 0
                ? UIAlignment.Start
                : (alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0
                ? UIAlignment.End
                : UIAlignment.Center;
        }
        public static UIAlignment ToVerticalAlignment(ContentAlignment alignment)
        {
            // Same masking by row. BottomCenter misses both the Top and Middle masks, so it falls
            // through to End.
            return (alignment & (ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight)) != 0
                ? UIAlignment.Start
                : (alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0
                ? UIAlignment.Center
                : UIAlignment.End;
        }

        /// <summary>
        /// Left maps to Start, Right to End and Center to Center. Any other value throws.
        /// </summary>
        public static UIAlignment ToUIAlignment(this HorizontalAlignment alignment)
        {
            switch (alignment)
            {
                case HorizontalAlignment.Left: return UIAlignment.Start;
                case HorizontalAlignment.Right: return UIAlignment.End;
                case HorizontalAlignment.Center: return UIAlignment.Center;
                default: throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null);
            }
        }
        /// <summary>
        /// This reverses ToUIAlignment. Any value other than Start, Center or End throws.
        /// </summary>
        public static HorizontalAlignment ToHorizontalAlignment(this UIAlignment alignment)
        {
            switch (alignment)
            {
                case UIAlignment.Start: return HorizontalAlignment.Left;
                case UIAlignment.Center: return HorizontalAlignment.Center;
                case UIAlignment.End: return HorizontalAlignment.Right;
                default: throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null);
            }
        }

        // DataSource
        public static object ToWinFormsDataSource(object sourceValue)
        {
            // The grid binds the source a platform adapter wraps, so its change notifications reach it.
            if (sourceValue is FenraNix.UI.Controls.Lists.DataSourceAdapter adapter)
                sourceValue = adapter.DataSource;
            // An existing proxy is returned unchanged, so converting an already-converted source
            // never wraps it a second time.
            if (sourceValue is ObservableCollectionToBindingListProxy)
                return sourceValue;

            // Only a value that is an IList and also either raises collection-change notifications
            // or supplies item type descriptors gets wrapped. The descriptor-provider constructor
            // takes precedence. Anything else, including a non-list observable, is returned as
            // given.
            if (sourceValue is INotifyCollectionChanged || sourceValue is ICustomItemTypeDescriptorProvider)
            {
                if (sourceValue is IList)
                {
                    if (sourceValue is ICustomItemTypeDescriptorProvider provider)
                        return new ObservableCollectionToBindingListProxy(provider);

                    // The cast holds because a value reaching this line passed the check above
                    // without being a descriptor provider, so it must implement
                    // INotifyCollectionChanged.
                    return new ObservableCollectionToBindingListProxy((INotifyCollectionChanged)sourceValue);
                }
            }

            return sourceValue;
        }
        public static object ToRealDataSource(object dataSource)
        {
            // Undoes ToWinFormsDataSource by returning the proxy's Real object. Any other value
            // comes back unchanged.
            if (dataSource is ObservableCollectionToBindingListProxy proxy)
                return proxy.Real;

            return dataSource;
        }

        // Content
        public static object GetContentFormControlCollection(this Control.ControlCollection collection)
        {
            // Content is treated as the first child control, or null when the collection is empty.
            return collection.Count > 0 ? collection[0] : null;
        }
        public static void SetContentFormControlCollection(this Control.ControlCollection collection, object content)
        {
            // Clears the children when content is null, when there are several children, or when
            // the single child differs from what the content resolves to (an IControl resolves to
            // its VisualController.Control). Assigning the same content again therefore keeps the
            // existing child in place.
            if (content == null || collection.Count > 1 || (collection.Count == 1 && collection[0] != (content is IControl ic ? ic.VisualController.Control : content)))
                collection.Clear();

            if (content is IControl control)
                content = control.VisualController.Control;

            // Content that resolves to neither a Control nor an IControl is not added, so in that
            // case the collection ends up empty.
            if (content is Control c)
                collection.Add(c);
        }

        public static Image ToImage(this object image)
        {
            // Uses a default size of 16 and Color.Empty, which leaves font icons to fall back to
            // the platform font color.
            return ToImage(image, 16, System.Drawing.Color.Empty);
        }
        /// <summary>
        /// An Image is returned as is, without resizing. A URL image comes straight from the cache,
        /// without the downscaling GetIconImage applies. Everything else goes through GetIconImage
        /// with the Any search mode. The int is cast directly to UIIconSize, whose numeric value
        /// the icon code compares with pixel widths.
        /// </summary>
        public static Image ToImage(object image, int defaultSize, Color defaultColor)
        {
            if (image is Image img)
                return img;

            if (image is UIUrlImage urlImage)
                return WinFormsUrlImageCache.GetImage(urlImage.Url);

            return GetIconImage(image, (UIIconSize)defaultSize, IconSizeSerachMode.Any, defaultColor);
        }

        // Icon
        public static Image GetIconImage(object image, UIIconSize size, IconSizeSerachMode searchMode)
        {
            return GetIconImage(image, size, searchMode, out _);
        }
        public static Image GetIconImage(object image, UIIconSize size, IconSizeSerachMode searchMode, Color defaultColor)
        {
            return GetIconImage(image, size, searchMode, defaultColor, out _);
        }
        public static Image GetIconImage(object image, UIIconSize size, IconSizeSerachMode searchMode, out bool supportSkinning)
        {
            return GetIconImage(image, size, searchMode, System.Drawing.Color.Empty, out supportSkinning);
        }
        private static Image GetIconImage(object iconObject, UIIconSize size, IconSizeSerachMode searchMode, Color defaultColor, out bool supportSkinning)
        {
            supportSkinning = false;

            // Order matters, because each step rewrites iconObject and the later checks see the
            // unwrapped value. For example, a UIIconWithColor holding a string key becomes the
            // registered icon, which may then turn out to be a resource, URL or image. The
            // wrapper's color replaces defaultColor, and the old defaultColor is used when the
            // wrapper's color resolves to default.
            if (iconObject is UIIconWithColor iwc)
            {
                iconObject = iwc.Icon;
                defaultColor = iwc.Color.ToColor(defaultColor);
            }
            // String keys and UIPlatformIcon objects both end up as a lookup by name in the
            // platform icon table.
            if (iconObject is string iconKey)
                iconObject = WinFormsPlatform.Instance.Icons[iconKey];
            if (iconObject is UIPlatformIcon platformIcon)
                iconObject = WinFormsPlatform.Instance.Icons[platformIcon.Name];
            // The static resource is tried first. Only if that yields nothing does the next check
            // try an embedded resource stream for the same object.
            if (iconObject is UIResourceImage resourceImage)
            {
                var staticObject = resourceImage.TryGetAsStaticResource();
                if (staticObject != null)
                    iconObject = staticObject;
            }
            if (iconObject is UIResourceImage resourceImage2)
            {
                var stream = resourceImage2.TryGetAsEmbeddedResourceStream();
                if (stream != null)
                    iconObject = Image.FromStream(stream);
            }
            // URL images return at this point. They are scaled to the requested size when larger
            // in either dimension, whatever the searchMode, and smaller images are returned
            // unchanged.
            if (iconObject is UIUrlImage urlImage)
            {
                var img = WinFormsUrlImageCache.GetImage(urlImage.Url);
                if (img != null)
                {
                    if (img.Width > (int)size || img.Height > (int)size)
                        img = ImageHelper.ScaleImage(img, (int)size, (int)size);
                }

                return img;
            }

            // An enum value is swapped for its icon from the platform's enum icon cache, and the
            // result continues through the checks below.
            if (iconObject?.GetType().IsEnum == true)
                iconObject = WinFormsPlatform.Instance.EnumIconCache.GetEnumIcon(iconObject);

            // The stream stays open for as long as the image may read from it.
            if (iconObject is byte[] memoryImage)
            {
                // The stream is left open because the image may read from it later.
                var ms = new MemoryStream(memoryImage);
                iconObject = Image.FromStream(ms);
            }

            // Only the width is compared with the requested size. Any accepts every width,
            // FormPrecisely needs an exact match, LargerOrSmaller rejects wider images, and
            // SmallerOrLarger rejects narrower ones. For size 24 and a 32-pixel image,
            // LargerOrSmaller returns null while SmallerOrLarger returns the image.
            if (iconObject is Image iniconObject)
            {
                if (iniconObject.Width != (int)size)
                {
                    switch (searchMode)
                    {
                        case IconSizeSerachMode.Any: break;
                        case IconSizeSerachMode.FormPrecisely: return null;
                        case IconSizeSerachMode.LargerOrSmaller:
                            if (iniconObject.Width > (int)size) return null;
                            break;
                        case IconSizeSerachMode.SmallerOrLarger:
                            if (iniconObject.Width < (int)size) return null;
                            break;
                        default: throw new ArgumentOutOfRangeException(nameof(searchMode), searchMode, null);
                    }
                }

                return iniconObject;
            }
            // An icon item selects an instance through Instances.Find with the same size and mode,
            // returning null when none fits. The instance's image then reaches the Image check
            // near the end.
            if (iconObject is IconItem iconItem)
            {
                var inst = iconItem.Instances.Find(size, searchMode);
                if (inst == null)
                    return null;

                iconObject = inst.GetImage();
            }
            // An IconInstance gets the same size rules as an Image, but uses its declared Size
            // instead of the pixel width.
            if (iconObject is IconInstance instance)
            {
                if (instance.Size != (int)size)
                {
                    switch (searchMode)
                    {
                        case IconSizeSerachMode.Any: break;
                        case IconSizeSerachMode.FormPrecisely: return null;
                        case IconSizeSerachMode.LargerOrSmaller:
                            if (instance.Size > (int)size) return null;
                            break;
                        case IconSizeSerachMode.SmallerOrLarger:
                            if (instance.Size < (int)size) return null;
                            break;
                        default: throw new ArgumentOutOfRangeException(nameof(searchMode), searchMode, null);
                    }
                }

                iconObject = instance.GetImage();
            }

            // A font icon is rendered to a square bitmap of the requested size. It uses the
            // platform's default font color when neither the caller nor a color wrapper supplied
            // one.
            if (iconObject is WinFormsFontIcon fontIcon)
            {
                if (defaultColor.IsEmpty)
                    defaultColor = WinFormsPlatform.Instance.DefaultFontColor;

                return fontIcon.ToBitmap((int)size, defaultColor);
            }

            if (iconObject is Image img2)
                return img2;

            // A System.Drawing.Icon is converted to a bitmap. Any remaining type, including null,
            // yields null.
            if (iconObject is Icon ico)
                return ico.ToBitmap();

            return null;
        }
        public static Icon ToIcon(object value)
        {
            // Looks for a 24-pixel image and accepts only 24 or narrower, since LargerOrSmaller
            // rejects wider ones. A result that is not a Bitmap, or no result at all, gives null.
            value = GetIconImage(value, UIIconSize.Size24, IconSizeSerachMode.LargerOrSmaller);

            if (value is Bitmap bitmap)
            {
                try
                {
                    // The clone is made before DestroyIcon frees the native handle, so the
                    // returned Icon does not depend on that handle. Any exception yields null.
                    var hicon = bitmap.GetHicon();
                    var icon = (Icon)System.Drawing.Icon.FromHandle(hicon).Clone();
                    DestroyIcon(hicon);

                    return icon;
                }
                catch { }
            }

            return null;
        }

        public static Color ToColor(this UIColor color)
        {
            return ToColor(color, System.Drawing.Color.Empty);
        }
        public static Color ToColor(this UIColor color, Color defaultColor)
        {
            // Named or referenced colors are resolved first. A default color returns the caller's
            // fallback, and any other color is rebuilt from its ARGB value.
            color = WinFormsPlatform.Instance.StyleManager.ResolveColor(color);
            return color.IsDefault ? defaultColor : System.Drawing.Color.FromArgb(color.ToArgb());
        }
        public static Font ToFont(this UIFont font, Font defaultFont)
        {
            font = WinFormsPlatform.Instance.StyleManager.ResolveFont(font);
            // A default font returns the given defaultFont object itself, not a new Font.
            if (font.IsDefault)
                return defaultFont;

            // Weights above Normal become Bold. Italic is applied only when IsItalic is exactly
            // true, so null counts as not italic.
            var fontStyle = FontStyle.Regular;
            if (font.Weight > UIFontWeight.Normal) fontStyle |= FontStyle.Bold;
            if (font.IsItalic == true) fontStyle |= FontStyle.Italic;

            // A named font keeps defaultFont's size when FontSize is zero or negative. Without a
            // name, a positive size reuses the default family. With neither, defaultFont is only
            // restyled.
            if (font.Name != null)
                return new Font(font.Name, font.FontSize > 0 ? (float)font.FontSize : defaultFont.Size, fontStyle);
            if (font.FontSize > 0)
                return new Font(defaultFont.FontFamily, (float)font.FontSize, fontStyle);

            return new Font(defaultFont, fontStyle);
        }
    }
}
