using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace VPhone.Framework.Forms
{
    public static class ImageHelper
    {
        /// <summary>
        /// A WPF image of the bitmap (null for null).
        /// </summary>
        public static BitmapSource CreateBitmapSourceFromBitmap(Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            var hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// The image scaled down to fit the size, keeping its proportions; the image itself when
        /// it fits.
        /// </summary>
        public static Bitmap ResizeImageIfNeeded(Bitmap image, int maxWidth, int maxHeight)
        {
            if (image.Width <= maxWidth && image.Height <= maxHeight)
                return image;
            var scale = Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height);
            return new Bitmap(image, (int)(image.Width * scale), (int)(image.Height * scale));
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
