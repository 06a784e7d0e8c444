/*
 * Base class for merge filters, which combine two bitmaps of equal size one pixel at a time.
 * Subclasses supply Combine, and Apply stores each result in moment.A.
 */
using System;

namespace FenraNix.Drawing.Filters.Merge
{
    public abstract class MergeBitmap : IBitmapMergeFilter
    {
        public virtual void Apply(Bitmap<Rgb> bitmap, Bitmap<Rgb> maskBitmap)
        {
            // Bitmaps of different sizes throw before any pixel is touched.
            if (bitmap.Width != maskBitmap.Width || bitmap.Height != maskBitmap.Height)
                throw new InvalidOperationException();

            bitmap.MomentProcessParallel(maskBitmap, moment => { moment.A = Combine(moment.A, moment.B); });
        }

        protected abstract Rgb Combine(Rgb a, Rgb b);
    }
}
