/*
 * Converts between System.Drawing bitmaps and the library's fast Bitmap<T> types by locking a
 * bitmap's pixels through SystemDrawingBitmapRgbData, and runs filter chains over locked pixels.
 * The ToFastBitmap methods lock a whole bitmap or a rectangle in a requested pixel format and wrap
 * the locked memory, so writes go straight into the System.Drawing bitmap while the wrapper is
 * alive. ToBitmap goes the other way: it creates a new bitmap, locks it and copies the fast bitmap
 * into it. ApplyFilters changes the given bitmap in place, while ApplyFiltersToClone works on a
 * clone and returns that clone.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using FenraNix.Drawing.Filters;
using FenraNix.Utils;

namespace FenraNix.Drawing
{
    public static class SystemDrawingBitmapExtensions
    {
        public static BitmapContent GetBitmapContent(this Bitmap bitmap, PixelFormat format)
        {
            return SystemDrawingBitmapRgbData.Create(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), format);
        }
        public static BitmapContent GetBitmapContent(this Bitmap bitmap, Rectangle rectangle, PixelFormat format)
        {
            return SystemDrawingBitmapRgbData.Create(bitmap, rectangle, format);
        }

        public static Bitmap<T> ToFastBitmap<T>(this Bitmap bitmap, PixelFormat format) where T : unmanaged
        {
            return ToFastBitmap<T>(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), format);
        }
        public static Bitmap<T> ToFastBitmap<T>(this Bitmap bitmap, Rectangle rectangle, PixelFormat format) where T : unmanaged
        {
            // Bytes per pixel of the format must equal the unmanaged size of T: Format24bppRgb
            // gives 24 / 8 = 3, so T must be 3 bytes, and the integer division makes any format
            // under 8 bits give 0.
            if (Image.GetPixelFormatSize(format) / 8 != Marshal.SizeOf(typeof(T)))
                throw new ArgumentException($"PixelFormat size is different then size of {typeof(T).Name} struct.", nameof(format));

            return new Bitmap<T>(GetBitmapContent(bitmap, rectangle, format));
        }
        public static BitmapByte ToFastBitmapGray(this Bitmap bitmap)
        {
            Guard.ArgumentNotNull(bitmap, nameof(bitmap));

            // Locked as Format8bppIndexed, each byte is a palette index rather than a color.
            return new BitmapByte(GetBitmapContent(bitmap, PixelFormat.Format8bppIndexed));
        }
        public static BitmapByte ToFastBitmapGray(this Bitmap bitmap, Rectangle rectangle)
        {
            Guard.ArgumentNotNull(bitmap, nameof(bitmap));

            return new BitmapByte(GetBitmapContent(bitmap, rectangle, PixelFormat.Format8bppIndexed));
        }
        public static BitmapRgb ToFastBitmapRgb(this Bitmap bitmap)
        {
            Guard.ArgumentNotNull(bitmap, nameof(bitmap));

            return new BitmapRgb(GetBitmapContent(bitmap, PixelFormat.Format24bppRgb));
        }
        public static BitmapRgb ToFastBitmapRgb(this Bitmap bitmap, Rectangle rectangle)
        {
            Guard.ArgumentNotNull(bitmap, nameof(bitmap));

            return new BitmapRgb(GetBitmapContent(bitmap, rectangle, PixelFormat.Format24bppRgb));
        }
        public static BitmapArgb ToFastBitmapArgb(this Bitmap bitmap)
        {
            Guard.ArgumentNotNull(bitmap, nameof(bitmap));

            return new BitmapArgb(GetBitmapContent(bitmap, PixelFormat.Format32bppArgb));
        }
        public static BitmapArgb ToFastBitmapArgb(this Bitmap bitmap, Rectangle rectangle)
        {
            Guard.ArgumentNotNull(bitmap, nameof(bitmap));

            return new BitmapArgb(GetBitmapContent(bitmap, rectangle, PixelFormat.Format32bppArgb));
        }

        public static Bitmap ToBitmap(this Bitmap<byte> fastBitmap)
        {
            var bitmap = new Bitmap(fastBitmap.Width, fastBitmap.Height, PixelFormat.Format8bppIndexed);

            // Palette returns a copy, so its entries are edited on that copy and the copy is
            // assigned back; entry i becomes the gray (i, i, i), so each byte value displays as
            // that gray level.
            var palette = bitmap.Palette;
            for (int i = 0; i < palette.Entries.Length; i++)
                palette.Entries[i] = Color.FromArgb(i, i, i);
            bitmap.Palette = palette;

            // The new bitmap is locked, filled from fastBitmap, and the wrapper is disposed before
            // the bitmap is handed back to the caller.
            using (var fastDestination = ToFastBitmapGray(bitmap))
            {
                fastBitmap.CopyTo(fastDestination);
            }

            return bitmap;
        }
        public static Bitmap ToBitmap(this Bitmap<Rgb> fastBitmap)
        {
            var bitmap = new Bitmap(fastBitmap.Width, fastBitmap.Height, PixelFormat.Format24bppRgb);

            using (var fastDestination = ToFastBitmapRgb(bitmap))
            {
                fastBitmap.CopyTo(fastDestination);
            }

            return bitmap;
        }
        public static Bitmap ToBitmap(this Bitmap<Argb> fastBitmap)
        {
            var bitmap = new Bitmap(fastBitmap.Width, fastBitmap.Height, PixelFormat.Format32bppArgb);

            using (var fastDestination = ToFastBitmapArgb(bitmap))
            {
                fastBitmap.CopyTo(fastDestination);
            }

            return bitmap;
        }

        public static Bitmap ApplyFilters(this Bitmap bitmap, params IFilter<Rgb>[] filters)
        {
            return ApplyFilters(bitmap, bitmap.GetRectangle(), filters);
        }
        public static Bitmap ApplyFilters(this Bitmap bitmap, Rectangle rect, params IFilter<Rgb>[] filters)
        {
            // Filters run in array order on one 24bpp lock of rect, each seeing the previous one's
            // output, and the same bitmap instance is returned.
            Guard.ArgumentNotNullOrEmpty(filters, nameof(filters));

            using (var fastBitmap = ToFastBitmapRgb(bitmap, rect))
                foreach (var filter in filters)
                    filter.Apply(fastBitmap);

            return bitmap;
        }
        public static Bitmap ApplyFilters(this Bitmap bitmap, Bitmap maskBitmap, params IBitmapMergeFilter[] filters)
        {
            Guard.ArgumentNotNullOrEmpty(filters, nameof(filters));

            // Both bitmaps are locked as 24bpp over their full size; their sizes are not compared
            // here.
            using (var fastBitmap = ToFastBitmapRgb(bitmap))
            using (var fastMaskBitmap = ToFastBitmapRgb(maskBitmap))
                foreach (var filter in filters)
                    filter.Apply(fastBitmap, fastMaskBitmap);

            return bitmap;
        }

        public static Bitmap ApplyFiltersToClone(this Bitmap bitmap, params IFilter<Rgb>[] filters)
        {
            return ApplyFiltersToClone(bitmap, bitmap.GetRectangle(), filters);
        }
        public static Bitmap ApplyFiltersToClone(this Bitmap bitmap, Rectangle rect, params IFilter<Rgb>[] filters)
        {
            Guard.ArgumentNotNullOrEmpty(filters, nameof(filters));

            // Cloning leaves the source bitmap untouched; if locking or any filter throws, the
            // clone is disposed before the exception is rethrown, so it is not leaked.
            var resultBitmap = (Bitmap)bitmap.Clone();

            try
            {
                using (var fastBitmap = ToFastBitmapRgb(resultBitmap, rect))
                    foreach (var filter in filters)
                        filter.Apply(fastBitmap);
            }
            catch
            {
                resultBitmap.Dispose();
                throw;
            }

            return resultBitmap;
        }
        public static Bitmap ApplyFiltersToClone(this Bitmap bitmap, Bitmap maskBitmap, params IBitmapMergeFilter[] filters)
        {
            Guard.ArgumentNotNullOrEmpty(filters, nameof(filters));

            // Same clone-and-dispose-on-failure pattern as the rectangle overload, but with the
            // mask locked as a second 24bpp bitmap.
            var resultBitmap = (Bitmap)bitmap.Clone();

            try
            {
                using (var fastBitmap = ToFastBitmapRgb(resultBitmap))
                using (var fastMaskBitmap = ToFastBitmapRgb(maskBitmap))
                    foreach (var filter in filters)
                        filter.Apply(fastBitmap, fastMaskBitmap);
            }
            catch
            {
                resultBitmap.Dispose();
                throw;
            }

            return resultBitmap;
        }

        /// <summary>
        /// Rectangle covering the whole bitmap, used as the default area by the overloads without a
        /// rectangle.
        /// </summary>
        private static Rectangle GetRectangle(this Bitmap bitmap)
        {
            return new Rectangle(0, 0, bitmap.Width, bitmap.Height);
        }
    }
}
