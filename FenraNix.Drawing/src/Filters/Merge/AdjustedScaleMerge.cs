/*
 * Combines two same-sized RGB bitmaps pixel by pixel with one of four weighted arithmetic modes,
 * then rescales every channel of the merged result linearly so that its lowest value becomes 0 and
 * its highest becomes 255. Apply first computes all merged values into a separate float buffer,
 * then finds each channel's minimum and maximum over that buffer, and only then overwrites the
 * first bitmap. The two scale factors are shared state read by every mode method, so they must be
 * set before Apply runs.
 */
using System;
using FenraNix.Utils;

namespace FenraNix.Drawing.Filters.Merge
{
    /// <summary>
    /// Merges two images per channel, then stretches each channel's result range linearly to
    /// 0..255.
    /// </summary>
    public class AdjustedScaleMerge : IBitmapMergeFilter
    {
        private MergeMode _mode;
        /// <summary>
        /// Stored as a factor, so 255 maps to 1.0 and the default 0.5 reads back as 127.
        /// </summary>
        public Byte Scale1
        {
            get { return (byte)(m_scale1 * byte.MaxValue); }
            // For example, setting 255 stores 1.0 and setting 0 stores 0.0.
            set { m_scale1 = value / (float)byte.MaxValue; }
        }
        public byte Scale2
        {
            get { return (byte)(m_scale2 * byte.MaxValue); }
            set { m_scale2 = value / (float)byte.MaxValue; }
        }
        public MergeMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        private float m_scale1 = 0.5f;
        private float m_scale2 = 0.5f;

        public AdjustedScaleMerge()
        { }
        /// <summary>
        /// The bytes pass through the property setters, so 255 and 128 become factors 1.0 and about
        /// 0.502.
        /// </summary>
        public AdjustedScaleMerge(Byte scale1, Byte scale2)
        {
            Scale1 = scale1;
            Scale2 = scale2;
        }


