/*
 * Equalizes the three color channels separately. For each channel it counts values, builds the
 * cumulative distribution and maps that distribution linearly onto 0–255 as a lookup table.
 */
using System;

namespace FenraNix.Drawing.Filters.Histogram
{
    public class HistogramEqualization : IFilter<Rgb>
    {
        public void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.Data.ApplyLut(GetLut(bitmap, 0), GetLut(bitmap, 1), GetLut(bitmap, 2));
        }
        byte[] GetLut(Bitmap<Rgb> fb, int color)
        {
            // Truncates toward zero, then clamps into 0–255, so negative results become 0.
            Func<double, byte> Round = (double x) => (byte)Math.Max(0, Math.Min((int)x, 255));

            int[] arrayIn = new int[256];
            int elements = fb.Width * fb.Height;

            for (int i = 0; i < fb.Width; i++)
                for (int j = 0; j < fb.Height; j++)
                    arrayIn[(int)fb[i, j][color]] += 1;


            double[] arrayOut = new double[256];

            double prob = 0;
            for (int i = 0; i <= 255; i++)
            {
                // arrayOut[i] is the fraction of pixels with a value of at most i, ending at 1.
                prob = prob + ((double)arrayIn[i]) / (double)elements;
                arrayOut[i] = prob;
            }

            // cH is the cumulative share at the lowest occupied value. With values 10, 10, 20 and
            // 30 it is 0.5, giving lut[10] = 0, lut[20] = 127 and lut[30] = 255. Empty levels
            // below 10 come out negative and clamp to 0.
            double cH = 0;
            for (int i = 0; i < arrayOut.Length; i++)
            {
                if (arrayOut[i] > 0)
                {
                    cH = arrayOut[i];
                    break;
                }
            }


            byte[] lut = new byte[256];
            for (int i = 0; i <= 255; i++)
            {
                // This spreads the cumulative distribution over 0–255. If every pixel shares one
                // value, cH is 1 and there is nothing to spread, so the channel is left as it is.
                lut[i] = cH == 1 ? (byte)i : Round(((arrayOut[i] - cH) / (1.0 - cH)) * 255);
            }

            return lut;
        }
    }
}
