using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace FenraNix.WinPaint.Helpers
{
    internal static class BitmapHelper
    {
        public const string ImageFilterOpen = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff;*.emf;*.wmf;*.ico|All files|*.*";
        public const string ImageFilterSave = "PNG|*.png|JPEG|*.jpg;*.jpeg|Bitmap|*.bmp|GIF|*.gif|TIFF|*.tiff|EMF|*.emf|WMF|*.wmf";

        /// <summary>
        /// A transparent 32-bit ARGB bitmap.
        /// </summary>
        public static Bitmap Create(Size size)
        {
            return new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
        }
        /// <summary>
        /// A copy of image with layer drawn over it at location; image is not changed.
        /// </summary>
        public static Bitmap JoinLayers(this Bitmap image, Bitmap layer, Point location)
        {
            var result = (Bitmap)image.Clone();
            using (var g = Graphics.FromImage(result))
                g.DrawImage(layer, location.X, location.Y, layer.Width, layer.Height);
            return result;
        }
        /// <summary>
        /// A new bitmap holding image scaled to size.
        /// </summary>
        public static Bitmap Resize(this Bitmap image, Size size)
        {
            var result = Create(size);
            using (var g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.DrawImage(image, 0, 0, size.Width, size.Height);
            }
            return result;
        }
    }
}
