/*
 * Replaces each pixel with the per-channel median of the square window of half-width Radius around
 * it, clipped at the image edges. Reads come from a clone so pixels already written in the
 * parallel pass never feed their neighbours, and the clone is disposed in finally even if
 * processing throws.
 */
using System;

namespace FenraNix.Drawing.Filters.Smoothing
{
    public class MedianSmoothing : IFilter<Rgb>
    {
        #region Properties

        public byte Radius { get; set; } = 1;

        #endregion

        #region Apply

        public void Apply(Bitmap<Rgb> bitmap)
        {
            var k = Radius;
            // Largest possible window, 9 for the default radius of 1, used to size the arrays;
            // clipped edge windows fill fewer entries and c counts them.
            var count = (k * 2 + 1) * (k * 2 + 1);

            var read = bitmap.Clone();
            try
            {
                bitmap.ProcessParallel((ref Rgb px, int x, int y) =>
                {
                    var vr = new int[count];
                    var vg = new int[count];
                    var vb = new int[count];

                    var c = 0;

                    var x1 = Math.Max(0, x - k);
                    var x2 = Math.Min(bitmap.Width - 1, x + k);
                    var y1 = Math.Max(0, y - k);
                    var y2 = Math.Min(bitmap.Height - 1, y + k);

                    using (var view = read.CreateViewUnsafe(x1, y1, x2 - x1 + 1, y2 - y1 + 1))
                    {
                        view.Process((ref Rgb pxi) =>
                        {
                            vr[c] = pxi.Red;
                            vg[c] = pxi.Green;
                            vb[c] = pxi.Blue;
                            c++;
                        });
                    }

                    // Only the first c entries are sorted; in a 2x2 corner window c = 4, so c / 2
                    // = 2 picks the upper middle value. Channels are sorted separately, so the
                    // result may match no single pixel.
                    Array.Sort(vr, 0, c);
                    Array.Sort(vg, 0, c);
                    Array.Sort(vb, 0, c);

                    px.Red = (byte)vr[c / 2];
                    px.Green = (byte)vg[c / 2];
                    px.Blue = (byte)vb[c / 2];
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
