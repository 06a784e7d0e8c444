using System.Drawing;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms;

namespace ELMEVEX.Drawing
{
    /// <summary>
    /// Images of the app's windows, given through the WinForms platform's conversions.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// An icon of the bitmap; null for any other image.
        /// </summary>
        public static Icon CreateIcon(Image image) => FenraNix.UI.WinForms.Drawing.ImageHelper.CreateIcon(image);

        /// <summary>
        /// The image of an icon (an image, an icon name or item) in the size asked; the flag says
        /// the platform may recolour it with the skin.
        /// </summary>
        public static Image GetIconImage(this object image, UIIconSize size, IconSizeSerachMode searchMode, out bool supportSkinning)
            => WinFormsTypesConverter.GetIconImage(image, size, searchMode, out supportSkinning);
    }
}
