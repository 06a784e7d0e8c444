/*
 * Thin wrapper over the WinForms clipboard for images.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.WinPaint.Helpers
{
    internal static class ClipboardHelper
    {
        /// <summary>
        /// A null image leaves the clipboard unchanged.
        /// </summary>
        public static void SetImage(Image image)
        {
            if (image != null)
                Clipboard.SetImage(image);
        }
        public static bool ContainsImage()
        {
            return Clipboard.ContainsImage();
        }
        public static Bitmap GetImage()
        {
            var image = Clipboard.GetImage();
            // Returns null when the clipboard holds no image; an image that is not already a
            // Bitmap is copied into a new one.
            return image == null ? null : image as Bitmap ?? new Bitmap(image);
        }
    }
}
