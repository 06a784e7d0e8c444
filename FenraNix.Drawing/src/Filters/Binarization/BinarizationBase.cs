/*
 * Holds the two output colors shared by the binarization filters, plus two threshold helpers.
 * GetOtsuThreshold builds a 256-bin gray histogram and picks the level that best separates it into
 * two classes. GetMinMaxAverageGray returns the midpoint of the darkest and brightest gray in a
 * window around one pixel. Subclasses compute a threshold with one of these in Apply, then map
 * each pixel to LowerColor or UpperColor.
 */
using System;

namespace FenraNix.Drawing.Filters.Binarization
{
    public abstract class BinarizationBase : IFilter<Rgb>
    {
        public Rgb LowerColor { get; set; } = RgbColors.Black;
        public Rgb UpperColor { get; set; } = RgbColors.White;

        public abstract void Apply(Bitmap<Rgb> bitmap);

        /// <summary>
        /// Walks the levels while keeping a running background weight w and weighted sum sumB. It
        /// returns the t with the largest w·wF·(mB−mF)², and ties stay at the lowest t because the
        /// test is strict.
        /// </summary>
        protected byte GetOtsuThreshold(Bitmap<Rgb> bitmap)
        {
            int[] histogram = new int[256];
            bitmap.Process((ref Rgb x) => histogram[x.Gray]++);

            int total = bitmap.Width * bitmap.Height;
            long sum = 0;
            // Level 0 adds nothing to the weighted sum, so the loop starts at 1.
            for (int t = 1; t < 256; t++)
                sum += (long)t * histogram[t];

            float sumB = 0;
            float wF, mF, mB, varBetween, varMax = 0;
            float w = 0;
            int threshold = 0;
            for (int t = 0; t < 256; t++)
            {
                w += histogram[t];
                // Leading empty bins are skipped, which also keeps w from being a zero divisor in
                // mB.
                if (w == 0.0)
                    continue;

                wF = total - w;
                // Once every pixel is in the background, no foreground is left and wF would be a
                // zero divisor, so the search stops.
                if (wF == 0)
                    break;

                sumB += (long)t * histogram[t];
                mF = (sum - sumB) / wF;
                mB = sumB / w;
                varBetween = w * wF * (float)Math.Pow(mB - mF, 2.0);

                if (varBetween > varMax)
                {
                    varMax = varBetween;
                    threshold = t;
                }
            }

            return (byte)threshold;
        }
        /// <summary>
        /// Turns a row-major index into coordinates; with width 10, i = 23 gives x = 3, y = 2.
        /// </summary>
        protected byte GetMinMaxAverageGray(Bitmap<Rgb> bitmap, int i, int distance)
        {
            return GetMinMaxAverageGray(bitmap, i % bitmap.Width, i / bitmap.Width, distance);
        }
        protected unsafe byte GetMinMaxAverageGray(Bitmap<Rgb> bitmap, int x, int y, int distance)
        {
            int min = 255;
            int max = 0;
            // The window is clamped to the bitmap and its upper bounds are exclusive. With
            // distance 3 at (10, 10), it covers x and y from 7 to 12.
            int yMin = Math.Max(0, y - distance);
            int yMax = Math.Min(bitmap.Height, y + distance);
            int xMin = Math.Max(0, x - distance);
            int xMax = Math.Min(bitmap.Width, x + distance);

            // The cast throws InvalidCastException unless the bitmap is a BitmapRgb.
            var bitmapRgb = (BitmapRgb)bitmap;
            for (int yy = yMin; yy < yMax; yy++)
            {
                for (int xx = xMin; xx < xMax; xx++)
                {
                    byte v = bitmapRgb.GetPixelPointer(xx, yy)->Gray;
                    if (v < min)
                        min = v;
                    if (v > max)
                        max = v;
                }
            }

            // With min 40 and max 200 the result is 120. With distance 0 the loops run no times,
            // so the result is (255 + 0) / 2 = 127.
            return (byte)((min + max) / 2);
        }
    }
}
