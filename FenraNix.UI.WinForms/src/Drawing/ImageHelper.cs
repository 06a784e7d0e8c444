/*
 * Static helpers for System.Drawing images. They turn images and icon items into Icon objects,
 * draw bordered solid bitmaps, encode PNG data URIs for HTML, place an image inside a client
 * rectangle for a given size mode, and scale or resize bitmaps with high-quality settings.
 * ScaleImage first computes a fitting size with ImageScale and then redraws the image through
 * ResizeImage.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Drawing;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Drawing
{
    internal static class ImageHelper
    {
        /// <summary>
        /// Frees the native icon handle that Bitmap.GetHicon creates.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static Icon CreateIcon(Image image)
        {
            Guard.ArgumentNotNull(image, nameof(image));

            if (image is Bitmap bitmap)
            {
                // Any failure during the conversion returns null instead of throwing. An image
                // that is not a Bitmap also returns null.
                try
                {
                    var hIcon = bitmap.GetHicon();
                    // Icon.FromHandle does not own the handle. Cloning makes an independent icon,
                    // so the handle can be destroyed right away.
                    var icon = (Icon)Icon.FromHandle(hIcon).Clone();
                    DestroyIcon(hIcon);

                    return icon;
                }
                catch
                {
                }
            }

            return null;
        }
        public static Icon CreateIcon(object value)
        {
            if (value != null)
            {
                // An icon item resolves to its instance nearest to the 32 size, and then falls
                // through to the Icon and Image checks below.
                if (value is IconItem it)
                    value = it.Instances.Find(UIIconSize.Size32, IconSizeSerachMode.Nearest).GetImage();
                else if (value is IconInstance i)
                    value = i.GetImage();

                // An existing Icon is returned as is, not copied.
                if (value is Icon ic)
                    return ic;
                if (value is Image img)
                    return CreateIcon(img);
            }

            return null;
        }

        public static Image CreateSolidImage(int width, int height, Color borderColor, Color fillColor)
        {
            var image = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(image))
            {
                // The rectangle is one pixel smaller than the bitmap because DrawRectangle's
                // outline covers width + 1 pixels. For a 16x16 bitmap the rectangle is 0,0,15,15,
                // so the border lands exactly on pixels 0 through 15.
                var rect = new Rectangle(0, 0, width - 1, height - 1);

                using (Brush brush = new SolidBrush(fillColor))
                    graphics.FillRectangle(brush, rect);

                using (var pen = new Pen(borderColor))
                    graphics.DrawRectangle(pen, rect);
            }

            return image;
        }

        // Html
        private static byte[] ImageToByteArray(Image image)
        {
            // The bytes are always PNG, whatever format the source image had. ToArray copies them
            // out before the stream is disposed.
            using (var memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, ImageFormat.Png);
                return memoryStream.ToArray();
            }
        }
        private static Image ImageFromByteArray(byte[] byteArrayIn)
        {
            using (var memoryStream = new MemoryStream(byteArrayIn))
                return (Bitmap)Image.FromStream(memoryStream);
        }
        public static string CreateHtmlImageSourceString(Image image)
        {
            var source = new StringBuilder();
            // The prefix says PNG, and the bytes are always written as PNG to match it.
            source.Append("data:image/png;base64,");

            using (var stream = new MemoryStream())
            {
                // PNG has an encoder even for an image created in memory.
                image.Save(stream, ImageFormat.Png);
                // ToArray takes the full encoded buffer, independent of the stream's current
                // position.
                source.Append(Convert.ToBase64String(stream.ToArray()));
            }

            return source.ToString();
        }
        public static string CreateHtmlImageSourceString(byte[] imageData)
        {
            var source = new StringBuilder();
            // The prefix always declares PNG, so the bytes passed in must already be PNG for the
            // URI to display.
            source.Append("data:image/png;base64,");

            source.Append(Convert.ToBase64String(imageData));

            return source.ToString();
        }

        // Draw
        public static Rectangle GetImageRectangle(Rectangle clientRectangle, Size imageSize, ImageSizeMode sizeMode)
        {
            // Starting from the client rectangle means any mode without a case below returns the
            // client rectangle unchanged.
            var imageRectangle = clientRectangle;

            switch (sizeMode)
            {
                // Normal keeps the client origin and the image's natural size, even when that is
                // larger than the client area.
                case ImageSizeMode.Normal:
                    imageRectangle.Width = imageSize.Width;
                    imageRectangle.Height = imageSize.Height;
                    break;
                case ImageSizeMode.CenterImage:
                    // CenterImage keeps the client width and height and only shifts the origin.
                    // For a 100x50 client and a 40x20 image, X grows by 30 and Y by 15.
                    imageRectangle.X += (clientRectangle.Width - imageSize.Width) / 2;
                    imageRectangle.Y += (clientRectangle.Height - imageSize.Height) / 2;
                    break;
                case ImageSizeMode.Zoom:
                {
                    // The smaller ratio fits the whole image inside the client area. For a 200x100
                    // client and a 400x100 image, the ratios are 0.5 and 1, so the result is
                    // 200x50 at a Y offset of 25.
                    var ratio = Math.Min((float)clientRectangle.Width / imageSize.Width, (float)clientRectangle.Height / imageSize.Height);

                    imageRectangle.Width = (int)(imageSize.Width * ratio);
                    imageRectangle.Height = (int)(imageSize.Height * ratio);

                    // This position is offset from the client origin, because clientRectangle.X
                    // and Y are added.
                    imageRectangle.X = clientRectangle.X + (clientRectangle.Width - imageRectangle.Width) / 2;
                    imageRectangle.Y = clientRectangle.Y + (clientRectangle.Height - imageRectangle.Height) / 2;

                    break;
                }
                case ImageSizeMode.Fill:
                {
                    // The larger ratio covers the whole client area and overflows on one axis. For
                    // the same 200x100 client and 400x100 image, the ratio is 1, giving 400x100
                    // with X at -100, so the image is cropped evenly on both sides.
                    var ratio = Math.Max((float)clientRectangle.Width / imageSize.Width, (float)clientRectangle.Height / imageSize.Height);

                    imageRectangle.Width = (int)(imageSize.Width * ratio);
                    imageRectangle.Height = (int)(imageSize.Height * ratio);

                    imageRectangle.X = clientRectangle.X + (clientRectangle.Width - imageRectangle.Width) / 2;
                    imageRectangle.Y = clientRectangle.Y + (clientRectangle.Height - imageRectangle.Height) / 2;

                    break;
                }
            }

            return imageRectangle;
        }
        public static SizeF ImageScale(float imageWidth, float imageHeight, float maxWidth, float maxHeight)
        {
            Guard.ArgumentPositive(imageWidth, nameof(imageWidth));
            Guard.ArgumentPositive(imageHeight, nameof(imageHeight));
            Guard.ArgumentPositive(maxWidth, nameof(maxWidth));
            Guard.ArgumentPositive(maxHeight, nameof(maxHeight));

            var xRatio = (double)maxWidth / imageWidth;
            var yRatio = (double)maxHeight / imageHeight;
            // Capping the ratio at 1 means an image is only ever shrunk, never enlarged. An
            // 800x600 image with a 400x400 limit gives ratios 0.5 and 0.667, so the result is
            // 400x300. A 200x100 image stays 200x100.
            var ratio = Math.Min(1, Math.Min(xRatio, yRatio));

            return new SizeF((float)(imageWidth * ratio), (float)(imageHeight * ratio));
        }
        public static Bitmap ScaleImage(Image image, int maxWidth, int maxHeight)
        {
            var size = ImageScale(image.Width, image.Height, maxWidth, maxHeight);
            // Truncating to int can give 0 for extreme aspect ratios, and new Bitmap rejects a
            // width or height of 0, so each side is kept at 1 or more.
            return ResizeImage(image, Math.Max(1, (int)size.Width), Math.Max(1, (int)size.Height));
        }
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            // Copying the source DPI makes the resized bitmap report the same resolution as the
            // original.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                // SourceCopy overwrites destination pixels, including alpha, instead of blending
                // them into the blank bitmap.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new ImageAttributes())
                {
                    // Mirroring at the edges gives bicubic sampling real pixels to read past the
                    // border, which avoids a faint halo along the edges of the resized image.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }
    }
}
