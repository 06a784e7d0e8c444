/*
 * Locks a region of a System.Drawing bitmap with LockBits for read-write access and exposes the
 * locked memory, with its stride and size, as BitmapContent; disposing the instance unlocks the
 * bitmap again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace FenraNix.Drawing
{
    internal sealed class SystemDrawingBitmapRgbData : BitmapContent
    {
        private Bitmap m_bitmap;
        private BitmapData m_bitmapData;

        private readonly bool m_isView;

        public override bool IsView => m_isView;

        private SystemDrawingBitmapRgbData(Bitmap bitmap, BitmapData bitmapData, int bitsPerPixel) : base(bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bitsPerPixel)
        {
            m_bitmap = bitmap;
            m_bitmapData = bitmapData;

            // A lock smaller than the bitmap in either dimension counts as a view: locking (10,
            // 10, 20, 20) of a 100x50 bitmap gives IsView true.
            m_isView = bitmap.Width != bitmapData.Width || (bitmap.Height != bitmapData.Height);
        }

        protected override void Dispose(bool disposing)
        {
            // Null fields mark an instance that is already disposed, so repeated calls do nothing;
            // UnlockBits is called only on the disposing path.
            if (m_bitmap == null)
                return;

            if (disposing)
                m_bitmap.UnlockBits(m_bitmapData);

            m_bitmapData = null;
            m_bitmap = null;
        }

        public static BitmapContent Create(Bitmap bitmap, Rectangle rectangle, PixelFormat format)
        {
            var bitmapRectangle = new Rectangle(Point.Empty, bitmap.Size);
            // The rectangle must lie fully inside the bitmap before LockBits is called, and the
            // size passed to the base is bytes per pixel, the format size divided by 8.
            if (!bitmapRectangle.Contains(rectangle))
                throw new ArgumentException(string.Empty, nameof(rectangle));

            var bitmapData = bitmap.LockBits(rectangle, ImageLockMode.ReadWrite, format);
            return new SystemDrawingBitmapRgbData(bitmap, bitmapData, Image.GetPixelFormatSize(format) / 8);
        }
    }
}
