/*
 * Replaces each pixel with the mean of the square window of half-width Radius around it, clipped
 * at the image edges. It reads from a clone so values written during the parallel pass don't feed
 * neighbouring pixels, and it disposes the clone in finally.
 */
using System;

namespace FenraNix.Drawing.Filters.Smoothing
{
    public class MovingAverageSmoothing : IFilter<Rgb>
    {
        #region Properties

        public byte Radius { get; set; } = 1;

        #endregion

        #region Apply

        public void Apply(Bitmap<Rgb> bitmap)
        {
            var k = Radius;

            var read = bitmap.Clone();
            try
            {
                bitmap.ProcessParallel((ref Rgb px, int x, int y) =>
                {
                    int c = 0;
                    double sr = 0;
                    double sg = 0;
                    double sb = 0;

                    int x1 = Math.Max(0, x - k);
                    int x2 = Math.Min(bitmap.Width - 1, x + k);
                    int y1 = Math.Max(0, y - k);
                    int y2 = Math.Min(bitmap.Height - 1, y + k);

                    for (var yy = y1; yy <= y2; yy++)
                        for (var xx = x1; xx <= x2; xx++)
                        {
                            var pxi = read[xx, yy];
                            sr += pxi.Red;
                            sg += pxi.Green;
                            sb += pxi.Blue;

                            c++;
                        }

                    // c is the number of pixels inside the clipped window, 4 for a corner with
                    // radius 1; the cast truncates, so a mean of 10.5 becomes 10.
                    px.Red = (byte)(sr / c);
                    px.Green = (byte)(sg / c);
                    px.Blue = (byte)(sb / c);
                });
            }
            finally
            {
                read?.Dispose();
            }
        }

        #endregion
    }
}