        /// <summary>
        /// Both bitmaps must have equal size; the result is written back into the first bitmap.
        /// </summary>
        public void Apply(Bitmap<Rgb> bitmap, Bitmap<Rgb> maskBitmap)
        {
            // The check runs before any work, so a size mismatch leaves the first bitmap
            // unchanged.
            if (bitmap.Width != maskBitmap.Width || bitmap.Height != maskBitmap.Height)
                throw new InvalidOperationException();

            // Merging into a separate buffer means later pixels never read values that were
            // already overwritten. It also keeps the full float range of the results for the
            // stretch.
            var results = new FullRgb[bitmap.PixelCount];
            // The switch runs once, outside the pixel loops. An unknown Mode throws before the
            // bitmap is changed.
            switch (Mode)
            {
                case MergeMode.Addition:
                    for (var i = 0; i < bitmap.PixelCount; i++)
                    {
                        // The pixels are copied into locals because an indexer value cannot be
                        // passed by ref.
                        var a = bitmap[i];
                        var b = maskBitmap[i];
                        results[i] = Addition(ref a, ref b);
                    }
                    break;
                case MergeMode.Subtraction:
                    for (var i = 0; i < bitmap.PixelCount; i++)
                    {
                        var a = bitmap[i];
                        var b = maskBitmap[i];
                        results[i] = Subtraction(ref a, ref b);
                    }
                    break;
                case MergeMode.Multiplication:
                    for (var i = 0; i < bitmap.PixelCount; i++)
                    {
                        var a = bitmap[i];
                        var b = maskBitmap[i];
                        results[i] = Multiplication(ref a, ref b);
                    }
                    break;
                case MergeMode.Division:
                    for (var i = 0; i < bitmap.PixelCount; i++)
                    {
                        var a = bitmap[i];
                        var b = maskBitmap[i];
                        results[i] = Division(ref a, ref b);
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Each channel's range is found separately, so each channel is stretched on its own.
            var min = new FullRgb(int.MaxValue, int.MaxValue, int.MaxValue);
            // Starting from the int extremes lets the first pixel set both bounds. With zero
            // pixels, max stays below min, the range falls back to 1, and nothing is written.
            var max = new FullRgb(int.MinValue, int.MinValue, int.MinValue);

            for (var i = 0; i < results.Length; i++)
            {
                var o = results[i];

                if (o.Red < min.Red) min.Red = o.Red;
                if (o.Red > max.Red) max.Red = o.Red;
                if (o.Green < min.Green) min.Green = o.Green;
                if (o.Green > max.Green) max.Green = o.Green;
                if (o.Blue < min.Blue) min.Blue = o.Blue;
                if (o.Blue > max.Blue) max.Blue = o.Blue;
            }

            // If a channel is constant, a range of 1 is used so that channel maps to 0.
            var sr = max.Red > min.Red ? max.Red - min.Red : 1f;
            var sg = max.Green > min.Green ? max.Green - min.Green : 1f;
            var sb = max.Blue > min.Blue ? max.Blue - min.Blue : 1f;

            for (var i = 0; i < results.Length; i++)
            {
                var o = results[i];
                // Each channel becomes (value - min) / range * 255, truncated by the int cast. For
                // example, red results spanning 20..80 give a range of 60, so 50 maps to 30 / 60 *
                // 255 = 127.5, which becomes 127.
                bitmap[i] = new Rgb(
                    (int)(Math.Abs(o.Red - min.Red) / sr * byte.MaxValue),
                    (int)(Math.Abs(o.Green - min.Green) / sg * byte.MaxValue),
                    (int)(Math.Abs(o.Blue - min.Blue) / sb * byte.MaxValue));
            }
        }

        /// <summary>
        /// Scaled sum; each value can reach 255*(scale1+scale2) before stretching.
        /// </summary>
        private FullRgb Addition(ref Rgb a, ref Rgb b)
        {
            return new FullRgb(
                a.Red * m_scale1 + b.Red * m_scale2,
                a.Green * m_scale1 + b.Green * m_scale2,
                a.Blue * m_scale1 + b.Blue * m_scale2);
        }
        /// <summary>
        /// Results can be negative. For example, a = 0 and b = 255 with the default scales give
        /// -127.5, and the stretch then shifts that minimum to 0.
        /// </summary>
        private FullRgb Subtraction(ref Rgb a, ref Rgb b)
        {
            return new FullRgb(
                a.Red * m_scale1 - b.Red * m_scale2,
                a.Green * m_scale1 - b.Green * m_scale2,
                a.Blue * m_scale1 - b.Blue * m_scale2);
        }
        /// <summary>
        /// With both scales nonzero, they only multiply every result by the same positive factor,
        /// which the stretch cancels. Raw values still reach 127.5 * 127.5 = 16256.25 with the
        /// defaults.
        /// </summary>
        private FullRgb Multiplication(ref Rgb a, ref Rgb b)
        {
            return new FullRgb(
                a.Red * m_scale1 * (b.Red * m_scale2),
                a.Green * m_scale1 * (b.Green * m_scale2),
                a.Blue * m_scale1 * (b.Blue * m_scale2));
        }
        /// <summary>
        /// Adding 1 to the divisor avoids dividing by zero when b is 0.
        /// </summary>
        private FullRgb Division(ref Rgb a, ref Rgb b)
        {
            // The scales only contribute the constant factor m_scale1 / m_scale2, which the
            // stretch removes. For example, a = 255 and b = 0 give 255 / 1, while b = 255 gives
            // 255 / 256.
            return new FullRgb(
                a.Red * m_scale1 / ((b.Red + 1) * m_scale2),
                a.Green * m_scale1 / ((b.Green + 1) * m_scale2),
                a.Blue * m_scale1 / ((b.Blue + 1) * m_scale2));
        }

        /// <summary>
        /// Float channel values with no clamping, so results outside 0..255 survive until the
        /// stretch.
        /// </summary>
        private class FullRgb
        {
            public Single Red { get; set; }
            public Single Green { get; set; }
            public Single Blue { get; set; }

            public FullRgb(Single red, Single green, Single blue)
            {
                Red = red;
                Green = green;
                Blue = blue;
            }
        }
    }
}
