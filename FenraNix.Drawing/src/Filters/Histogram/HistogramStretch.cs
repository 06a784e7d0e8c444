/*
 * Stretches each color channel separately so its lowest occurring value maps to 0 and its highest
 * to 255, using one lookup table per channel.
 */
using System;

namespace FenraNix.Drawing.Filters.Histogram
{
    public class HistogramStretch : IFilter<Rgb>
    {
        public void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.Data.ApplyLut(GetLut(bitmap, 0), GetLut(bitmap, 1), GetLut(bitmap, 2));
        }
        byte[] GetLut(Bitmap<Rgb> bitmap, int color)
        {
            Func<double, byte> Round = (double x) => (byte)Math.Max(0, Math.Min((int)Math.Round(x), 255));

            byte minPx = byte.MaxValue;
            // Because the maximum starts at 1, a channel that is all 0 ends with min 0 and max 1,
            // so its table sends 0 to 0 and 1 to 255.
            byte maxPx = 1;

            for (int i = 0; i < bitmap.Width; i++)
            {
                for (int j = 0; j < bitmap.Height; j++)
                {
                    byte value = bitmap[i, j][color];

                    if (value < minPx)
                        minPx = value;
                    if (value > maxPx)
                        maxPx = value;
                }
            }

            var lut = new byte[256];

            double factor = 255d / (maxPx - minPx);
            double sum = -minPx;
            for (int i = 0; i <= 255; i++)
            {
                // With min 50 and max 150 the factor is 2.55, so 100 maps to 127.5, which rounds
                // to even as 128. Values below 50 clamp to 0. When min equals max the table is the
                // identity.
                lut[i] = maxPx == minPx ? (byte)i : Round(factor * (i + sum));
            }

            return lut;
        }
    }
}
